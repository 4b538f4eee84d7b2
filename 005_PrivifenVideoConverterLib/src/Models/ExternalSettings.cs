/*
 * Holds the user-editable encoding settings and persists them as JSON or XML. Load chooses XML
 * when the extension is .vcp or the text begins with '<', and otherwise reads JSON with enums as
 * names. Save chooses XML by extension alone. Both methods catch every exception, log it through
 * Trace, and report failure as null or false, so callers must check the result.
 */
using System.Diagnostics;
using System.Drawing;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Xml.Serialization;

namespace Privifen.VideoConverterLib.Models
{
    [Serializable]
    public class ExternalSettings
    {
        /// <summary>
        /// Shared by Load and Save. Enums are written as names, so DeinterlaceMethod is stored as
        /// "Yadif" rather than 1, and files must use those names.
        /// </summary>
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            WriteIndented = true,
            Converters = { new JsonStringEnumConverter() }
        };

        /// <summary>
        /// A composite format template with slots {0} to {8}. {0} follows -i and {1} is the quoted
        /// output file. {2}, {3}, {4}, {6} and {7} follow -preset, -crf, -pix_fmt, -me_method and
        /// -bf, the flags matching Preset, Crf, PixFmt, MeMethod and Bf.
        /// </summary>
        public string CmdFormat { get; set; } = "-i \"{0}\" -c:v libx264 {8} -preset {2} -crf {3} -pix_fmt {4} {5} -me_method {6} -bf {7} -y -f mp4 \"{1}\"";
        public string Preset { get; set; } = "slow";
        public string Crf { get; set; } = "14";
        public string PixFmt { get; set; } = "yuv420p";
        public bool Scale { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public bool StripAudio { get; set; } = true;
        public string OutputPath { get; set; } = string.Empty;
        public string MeMethod { get; set; } = "tesa";
        public int Bf { get; set; } = 16;
        public int MaxConversionMinutes { get; set; } = 30;
        public string AudioOption { get; set; } = "-c:a aac -ac 2 -strict -2 -b:a 240k";
        public string NoAudio { get; set; } = "-an";
        public Rectangle CropRect { get; set; } = Rectangle.Empty;
        public bool UseShellExecute { get; set; }
        public bool FastStart { get; set; } = true;
        public bool CropEnable { get; set; }
        public bool AutoDeinterlace { get; set; } = true;
        public DeinterlaceMethod DeinterlaceMethod { get; set; } = DeinterlaceMethod.Yadif;
        public bool EnableColorSpaceConversion { get; set; }
        /// <summary>
        /// Index into ColorSpaceInfo.ColorSpaceInfoItems, so valid values are 0 to 2; the default 1
        /// selects BT.709.
        /// </summary>
        public int ColorSpaceType { get; set; } = 1;
        public bool AudioNormalization { get; set; }
        public string AudioFilter { get; set; } = "loudnorm=I=-16:TP=-1.5:LRA=11 -ar 48k";
        public int HapChuncks { get; set; } = 4;
        public string HapCompressor { get; set; } = "snappy";

        /// <summary>
        /// Decimal keeps 59.94 exact through both serializers.
        /// </summary>
        public decimal FramesPerSecond { get; set; } = 59.94m;

        public bool AutoStripeOptimizeWidth { get; set; } = true;
        public int AutoStripeOptimizeWidthRounding { get; set; } = 32;

        public bool FrameRateEnabled { get; set; }

        public bool AutoSlice { get; set; }

        public Size RestripeSize { get; set; } = Size.Empty;
        public bool Restripe { get; set; }

        public bool PremultiplyAlpha { get; set; }

        public bool AlphaSplit { get; set; }

        public static ExternalSettings? Load(string settingsFile)
        {
            try
            {
                var ext = Path.GetExtension(settingsFile).ToLower();
                var jsonText = File.ReadAllText(settingsFile);
                // The whole file is read as text first, so the '<' check also catches XML saved
                // under another extension. The XML path then reopens the file as a stream.
                if (ext.Equals(".vcp")
                    || jsonText.StartsWith('<'))
                {
                    using var fs = new FileStream(settingsFile, FileMode.Open, FileAccess.Read);
                    var ser = new XmlSerializer(typeof(ExternalSettings));
                    return ser.Deserialize(fs) as ExternalSettings;
                }

                // Returns null for a JSON document that is the literal null, as well as on any
                // caught error.
                return JsonSerializer.Deserialize<ExternalSettings>(jsonText, options);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error loading settings file: {0}", ex.Message);
            }
            return null;
        }

        public bool Save(string settingsFile)
        {
            try
            {
                // Only the extension decides here. A .json file that Load read as XML is therefore
                // written back as JSON.
                if (Path.GetExtension(settingsFile).ToLower().Equals(".vcp"))
                {
                    // FileMode.Create truncates an existing file before writing.
                    using var fs = new FileStream(settingsFile, FileMode.Create);
                    var ser = new XmlSerializer(typeof(ExternalSettings));
                    ser.Serialize(fs, this);
                }
                else
                {
                    var json = JsonSerializer.Serialize(this, options);
                    File.WriteAllText(settingsFile, json);
                }
                return true;
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error saving settings file: {0}", ex.Message);
            }
            return false;
        }

        public ExternalSettings Clone()
        {
            // A shallow copy. Every member is a string, number, bool, enum, Rectangle or Size, so
            // editing the clone leaves the original unchanged.
            return (ExternalSettings)MemberwiseClone();
        }
    }
}
