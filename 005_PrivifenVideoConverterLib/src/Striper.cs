/*
 * Builds ffmpeg filter graphs that cut a picture too wide for a standard frame into vertical
 * strips and stack them top to bottom. It also rebuilds a striped picture before cutting it again
 * with new sizes. TryGetFrameSize picks the first FrameSizes entry that holds all strips, and
 * TryGetSliceFilter crops, pads and stacks the strips to match. TryGetRestripeFilter checks the
 * geometry with TryGetRestripeSlices, joins the source strips side by side with GetUnstripeFilter,
 * copies the result with GetSplitFilter and slices each copy. The two AutoStripe settings are
 * static and shared by every call.
 */
using System.Drawing;
using Privifen.VideoConverterLib.Models;

namespace Privifen.VideoConverterLib;

public static class Striper
{
    /// <summary>
    /// When true, strip width shrinks from the chosen frame's width to the picture width divided
    /// evenly among the strips, rounded up to the rounding step.
    /// </summary>
    public static bool AutoStripeOptimizeWidth { get; set; } = true;
    public static int AutoStripeOptimizeWidthRounding { get; set; } = 32;

    /// <summary>
    /// Checked in order and the first fit wins, so sizes run from smallest to largest.
    /// </summary>
    private static readonly Size[] FrameSizes = [
        new (1280, 720),
        new (1920, 1080),
        new (2048, 1080),
        new (3840, 2160),
        new (4096, 2160),
        new (7680, 4320),
        new (8192, 8192),
        new (16384, 16384),
    ];

    /// <summary>
    /// Returns true in every case. A caller sees a found tag only through changed ref values, which
    /// stay as passed when the tag is missing or malformed.
    /// </summary>
    public static bool GetRestripeWidthHeight(MediaProperties mediaProperties, ref int restripeWidth, ref int restripeHeight)
    {
        // Tags are looked up in two casings only. The tag holds "width:height" of the picture
        // before it was striped. A probe with no format or no tags has no tag.
        var tags = mediaProperties.Format?.Tags;
        if (tags != null && (tags.TryGetValue("vstack", out var vstack) ||
            tags.TryGetValue("VSTACK", out vstack)))
        {
            var parts = vstack.Split(':');
            if (parts.Length == 2 &&
                int.TryParse(parts[0], out var width) &&
                int.TryParse(parts[1], out var height))
            {
                restripeWidth = width;
                restripeHeight = height;
            }
        }
        return true;
    }

    /// <summary>
    /// Example: restriping 4000x1000 out of a 2048x2000 source gives two input slices. These are
    /// joined into a 4000x1000 picture labelled UN, which is sliced into two 2016-wide strips
    /// stacked to 2016x2000.
    /// </summary>
    public static bool TryGetRestripeFilter(int restripeWidth, int restripeHeight, int sourceWidth, int sourceHeight, out string? restripeFilter, int padding = 0)
    {
        restripeFilter = null;

        if (!TryGetRestripeSlices(restripeWidth, restripeHeight, sourceWidth, sourceHeight, out var inputSlices, out var restripePadding))
            return false;

        // One input slice means the source already has the target width, so it is sliced straight
        // from input 0. If that slicing fails, the join path below is tried.
        if (inputSlices == 1 && TryGetSliceFilter(sourceWidth, sourceHeight, out restripeFilter, out var _, "0", padding))
        {
            return true;
        }

        var filters = new List<string>();
        var unstripeFilter = GetUnstripeFilter(sourceWidth, inputSlices, restripeWidth, restripeHeight, "UN", restripePadding);
        filters.Add(unstripeFilter);
        // The "UN{0}" pattern makes strip i read its own split copy UNi, one copy per output
        // slice.
        if (TryGetSliceFilter(restripeWidth, restripeHeight, out var sliceFilter, out var splitOutputs, "UN{0}", padding))
        {
            var splitFilter = GetSplitFilter("UN", splitOutputs, "UN");
            filters.Add(splitFilter);
            filters.Add(sliceFilter);

            restripeFilter = string.Join(";", filters);
            return true;
        }
        return false;
    }

