/*
 * Payload types for converter events: error, status, header, frame progress, telemetry and a full
 * progress snapshot, plus ConversionResult, which carries an exit code with status and error text.
 * All are sealed with settable properties.
 */
using System.Xml.Serialization;

namespace Privifen.VideoConverterLib
{
    public sealed class ErrorMessageEventArgs : EventArgs
    {
        public string? ErrorMessage { get; set; }
        public Exception? Exception { get; set; }
    }

    public sealed class StatusEventArgs : EventArgs
    {
        public string Status { get; set; } = string.Empty;
    }

    public sealed class HeaderEventArgs : EventArgs
    {
        public string Header { get; set; } = string.Empty;
    }

    public sealed class FrameProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Both are nullable, so a handler may receive a frame update without a time or a time
        /// without frame text.
        /// </summary>
        public TimeSpan? CurrentTime { get; set; }
        public string? Frame { get; set; }
    }

    public sealed class TelemetryEventArgs : EventArgs
    {
        public string? Message { get; set; }

        public string? SourceFile { get; set; }
        public string? Arguments { get; set; }

        public Exception? Exception { get; set; }
    }

    public sealed class ProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Carries a VideoFileInfo instance holding the run's timings, status and probed
        /// properties.
        /// </summary>
        public Models.VideoFileInfo? Info { get; set; }
    }

    public sealed class ConversionResult
    {
        /// <summary>
        /// Paired with Status and ErrorMsg, which default to empty strings rather than null.
        /// </summary>
        public int ExitCode { get; set; }
        public string Status { get; set; } = string.Empty;
        public string ErrorMsg { get; set; } = string.Empty;
    }
}
