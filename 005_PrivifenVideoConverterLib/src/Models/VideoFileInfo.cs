/*
 * VideoFileInfo tracks one conversion run: its timings, command, success flag, latest header,
 * status and frame text, and probed properties. VmafOutput and its companion types map a VMAF JSON
 * log: per-frame metrics keyed by frame number, and pooled statistics keyed by metric name. Names
 * go through a lower snake-case policy, matched case-insensitively. Deserialize returns null on
 * any failure rather than throwing.
 */
namespace Privifen.VideoConverterLib.Models
{
    public class VideoFileInfo
    {
        public TimeSpan Duration { get; set; } = TimeSpan.Zero;
        public TimeSpan CurrentTime { get; set; } = TimeSpan.Zero;
        /// <summary>
        /// Both default to construction time, so EndTime minus StartTime is about zero until one is
        /// set.
        /// </summary>
        public DateTime StartTime { get; set; } = DateTime.Now;
        public DateTime EndTime { get; set; } = DateTime.Now;
        public string Command { get; set; } = string.Empty;
        public bool Successfull { get; set; }

        public string Header { get; set; } = string.Empty;
        public string Status { get; set; } = string.Empty;
        public string Frame { get; set; } = string.Empty;

        public MediaProperties? MediaProperties { get; set; }
    }

    public class VmafOutput
    {
        public string Version { get; set; } = string.Empty;
        
        /// <summary>
        /// Initialised empty so the collections are not null when the JSON omits them.
        /// </summary>
        public Frame[] Frames { get; set; } = [];

        public float Fps { get; set; }

        public Dictionary<string, MetricStats> PooledMetrics { get; set; } = [];

        public AggregateMetrics AggregateMetrics { get; set; } = new AggregateMetrics();

        /// <summary>
        /// The bare catch turns every parse error into null; a JSON null literal also yields null.
        /// </summary>
        public static VmafOutput? Deserialize(string json)
        {
            try
            {
                return System.Text.Json.JsonSerializer.Deserialize<VmafOutput>(json, SerializerOptions);
            }
            catch
            {
                return null;
            }
        }


        public string Serialize()
        {
            return System.Text.Json.JsonSerializer.Serialize(this, SerializerOptions);
        }


        /// <summary>
        /// Example of the policy: PooledMetrics maps to "pooled_metrics" and HarmonicMean to
        /// "harmonic_mean". Case-insensitive matching tolerates differently cased keys on read.
        /// </summary>
        public static System.Text.Json.JsonSerializerOptions SerializerOptions { get; } = new System.Text.Json.JsonSerializerOptions
        {
            PropertyNamingPolicy = System.Text.Json.JsonNamingPolicy.SnakeCaseLower,
            PropertyNameCaseInsensitive = true
        };
    }

    /// <summary>
    /// Has no properties, so any content of the aggregate object is dropped on read and written
    /// back as an empty object.
    /// </summary>
    public class AggregateMetrics
    {

    }

    public class Frame
    {
        /// <summary>
        /// The explicit name overrides the snake-case policy, so this key is read and written as
        /// frameNum.
        /// </summary>
        [System.Text.Json.Serialization.JsonPropertyName("frameNum")]
        public int FrameNum { get; set; }
        public FrameMetrics Metrics { get; set; } = new FrameMetrics();
    }

    public class FrameMetrics
    {
        public float IntegerMotion2 { get; set; }
        public float IntegerMotion { get; set; }
        public float IntegerAdm2 { get; set; }
        public float IntegerAdmScale0 { get; set; }
        public float IntegerAdmScale1 { get; set; }
        public float IntegerAdmScale2 { get; set; }
        public float IntegerAdmScale3 { get; set; }
        public float IntegerVifScale0 { get; set; }
        public float IntegerVifScale1 { get; set; }
        public float IntegerVifScale2 { get; set; }
        public float IntegerVifScale3 { get; set; }
        /// <summary>
        /// The per-frame score, mapped from the "vmaf" key.
        /// </summary>
        public float Vmaf { get; set; }
    }

    /// <summary>
    /// One pooled libvmaf metric, such as pooled_metrics.vmaf.
    /// </summary>
    public class MetricStats
    {
        /// <summary>
        /// Each entry in PooledMetrics holds these four statistics, mapped as min, max, mean and
        /// harmonic_mean.
        /// </summary>
        public double Min { get; set; }
        public double Max { get; set; }
        public double Mean { get; set; }
        public double HarmonicMean { get; set; }
    }
}