    public static bool TryGetRestripeSlices(int restripeWidth, int restripeHeight, int sourceWidth, int sourceHeight, out int inputSlices, out int restripePadding)
    {
        inputSlices = 0;
        restripePadding = 0;
        if (restripeWidth <= 0 || restripeHeight <= 0 || sourceWidth <= 0 || sourceHeight <= 0)
        {
            return false;
        }
        // Pixel counts are compared: the source must hold at least as many pixels as the picture
        // to rebuild.
        var sourceSize = sourceHeight * sourceWidth;
        var restripeSize = restripeHeight * restripeWidth;
        if (sourceSize < restripeSize)
        {
            // not enough data to restripe
            return false;
        }
        // Number of source-width strips that make up the target width, e.g. ceil(4000 / 2048) = 2.
        inputSlices = (int)Math.Ceiling((decimal)restripeWidth / (decimal)sourceWidth);
        if (sourceHeight < inputSlices * restripeHeight)
        {
            // data needs to flow to multiple rows
            // not supported
            return false;
        }
        if (inputSlices == 1 && sourceWidth != restripeWidth)
        {
            // a single slice needs the source width
            return false;
        }
        // An odd target height with room for one spare row per strip, less one for the last, sets
        // padding 1, so strips are read one row apart. With height 1081 and 2 strips the source
        // needs at least 2163 rows.
        if (restripeHeight % 2 != 0 && sourceHeight >= inputSlices * (restripeHeight + 1) - 1)
        {
            restripePadding = 1;
        }

        return true;
    }

    public static bool TryGetSliceFilter(int sourceWidth, int sourceHeight, out string? sliceFilter, out int slices, string inputFormat = "0", int rowPadding = 0)
    {
        if (TryGetFrameSize(sourceWidth, sourceHeight, out var frameSize, out slices, rowPadding))
        {
            {
                var filters = new List<string>();
                var sw = frameSize.Width;
                // sw is the strip width from the chosen frame size, and sh is the strip height
                // including the padding rows.
                var sh = sourceHeight + rowPadding;
                var sx = 0;
                var w = sourceWidth;
                var tH = 0;

                System.Diagnostics.Trace.TraceInformation($"TryGetSliceFilter - source: {sourceWidth}x{sourceHeight}, frameSize: {frameSize.Width}x{frameSize.Height}, slices: {slices}, padding: {rowPadding}, sw: {sw}, sh: {sh}");

                for (int i = 0; i < slices; i++)
                {
                    var input = string.Format(inputFormat, i);
                    // Full strips are cropped at width sw. The last, narrower one is cropped to
                    // what remains and padded with black to sw, so vstack gets equal widths; with
                    // row padding each strip is also padded to sh rows.
                    if (w >= sw)
                    {
                        if (rowPadding > 0)
                        {
                            filters.Add($"[{input}]crop={sw}:ih:{sx}:0,pad={sw}:{sh}:0:0:black[S{i}]");
                        }
                        else
                        {
                            filters.Add($"[{input}]crop={sw}:ih:{sx}:0[S{i}]");
                        }
                    }
                    else
                    {
                        if (rowPadding > 0)
                        {
                            filters.Add($"[{input}]crop={w}:ih:{sx}:0,pad={sw}:{sh}:0:0:black[S{i}]");
                        }
                        else
                        {
                            filters.Add($"[{input}]crop={w}:ih:{sx}:0,pad={sw}:ih:0:0:black[S{i}]");
                        }
                    }

                    sx += sw;
                    w -= sw;
                    tH += sh;
                }

                sliceFilter = string.Join(";", filters);
                filters.Clear();

                for (int i = 0; i < slices; i++)
                {
                    filters.Add($"[S{i}]");
                }
                sliceFilter += ";" + string.Join("", filters) + $"vstack={slices}";
                System.Diagnostics.Trace.TraceInformation("TryGetSliceFilter - sliceFilter: " + sliceFilter);
                return true;
            }
        }
        else
        {
            sliceFilter = string.Empty;
        }
        return false;
    }

