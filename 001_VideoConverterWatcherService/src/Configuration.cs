using System.IO;
using System.Text.Json;
using System.Runtime.CompilerServices;

namespace VideoConverterWatcherService
{
    /// <summary>
    /// This is the main configuration for the application.
    /// Contains the list of FileWatchers and whether watching starts when the application opens.
    /// </summary>
    public class Configuration
    {
        /// <summary>
        /// This starts empty, so a file without this property still loads with no watches.
        /// </summary>
        public List<FileWatcher> FileWatchers { get; set; } = new();
        public bool StartOnOpen { get; set; }

        #region Class Methods

        /// <summary>
        /// Returns null when the file cannot be read or parsed, with the error traced, and also
        /// when the JSON is the literal null. Callers must check for null.
        /// </summary>
        public static Configuration? Load(string configFile)
        {
            try
            {
                string json = File.ReadAllText(configFile);

                return JsonSerializer.Deserialize<Configuration>(json);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"Error loading configuration file: {e.Message}");
            }

            return null;
        }

        /// <summary>
        /// Overwrites the file with the whole configuration. Failures are traced and reported as
        /// false rather than thrown.
        /// </summary>
        public bool Save(string configFile)
        {
            try
            {
                string json = JsonSerializer.Serialize(this);
                File.WriteAllText(configFile, json);

                return true;
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError($"Error saving configuration file: {e.Message}");
            }

            return false;
        }

        #endregion
    }

    /// <summary>
    /// A watch entry: the folder to watch, the target folder for converted files and the conversion settings to use.
    /// The FileSystemWatcher itself is not serialized.
    /// </summary>
    public class FileWatcher
    {
        public string WatchFolder { get; set; } = string.Empty;
        public string TargetFolder { get; set; } = string.Empty;
        public string SettingsFile { get; set; } = string.Empty;

        public Privifen.VideoConverterLib.Models.ExternalSettings Settings { get; set; } = new();
        public bool DeleteOriginalFile { get; set; } //this affects the runtime, so will be off by default.

        #region Ignored During Serialization

        /// <summary>
        /// Runtime-only members are excluded, so the file holds just the saved watch settings.
        /// </summary>
        [System.Text.Json.Serialization.JsonIgnore]
        public FileSystemWatcher? Watcher { get; set; } = null;

        [System.Text.Json.Serialization.JsonIgnore]
        public object Tag { get; set; }

        [System.Text.Json.Serialization.JsonIgnore]
        public string Status { get; set; } = string.Empty;

        #endregion
    }
}
