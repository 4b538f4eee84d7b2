using System.Text.Json.Serialization;

namespace Privifen.VideoConverterLib.Models
{
    /// <summary>
    /// One entry of the probe's "streams" array, with the fields the converter reads.
    /// </summary>
    public class Stream
    {
        [JsonPropertyName("codec_type")]
        public string? CodecType { get; set; }

        /// <summary>
        /// Kept as text, since -sexagesimal prints it as h:mm:ss.micro.
        /// </summary>
        [JsonPropertyName("duration")]
        public string? Duration { get; set; }

        [JsonPropertyName("r_frame_rate")]
        public string? RFrameRate { get; set; }

        [JsonPropertyName("avg_frame_rate")]
        public string? AvgFrameRate { get; set; }

        [JsonPropertyName("pix_fmt")]
        public string? PixFmt { get; set; }

        [JsonPropertyName("color_space")]
        public string? ColorSpace { get; set; }

        [JsonPropertyName("color_primaries")]
        public string? ColorPrimaries { get; set; }

        [JsonPropertyName("color_transfer")]
        public string? ColorTransfer { get; set; }

        [JsonPropertyName("width")]
        public int? Width { get; set; }

        [JsonPropertyName("height")]
        public int? Height { get; set; }

        /// <summary>
        /// Set by MediaPropertiesHelper from RFrameRate and AvgFrameRate.
        /// </summary>
        [JsonIgnore]
        public double FrameRate { get; set; }

        [JsonIgnore]
        public double AverageFrameRate { get; set; }
    }
}
