/*
 * Runs ffprobe on a media file and turns its JSON report into MediaProperties. FFprobePath must be
 * set before any call. Each Analyse call first records the file's folder in a per-thread field
 * that PrepareInstance uses as the process working directory. The process is run through
 * ProcessArgumentsExtensions, and ParseOutput deserializes its output with the shared
 * Converter.Settings, then fills the duration and the primary video stream's frame rates. A
 * missing file, a non-zero exit or JSON that fails to load gives null.
 */
using System.Diagnostics;
using Privifen.VideoConverterLib.Models;
using static Privifen.VideoConverterLib.ProcessArgumentsExtensions;

namespace Privifen.VideoConverterLib;

public static class MediaPropertiesHelper
{
    public static string FFprobePath { get; set; } = string.Empty;
    /// <summary>
    /// The initializer runs for one thread only, so other threads start with null here; Analyse
    /// assigns the field before PrepareInstance reads it.
    /// </summary>
    [ThreadStatic]
    private static string workingDirectory = string.Empty;

    /// <summary>
    /// outputData holds the raw report lines joined with newlines only when ffprobe exits with 0. A
    /// missing file gives null and an empty string.
    /// </summary>
    public static MediaProperties? Analyse(string filePath, out string outputData)
    {
        if (!File.Exists(filePath))
        {
            outputData = string.Empty;
            return null;
        }
        // The probe runs in the media file's folder, the current one for a bare file name. The
        // field is per thread, and it is read before the thread can change, so concurrent calls
        // keep their own directory.
        workingDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));

        var instance = PrepareStreamAnalysisInstance(filePath);
        var results = instance.StartAndWaitForExit();
        if (results.ExitCode == 0)
        {
            outputData = string.Join("\n", results.OutputData);
        }
        else
        {
            outputData = string.Empty;
        }
        return ParseOutput(results);
    }

    public static MediaProperties? Analyse(string filePath)
    {
        return Analyse(filePath, out _);
    }

    public static async Task<MediaProperties?> AnalyseAsync(string filePath, CancellationToken cancellationToken = default)
    {
        if (!File.Exists(filePath))
        {
            return null;
        }
        // The thread-static field is set here and read by PrepareInstance before the first await,
        // so a continuation on another thread does not affect it.
        workingDirectory = Path.GetDirectoryName(Path.GetFullPath(filePath));

        var instance = PrepareStreamAnalysisInstance(filePath);
        var results = await instance.StartAndWaitForExitAsync(cancellationToken).ConfigureAwait(false);
        return ParseOutput(results);
    }

    private static MediaProperties? ParseOutput(Instances.IProcessResult processResult)
    {
        if (processResult.ExitCode != 0)
        {
            return null;
        }
        try
        {
            // Output lines are joined with nothing between them, which JSON allows since it needs
            // no line breaks between tokens.
            var result = FromJson(string.Join(string.Empty, processResult.OutputData));
            // The duration comes from the first stream that reports one, not from the format
            // section. With -sexagesimal it looks like "0:01:30.500000", which parses to 90.5
            // seconds; if no stream parses, Duration keeps its default.
            if (TimeSpan.TryParse(result.Streams.FirstOrDefault(s => !string.IsNullOrEmpty(s.Duration))?.Duration ?? string.Empty, out var duration))
            {
                result.Duration = duration;
            }
            var primaryVideoStream = result.PrimaryVideoStream;
            if (primaryVideoStream is not null)
            {
                // Rates arrive as fractions such as "30000/1001", which gives about 29.97.
                if (TryGetRational(primaryVideoStream.RFrameRate, out var frameRate))
                {
                    primaryVideoStream.FrameRate = frameRate;
                }
                if (TryGetRational(primaryVideoStream.AvgFrameRate, out var averageFrameRate))
                {
                    primaryVideoStream.AverageFrameRate = averageFrameRate;
                }
            }
            return result;
        }
        catch (Exception ex)
        {
            // Any failure while loading or filling the result is traced and gives null, including
            // the NullReferenceException a JSON null would cause.
            Trace.TraceError(ex.ToString());
        }
        return null;
    }

    private static bool TryGetRational(string value, out double result)
    {
        result = 0;
        if (string.IsNullOrEmpty(value))
            return false;

        // Exactly one slash is required, so a bare "25" fails.
        var parts = value.Split('/');
        if (parts.Length != 2)
            return false;

        // A zero denominator, as in "0/0", fails, so the caller keeps its default rate.
        if (double.TryParse(parts[0], out var numerator) &&
            double.TryParse(parts[1], out var denominator) && denominator != 0)
        {
            result = numerator / denominator;
            return true;
        }

        return false;
    }

    private static Instances.ProcessArguments PrepareStreamAnalysisInstance(string filePath)
    {
        // -sexagesimal prints times as H:MM:SS.micro so TimeSpan can parse them. The path is
        // wrapped in quotes to keep spaces inside one argument.
        var arguments = $@"-loglevel error -print_format json -show_format -show_streams -sexagesimal ""{filePath}""";
        return PrepareInstance(arguments);
    }

    private static Instances.ProcessArguments PrepareFrameAnalysisInstance(string filePath)
    {
        var arguments = $@"-loglevel error -print_format json -show_frames -v quiet -sexagesimal ""{filePath}""";
        return PrepareInstance(arguments);
    }

    private static Instances.ProcessArguments PreparePacketAnalysisInstance(string filePath)
    {
        var arguments = $@"-loglevel error -print_format json -show_packets -v quiet -sexagesimal ""{filePath}""";
        return PrepareInstance(arguments);
    }

    private static Instances.ProcessArguments PrepareInstance(string arguments)
    {
        if (!File.Exists(FFprobePath))
        {
            throw new FileNotFoundException("FFprobe not found", FFprobePath);
        }
        if (!Directory.Exists(workingDirectory))
        {
            throw new DirectoryNotFoundException("Working directory not found");
        }
        return new Instances.ProcessArguments(new ProcessStartInfo(FFprobePath, arguments)
        {
            StandardOutputEncoding = System.Text.Encoding.Default,
            StandardErrorEncoding = System.Text.Encoding.Default,
            WorkingDirectory = workingDirectory
        });
    }

    private static MediaProperties FromJson(string json) => System.Text.Json.JsonSerializer.Deserialize<MediaProperties>(json, Converter.Settings)!;
}
