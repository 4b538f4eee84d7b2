/*
 * Builds an ffmpeg filter graph that turns a video with an alpha channel into one opaque picture
 * holding two panels. The first panel is the colour image, padded with black up to a multiple of
 * the padding value, and the second is the alpha mask, placed beside or below it. The caller gets
 * the filter text, the source and output sizes and the panel offset in an AlphaSplitResult.
 */
namespace Privifen.VideoConverterLib;

public static class AlphaSpliter
{
    public static bool TryGetAlphaSplitFilter(int sourceWidth, int sourceHeight, out AlphaSplitResult alphaSplitResult, int padding = 32, string videoSourceId = "0")
    {
        alphaSplitResult = new AlphaSplitResult
        {
            SourceWidth = sourceWidth,
            SourceHeight = sourceHeight,
            Padding = padding,
        };
        // Portrait sources get their panels side by side and other sources get them one above the
        // other, so the output grows along the shorter side.
        if (sourceHeight > sourceWidth)
        {
            // stack on width
            if (sourceWidth > VideoConverter.Max8KWidth)
            {
                // On refusal the result already holds the source sizes and padding, but no offset,
                // output size or filter.
                return false;
            }
            // Rounded up to the padding step: 1000 wide with padding 32 gives ceil(31.25) * 32 =
            // 1024, so the output is 1024 + 1000 = 2024 wide and the mask starts at x 1024.
            alphaSplitResult.Offset = (int)(Math.Ceiling((double)sourceWidth / (double)padding) * padding);
            alphaSplitResult.DestWidth = sourceWidth + alphaSplitResult.Offset;
            alphaSplitResult.DestHeight = sourceHeight;
            alphaSplitResult.AlphaSplitStacking = AlphaSplitStacking.Horizontal;
            alphaSplitResult.Filter = $"[{videoSourceId}:v]split[c][a];[a]alphaextract[mask];[c]pad=w='{alphaSplitResult.Offset}':h=ih:color=black[padded_c];[padded_c][mask]hstack=inputs=2";
        }
        else
        {
            // stack on height
            if (sourceHeight > 8192)
            {
                return false;
            }
            alphaSplitResult.Offset = (int)(Math.Ceiling((double)sourceHeight / (double)padding) * padding);
            alphaSplitResult.DestWidth = sourceWidth;
            alphaSplitResult.DestHeight = sourceHeight + alphaSplitResult.Offset;
            alphaSplitResult.AlphaSplitStacking = AlphaSplitStacking.Vertical;
            alphaSplitResult.Filter = $"[{videoSourceId}:v]split[c][a];[a]alphaextract[mask];[c]pad=w=iw:h='{alphaSplitResult.Offset}':color=black[padded_c];[padded_c][mask]vstack=inputs=2";
        }
        return true;
    }
}

public class AlphaSplitResult
{
    public int SourceWidth { get; set; }
    public int SourceHeight { get; set; }
    public int Padding { get; set; }
    public int DestWidth { get; set; }
    public int DestHeight { get; set; }
    public int Offset { get; set; }
    public AlphaSplitStacking AlphaSplitStacking { get; set; }
    public string Filter { get; set; } = string.Empty;
}
