/*
 * Maps the probe's JSON output, a streams array plus a format object, using its snake_case keys
 * through JsonPropertyName. PrimaryVideoStream and PrimaryAudioStream pick the first stream of
 * that codec type, or null when none match or Streams is null. Duration is excluded from JSON.
 */
using System.Text.Json.Serialization;

namespace Privifen.VideoConverterLib.Models
{
    public class MediaProperties
    {
        [JsonPropertyName("streams")]
        public Stream[]? Streams { get; set; }

        [JsonPropertyName("format")]
        public Format? Format { get; set; }

        /// <summary>
        /// Recomputed on every access by scanning Streams in order; the first video entry wins.
        /// </summary>
        public Stream? PrimaryVideoStream =>
            Streams?.FirstOrDefault(s =>
                s.CodecType == "video");

        public Stream? PrimaryAudioStream =>
            Streams?.FirstOrDefault(s => 
                s.CodecType == "audio");

        /// <summary>
        /// Ignored by JSON so it is never read from the probe; Format.Duration keeps the raw
        /// string.
        /// </summary>
        [JsonIgnore]
        public TimeSpan Duration { get; set; } = TimeSpan.Zero;
    }

    public class Format
    {
        [JsonPropertyName("filename")]
        public string? Filename { get; set; }

        [JsonPropertyName("nb_streams")]
        public long NbStreams { get; set; }

        [JsonPropertyName("nb_programs")]
        public long NbPrograms { get; set; }

        [JsonPropertyName("format_name")]
        public string? FormatName { get; set; }

        [JsonPropertyName("format_long_name")]
        public string? FormatLongName { get; set; }

        [JsonPropertyName("start_time")]
        public string? StartTime { get; set; }

        [JsonPropertyName("duration")]
        public string? Duration { get; set; }

        /// <summary>
        /// Size and BitRate are read through ParseLongConverter instead of the default number
        /// handling.
        /// </summary>
        [JsonPropertyName("size")]
        [JsonConverter(typeof(ParseLongConverter))]
        public long Size { get; set; }

        [JsonPropertyName("bit_rate")]
        [JsonConverter(typeof(ParseLongConverter))]
        public long BitRate { get; set; }

        [JsonPropertyName("probe_score")]
        public long ProbeScore { get; set; }

        [JsonPropertyName("tags")]
        public Dictionary<string, string>? Tags { get; set; }
    }
}
