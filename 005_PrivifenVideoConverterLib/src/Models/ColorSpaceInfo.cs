/*
 * Describes a target colour space and builds the zscale filter chain that converts a source video
 * into it. GetColorSpaceConversion probes the source when no properties are passed in. It then
 * compares the probed space, primaries and transfer with the target. On any mismatch it appends a
 * linearize, primaries, optional tonemap and re-encode chain. On a full match it falls back to the
 * entry's own VideoFilter or its ExtraOutputItems. The caller owns both lists and the ref
 * MediaProperties, which is filled in so later calls can reuse it.
 */
using System.Diagnostics;

namespace Privifen.VideoConverterLib.Models
{
    public class ColorSpaceInfo
    {
        public string Name { get; set; } = string.Empty;
        public string VideoFilter { get; set; } = string.Empty;

        public string VfSpace { get; set; } = string.Empty;
        public string VfPrimaries { get; set; } = string.Empty;
        public string VfTrc { get; set; } = string.Empty;


        public string ColorSpace { get; set; } = string.Empty;
        public string ColorPrimaries { get; set; } = string.Empty;
        public string ColorTrc { get; set; } = string.Empty;
        public string ColorMatrix { get; set; } = string.Empty;


        public IEnumerable<string>? ExtraInputItems { get; set; }
        public IEnumerable<string>? ExtraOutputItems { get; set; }

        /// <summary>
        /// Indexed by ExternalSettings.ColorSpaceType: 0 BT.601, 1 BT.709, 2 BT.2020, named as
        /// the probe reports them and zscale accepts them.
        /// </summary>
        public static ColorSpaceInfo[]? ColorSpaceInfoItems { get; private set; } =
        [
            new() { Name = "BT.601", ColorSpace = "smpte170m", ColorPrimaries = "smpte170m", ColorTrc = "smpte170m", ColorMatrix = "smpte170m" },
            new() { Name = "BT.709", ColorSpace = "bt709", ColorPrimaries = "bt709", ColorTrc = "bt709", ColorMatrix = "bt709" },
            new() { Name = "BT.2020", ColorSpace = "bt2020nc", ColorPrimaries = "bt2020", ColorTrc = "bt2020-10", ColorMatrix = "bt2020nc" },
        ];

        /// <summary>
        /// When the file is missing and no properties are given, vStream is null and all three
        /// source strings are empty. Every table entry then mismatches and gets the full chain, and
        /// RequiresTonemap returns true for each of the three targets.
        /// </summary>
        public static void GetColorSpaceConversion(
            ColorSpaceInfo csi,
            List<string> vidFilters,
            List<string> extraOutputItems,
            string sourceFile,
            string pixelFmt,
            ref MediaProperties? mediaProperties,
            string toneMapAlgorithm = "hable",
            decimal desat = 0.0m,
            string colorRange = "tv")
        {
            // Probes only once per caller: the analysed result is written back through the ref
            // parameter.
            if (File.Exists(sourceFile) && mediaProperties == null)
            {
                mediaProperties = MediaPropertiesHelper.Analyse(sourceFile);
            }

            // Lowercased because it is written into the final format= filter verbatim.
            pixelFmt = pixelFmt.ToLower();
            var vStream = mediaProperties?.PrimaryVideoStream;
            Trace.TraceInformation($@"Source Pixel Format: {vStream?.PixFmt}");

            var srcColorSpace = vStream?.ColorSpace ?? string.Empty;
            var srcPrimaries = vStream?.ColorPrimaries ?? string.Empty;
            var srcTransfer = vStream?.ColorTransfer ?? string.Empty;

            Trace.TraceInformation($@"Source Color Space: {srcColorSpace} {srcPrimaries} {srcTransfer}");

            var requiresTonemap = RequiresTonemap(srcColorSpace, csi.ColorSpace);

            // An exact ordinal comparison on three fields; ColorMatrix is not compared. Example: a
            // source reporting bt709/bt709/bt709 against the BT.709 entry skips this whole block.
            if (csi.ColorSpace != srcColorSpace
                || csi.ColorPrimaries != srcPrimaries
                || csi.ColorTrc != srcTransfer)
            {
                // Converts to linear light with a nominal peak of 100 in 32-bit float planar RGB,
                // so the primaries change and tonemap work on linear values.
                vidFilters.Add("zscale=t=linear:npl=100,format=gbrpf32le");
                vidFilters.Add("zscale=p=" + csi.ColorPrimaries);

                if (requiresTonemap)
                {
                    // Invariant formatting keeps a dot separator in any culture, so desat 0.0m
                    // becomes "desat=0.0".
                    vidFilters.Add(FormattableString.Invariant($"tonemap={toneMapAlgorithm}:desat={desat:F1}"));
                }

                // Re-applies the target transfer, matrix and range, then converts to the requested
                // pixel format.
                vidFilters.Add(@$"zscale=t={csi.ColorTrc}:m={csi.ColorMatrix}:r={colorRange},format={pixelFmt}");

                // Returning here means VideoFilter and ExtraOutputItems are never used when the
                // conversion chain was added.
                return;
            }

            if (!string.IsNullOrEmpty(csi.VideoFilter))
            {
                vidFilters.Add(csi.VideoFilter);
                return;
            }

            if (csi.ExtraOutputItems != null
                && csi.ExtraOutputItems.Any())
            {
                extraOutputItems.AddRange(csi.ExtraOutputItems);
            }
        }

        /// <summary>
        /// Returns true when the two names fall into different families by prefix (bt2020, bt709,
        /// smpte170m/bt601). This includes bt709 versus smpte170m, not only cases involving bt2020.
        /// Example: bt2020nc to bt709 gives true, and bt709 to bt709 gives false. Two names outside
        /// all three families give false.
        /// </summary>
        private static bool RequiresTonemap(string srcColorSpace, string dstColorSpace)
        {
            var srcIsBt2020 = srcColorSpace.StartsWith("bt2020");
            var dstIsBt2020 = dstColorSpace.StartsWith("bt2020");
            if (srcIsBt2020 != dstIsBt2020)
            {
                return true;
            }

            var srcIsBt709 = srcColorSpace.StartsWith("bt709");
            var dstIsBt709 = dstColorSpace.StartsWith("bt709");
            if (srcIsBt709 != dstIsBt709)
            {
                return true;
            }

            // bt601 is grouped with smpte170m, so "bt601" against "smpte170m" does not trigger a
            // tonemap.
            var srcIsSmpte170m = srcColorSpace.StartsWith("smpte170m") || srcColorSpace.StartsWith("bt601");
            var dstIsSmpte170m = dstColorSpace.StartsWith("smpte170m") || dstColorSpace.StartsWith("bt601");
            if (srcIsSmpte170m != dstIsSmpte170m)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Example: the BT.709 table entry prints as "BT.709:" because its VideoFilter is empty.
        /// </summary>
        public override string ToString() => Name + ":" + VideoFilter;
    }
}