    public static bool TryGetFrameSize(int width, int height, out Size outputFrame, out int slices, int padding = 0)
    {
        height = height + padding;
        outputFrame = new Size(width, height);
        foreach (var frame in FrameSizes)
        {
            // For 4000x1000 the 1280, 1920 and 2048 wide frames are too short for their strips,
            // and 3840x2160 holds two strips of 1000 rows.
            slices = (int)Math.Ceiling((decimal)width / (decimal)frame.Width);
            if (height * slices <= frame.Height)
            {
                // One strip means no striping is needed. This returns false with outputFrame still
                // the padded input size.
                if (slices < 2)
                    return false;

                outputFrame = OptimizeFrameSize(width, height, slices, frame);
                return true;
            }
        }
        slices = 0;
        return false;
    }

    /// <summary>
    /// Always returns true. Padding is 1 only for yuv420 formats with an odd height, e.g. 1081
    /// rows, since 4:2:0 chroma is halved vertically.
    /// </summary>
    public static bool TryGetRowPadding(string pixelFormat, int height, out int padding)
    {
        padding = 0;
        if (!pixelFormat.StartsWith("yuv420", StringComparison.OrdinalIgnoreCase))
        {
            return true;
        }

        var excess = height % 2;
        if (excess != 0)
        {
            padding = 1;
        }

        return true;
    }

    #region Private members

    private static Size OptimizeFrameSize(int width, int height, int slices, Size frame)
    {
        var frameHeight = height * slices;
        if (!AutoStripeOptimizeWidth)
        {
            return new Size(frame.Width, frameHeight);
        }

        // Rounds the even share up to the step with integer division: ceil(4000 / 2) = 2000, then
        // (2000 + 31) / 32 * 32 = 2016.
        var sliceWidth = (int)(Math.Ceiling((decimal)width / (decimal)slices) + (AutoStripeOptimizeWidthRounding - 1)) / AutoStripeOptimizeWidthRounding * AutoStripeOptimizeWidthRounding;
        return new Size(sliceWidth, frameHeight);
    }

    /// <summary>
    /// Strip i is read from input 0 at y = i * (height + restripePadding). Every strip but the last
    /// spans the full source width, the last is cropped to the width still missing, and all are
    /// joined with hstack.
    /// </summary>
    private static string GetUnstripeFilter(int videoSourceWidth, int stripes, int width, int height, string? outputLabel = null, int restripePadding = 0)
    {
        var unstripeInput = new System.Text.StringBuilder();

        var unstripePader = width;
        var sy = 0;

        if (videoSourceWidth <= 0)
        {
            return string.Empty;
        }
        for (var i = 0; i < stripes; i++)
        {
            if (unstripePader > videoSourceWidth)
            {
                unstripeInput.Append($"[0:v]crop=iw:{height}:0:{sy}[U{i}];");
            }
            else
            {
                unstripeInput.Append($"[0:v]crop={unstripePader}:{height}:0:{sy}[U{i}];");
            }
            unstripePader -= videoSourceWidth;
            sy += height + restripePadding;
        }

        for (var i = 0; i < stripes; i++)
        {
            unstripeInput.Append($"[U{i}]");
        }

        unstripeInput.Append($"hstack=inputs={stripes}");

        if (!string.IsNullOrEmpty(outputLabel))
        {
            unstripeInput.Append($"[{outputLabel}]");
        }

        return unstripeInput.ToString();
    }

    /// <summary>
    /// For ("UN", 2, "UN") this gives "[UN]split=outputs=2[UN0][UN1]".
    /// </summary>
    private static string GetSplitFilter(string inputLabel, int splitOutputs, string outputBase = "SP")
    {
        var splitString = new System.Text.StringBuilder();
        splitString.Append($"[{inputLabel}]split=outputs={splitOutputs}");
        for (int i = 0; i < splitOutputs; i++)
        {
            splitString.Append($"[{outputBase}{i}]");
        }
        return splitString.ToString();
    }
    #endregion
}
