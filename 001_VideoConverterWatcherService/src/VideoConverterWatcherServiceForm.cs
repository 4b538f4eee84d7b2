/*
 * Runs a tray-resident window that watches configured folders for video files and converts each
 * into its target folder with the VideoConverter library, one file at a time. The static
 * constructor sets up NLog file logging and finds ffmpeg and ffprobe before any window exists.
 * Load takes a named single-instance semaphore, reads the configuration and may start watching at
 * once. Start scans each folder and attaches a FileSystemWatcher; scans and watcher events all go
 * through AddIfModified into a concurrent queue. A UI timer takes one item per tick and awaits its
 * conversion. Stop detaches the watchers, clears the queue and cancels the token. Closing only
 * hides the window unless allowClose is set.
 */
using Privifen.VideoConverterLib;
using Privifen.VideoConverterLib.Models;
using Microsoft.Win32;
using NLog;
using NLog.Config;
using NLog.Targets;
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Diagnostics;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows.Forms;

namespace VideoConverterWatcherService
{
    [System.Runtime.Versioning.SupportedOSPlatform("windows")]
    public partial class VideoConverterWatcherServiceForm : Form
    {
        #region Fields


        /// <summary>
        /// Joined under the common application data folder to give the data, configuration and log
        /// location; CompanyFolder is also put into the NLog global diagnostics context.
        /// </summary>
        private const string CompanyFolder = "Privifen";
        private const string ApplicationFolder = "VideoConverter";
        private const string ConfigFilename = "VideoConverterWatcherService.config";
        private const string LoggingFolder = "Logging";
        private const string LoggingFilename = "VideoConverterWatcherService.log";
        /// <summary>
        /// Bare executable names. The static constructor looks for them beside the application,
        /// then one folder up, and otherwise keeps the bare name so the process search path
        /// decides.
        /// </summary>
        private const string ffmpegProgram = "ffmpeg.exe";
        private const string ffprobeProgram = "ffprobe.exe";
        /// <summary>
        /// Read once at type load. Only when it is true are new folders and the saved configuration
        /// file opened up to read access for Everyone.
        /// </summary>
        private static readonly bool isAdmin;
        private static readonly string appDataPath;
        private static readonly string originalPath;
        /// <summary>
        /// Not readonly, because the static constructor may replace the first guess with a
        /// fallback.
        /// </summary>
        private static string ffprobePath;
        private static string ffmpegPath;
        private static readonly string applicationDataFolder;
        private static readonly string configurationFile;
        /// <summary>
        /// Set by InitializeLogging once NLog is configured.
        /// </summary>
        private static Logger logger = null;
        /// <summary>
        /// FormClosing cancels and only hides the window while this is false. Exit, session ending
        /// and the duplicate-instance path set it first.
        /// </summary>
        private bool allowClose = false;
        /// <summary>
        /// A named system semaphore with one slot, so a second process opening the same name sees
        /// it already taken; Load claims it with a zero timeout.
        /// </summary>
        private readonly Semaphore appLimit = new Semaphore(1, 1, "VideoConverterWatcherService");
        /// <summary>
        /// Fed from FileSystemWatcher callbacks on thread-pool threads and from scans on the UI
        /// thread, and drained only by the timer tick.
        /// </summary>
        private readonly ConcurrentQueue<FileWatcherQueueItem> fileWatcherQueue = new ConcurrentQueue<FileWatcherQueueItem>();
        /// <summary>
        /// Files whose conversion reported failure, with the FileInfo captured when they were
        /// queued. AddIfModified skips a file while an entry still matches its current write time,
        /// so only a rewritten file is tried again. Guarded by locking the list itself and cleared
        /// on each Start.
        /// </summary>
        private readonly List<ErrorFile> errorFileList = new List<ErrorFile>();
        /// <summary>
        /// A new source is made on each Start and cancelled by Stop; its token is passed into every
        /// conversion.
        /// </summary>
        private CancellationTokenSource? cancellationTokenSource = null;
        /// <summary>
        /// Makes timer ticks return at once while an awaited conversion is running. The async tick
        /// hands the UI thread back at its await, so later ticks would otherwise start more
        /// conversions.
        /// </summary>
        private bool isConverting = false;
        #endregion
        #region Properties
        /// <summary>
        /// The configuration object to save and load
        /// </summary>
        public Configuration Configuration { get; set; } = new Configuration();
        #endregion
        #region Constructors
        static VideoConverterWatcherServiceForm()
        {
            // Must be assigned first: GetAppDataPath and InitializeLogging read isAdmin, and until
            // this line it still holds its default of false.
            isAdmin = IsAdministrator();
            // Also creates the folder; this is the same path later stored in
            // applicationDataFolder.
            appDataPath = GetAppDataPath();
            originalPath = Application.StartupPath;
            ffprobePath = Path.Combine(originalPath, ffprobeProgram);
            ffmpegPath = Path.Combine(originalPath, ffmpegProgram);
            applicationDataFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), CompanyFolder, ApplicationFolder);
            configurationFile = Path.Combine(applicationDataFolder, ConfigFilename);
            // Any failure in logging setup or path probing is only traced, so the type still loads
            // and the paths keep whatever was last assigned.
            try
            {
                InitializeLogging();
                Trace.TraceInformation("Application Path: {0}", originalPath);
                if (!File.Exists(ffmpegPath))
                {
                    Trace.TraceInformation("FFmpeg path not found: {0}", ffmpegPath);
                    // TrimEnd is needed because GetDirectoryName of a path with a trailing
                    // separator returns that same folder. For example, C:\Apps\Conv\bin\ becomes
                    // C:\Apps\Conv\bin, whose parent gives C:\Apps\Conv\ffmpeg.exe. A null parent,
                    // as at a drive root, leaves just the bare name.
                    ffmpegPath = Path.Combine(Path.GetDirectoryName(originalPath.TrimEnd(Path.DirectorySeparatorChar)) ?? string.Empty, ffmpegProgram);
                    if (!File.Exists(ffmpegPath))
                    {
                        Trace.TraceInformation("FFmpeg path not found: {0}", ffmpegPath);
                        ffmpegPath = ffmpegProgram; // Last attempt, assume it's in the system path
                    }
                    Trace.TraceInformation("FFmpeg path set to: {0}", ffmpegPath);
                }
                if (!File.Exists(ffprobePath))
                {
                    Trace.TraceInformation("Probe path not found: {0}", ffprobePath);
                    // Same fallback order as ffmpeg: beside the application, one folder up, then
                    // the bare name.
                    ffprobePath = Path.Combine(Path.GetDirectoryName(originalPath.TrimEnd(Path.DirectorySeparatorChar)) ?? string.Empty, ffprobeProgram);
                    if (!File.Exists(ffprobePath))
                    {
                        Trace.TraceInformation("Probe path not found: {0}", ffprobePath);
                        ffprobePath = ffprobeProgram; // Last attempt, assume it's in the system path
                    }
                    Trace.TraceInformation("Probe path set to: {0}", ffprobePath);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError(ex.ToString());
            }
        }
        public VideoConverterWatcherServiceForm()
        {
            // Session ending sets allowClose before closing, so logging off is not blocked by the
            // hide-instead-of-close handling.
            SystemEvents.SessionEnding += SystemEvents_SessionEnding;
            InitializeComponent();
            // Appends the product version and, only when elevated, the ADMIN marker to the
            // designer's title.
            string appName = $"{Text} - Version {Application.ProductVersion} {(isAdmin ? "ADMIN" : string.Empty)}";
            Text = appName;
            Trace.TraceInformation("Application started: {0}", appName);
        }
        private void SystemEvents_SessionEnding(object? sender, SessionEndingEventArgs e)
        {
            allowClose = true;
            Close();
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// Every Trace call in this class ends up here through the NLogTraceListener. Records of
        /// all levels go to one file that is archived once it passes 10485760 bytes (10 MB),
        /// keeping at most five numbered archives.
        /// </summary>
        private static void InitializeLogging()
        {
            var config = new LoggingConfiguration();
            string logFolder = Path.Combine(appDataPath, LoggingFolder);
            if (!Directory.Exists(logFolder))
            {
                Directory.CreateDirectory(logFolder);
                // The Everyone read grant is added only when the folder is first created, and only
                // from an elevated process.
                if (isAdmin)
                    AllowAllUsersReadOfFolder(logFolder);
            }
            string logFilePath = Path.Combine(logFolder, LoggingFilename);
            var logfile1 = new FileTarget("logfile")
            {
                FileName = logFilePath,
                ArchiveFileName = Path.Combine(logFolder, "VideoConverterWatcherService.{#}.log"),
                ArchiveAboveSize = 10485760, // 10 MB
                MaxArchiveFiles = 5,
                Layout = "${longdate}|${level:uppercase=true}|${threadid}|${message}"
            };
            config.AddRuleForAllLevels(logfile1);
            // Set the configuration
            LogManager.Configuration = config;
            // Set this so any logs generated in the NuGet packages go to the right place
            GlobalDiagnosticsContext.Set("CompanyName", CompanyFolder);
            logger = LogManager.GetCurrentClassLogger();
            NLog.Common.InternalLogger.LogLevel = LogLevel.Info;
            // Registers the bridge that routes System.Diagnostics.Trace output into NLog;
            // AutoFlush writes each record at once.
            var listener = new NLogTraceListener();
            Trace.Listeners.Add(listener);
            Trace.AutoFlush = true;
        }
        /// <summary>
        /// Returns CommonApplicationData joined with the company and application folder names,
        /// creating it on first use and widening its ACL if elevated.
        /// </summary>
        private static string GetAppDataPath()
        {
            var appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            var combinedPath = Path.Combine(appDataPath, CompanyFolder, ApplicationFolder);
            if (!Directory.Exists(combinedPath))
            {
                Directory.CreateDirectory(combinedPath);
                if (isAdmin)
                    AllowAllUsersReadOfFolder(combinedPath);
            }
            return combinedPath;
        }
        /// <summary>
        /// The single-instance check runs before anything else, so a second copy shows a message
        /// and closes without reading or writing any configuration.
        /// </summary>
        private void VideoConverterWatcherServiceForm_Load(object sender, EventArgs e)
        {
            //Ensure only one instance of this program is running
            if (!appLimit.WaitOne(0))
            {
                allowClose = true;
                MessageBox.Show("There is already an instance of this application running.");
                Close();
                return;
            }
            //Ensure data folder exists
            if (!Directory.Exists(applicationDataFolder))
            {
                Directory.CreateDirectory(applicationDataFolder);
                if (isAdmin)
                    AllowAllUsersReadOfFolder(applicationDataFolder);
            }
            //Load configuration
            Configuration = Configuration.Load(configurationFile) ?? new Configuration();
            foreach (var watcher in Configuration.FileWatchers)
                AddWatcherToListView(watcher);
            // Clearing the items resets SelectedIndex to -1, so setting it next raises
            // SelectedIndexChanged. That handler writes StartOnOpen back and saves the
            // configuration file on every load.
            toolStripComboBoxRunAtStartup.Items.Clear();
            toolStripComboBoxRunAtStartup.Items.Add("Don't start on open");
            toolStripComboBoxRunAtStartup.Items.Add("Start on open");
            toolStripComboBoxRunAtStartup.SelectedIndex = (Configuration.StartOnOpen == true) ? 1 : 0;
            // Start stays disabled from the designer until the configuration is in place, so
            // nothing can start watching an empty list.
            startToolStripMenuItem.Enabled = true;
            if (Configuration.StartOnOpen)
            {
                Trace.TraceInformation("Starting watcher service on open");
                // Calls the menu handler directly, so starting on open behaves exactly like
                // pressing Start.
                startToolStripMenuItem_Click(sender, e);
            }
        }
        /// <summary>
        /// True only when the current process token is in the built-in Administrators role.
        /// </summary>
        public static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();
            var principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Unlike the folder version, this starts from a new empty FileSecurity rather than the
        /// file's current one, so the rules written hold just the Everyone read-and-execute entry.
        /// </summary>
        private static void AllowAllUsersReadOfFile(string filePath)
        {
            var fileInfo = new FileInfo(filePath);
            FileSecurity fileSecurity = new FileSecurity();
            FileSystemAccessRule rule = new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null), // Everyone
                FileSystemRights.ReadAndExecute,
                AccessControlType.Allow);
            fileSecurity.AddAccessRule(rule);
            fileInfo.SetAccessControl(fileSecurity);
        }
        /// <summary>
        /// Adds to the folder's existing rules; the container and object inherit flags extend the
        /// read grant to files and subfolders created later, such as new log archives.
        /// </summary>
        private static void AllowAllUsersReadOfFolder(string folderPath)
        {
            var dirInfo = new DirectoryInfo(folderPath);
            DirectorySecurity dirSecurity = dirInfo.GetAccessControl();
            FileSystemAccessRule rule = new FileSystemAccessRule(
                new SecurityIdentifier(WellKnownSidType.WorldSid, null), // Everyone
                FileSystemRights.ReadAndExecute,
                InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                PropagationFlags.None,
                AccessControlType.Allow);
            dirSecurity.AddAccessRule(rule);
            dirInfo.SetAccessControl(dirSecurity);
        }

        /// <summary>
        /// Without allowClose, closing just hides to the tray and the watchers keep running.
        /// </summary>
        private void VideoConverterWatcherServiceForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!allowClose)
            {
                e.Cancel = true;
                Hide();
            }
            else
            {
                Trace.TraceInformation("Application closing");
                // Stop comes before Save, so watchers are disposed and any running conversion is
                // cancelled before the configuration, with its StartOnOpen choice, is written.
                stopToolStripMenuItem_Click(sender, e);
                Configuration.Save(configurationFile);
                if (isAdmin)
                    AllowAllUsersReadOfFile(configurationFile);
            }
        }
        /// <summary>
        /// Start the watcher service
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void startToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Trace.TraceInformation("Starting watcher service");
            startToolStripMenuItem.Enabled = false;
            stopToolStripMenuItem.Enabled = true;
            toolStripStatusLabelState.Text = "Starting";
            //Clear error log
            lock (errorFileList)
                errorFileList.Clear();
            // The timer ticks on this same UI thread, so its first tick can only come after this
            // loop has queued the existing files and attached every watcher.
            cancellationTokenSource = new CancellationTokenSource();
            timerQueue.Start();
            foreach (var fileWatcher in Configuration.FileWatchers)
            {
                // Before adding watcher, scan for any new files in each watch folder
                AddExistingFiles(fileWatcher);
                // Create and start file system watcher
                fileWatcher.Watcher = new FileSystemWatcher(fileWatcher.WatchFolder)
                {
                    IncludeSubdirectories = false,
                    NotifyFilter = NotifyFilters.FileName
                          | NotifyFilters.DirectoryName
                          | NotifyFilters.Attributes
                          | NotifyFilters.Size
                          | NotifyFilters.LastWrite
                          | NotifyFilters.LastAccess
                          | NotifyFilters.CreationTime
                          | NotifyFilters.Security
                };
                fileWatcher.Watcher.Created += FileWatcherCreatedEvent;
                fileWatcher.Watcher.Changed += FileWatcherChangedEvent;
                fileWatcher.Watcher.Renamed += FileWatcherRenamedEvent;
                fileWatcher.Watcher.EnableRaisingEvents = true;
            }
        }
        /// <summary>
        /// Queues every top-level file whose lower-cased extension is in
        /// VideoConverter.VideoFileExtensions; "Clip.MP4" is checked as ".mp4". Start calls it once
        /// per folder, and the timer calls it for every folder whenever the queue is empty.
        /// </summary>
        private void AddExistingFiles(FileWatcher fileWatcher)
        {
            string[] files = Directory.GetFiles(fileWatcher.WatchFolder, "*.*", SearchOption.TopDirectoryOnly)
                .Where(s => VideoConverter.VideoFileExtensions.Contains(Path.GetExtension(s).ToLower())).ToArray();
            foreach (string file in files)
            {
                AddIfModified(file, fileWatcher);
            }
        }
        /// <summary>
        /// The three watcher handlers match the raising FileSystemWatcher to its configured entry
        /// by reference. If nothing matches, AddIfModified gets null and only traces. Any sender
        /// that is not a FileSystemWatcher is passed on as a FileWatcher itself.
        /// </summary>
        private void FileWatcherCreatedEvent(object sender, FileSystemEventArgs e)
        {
            if (sender is FileSystemWatcher fsw)
            {
                var watcher = Configuration.FileWatchers.FirstOrDefault(x => x.Watcher == fsw);
                Trace.TraceInformation("FileWatcherCreatedEvent: {0}", e.FullPath);
                AddIfModified(e.FullPath, watcher);
            }
            else
                AddIfModified(e.FullPath, sender as FileWatcher);
        }
        private void FileWatcherChangedEvent(object sender, FileSystemEventArgs e)
        {
            if (sender is FileSystemWatcher fsw)
            {
                var watcher = Configuration.FileWatchers.FirstOrDefault(x => x.Watcher == fsw);
                Trace.TraceInformation("FileWatcherChangedEvent: {0}", e.FullPath);
                AddIfModified(e.FullPath, watcher);
            }
            else
                AddIfModified(e.FullPath, sender as FileWatcher);
        }
        private void FileWatcherRenamedEvent(object sender, RenamedEventArgs e)
        {
            if (sender is FileSystemWatcher fsw)
            {
                var watcher = Configuration.FileWatchers.FirstOrDefault(x => x.Watcher == fsw);
                Trace.TraceInformation("FileWatcherRenamedEvent: {0}", e.FullPath);
                AddIfModified(e.FullPath, watcher);
            }
            else
                AddIfModified(e.FullPath, sender as FileWatcher);
        }
        /// <summary>
        /// Opening with FileShare.None throws an IOException while any other handle is open, for
        /// instance while the file is still being copied in, so that counts as not ready. A
        /// zero-length file also counts as not ready. Other exception types propagate to the
        /// caller.
        /// </summary>
        public static bool IsFileReady(string filename)
        {
            try
            {
                using (FileStream inputStream = File.Open(filename, FileMode.Open, FileAccess.Read, FileShare.None))
                    return inputStream.Length > 0;
            }
            catch (IOException)
            {
                return false;
            }
        }
        /// <summary>
        /// Checks run in this order: a known watcher entry, the file exists and can be opened
        /// exclusively, it has a video extension, the target is not newer, it is not a recorded
        /// failure with the same write time, and it is not already queued. Any exception is traced
        /// and the file is skipped.
        /// </summary>
        private void AddIfModified(string sourceFileName, FileWatcher? fw)
        {
            FileInfo sourceFileInfo;
            try
            {
                if (fw == null)
                {
                    Trace.TraceInformation("FileWatcher not found: {0}", sourceFileName);
                    return;
                }
                if (!File.Exists(sourceFileName) || !IsFileReady(sourceFileName))
                {
                    Trace.TraceInformation("File not ready: {0}", sourceFileName);
                    return;
                }
                string ext = Path.GetExtension(sourceFileName).ToLower();
                if (!VideoConverter.VideoFileExtensions.Contains(ext))
                {
                    Trace.TraceInformation("Not a video file: {0}", sourceFileName);
                    return;
                }
                sourceFileInfo = new FileInfo(sourceFileName);
                string outputExt = VideoConverter.GetExtension(fw.Settings.CmdFormat);
                // The target keeps the source's base name with the extension for the settings'
                // CmdFormat. For example, if GetExtension returns "mkv", D:\in\movie.avi maps to
                // TargetFolder\movie.mkv.
                string targetFileName = Path.Combine(fw.TargetFolder!, Path.GetFileNameWithoutExtension(sourceFileName) + "." + outputExt);
                // A target written later than the source is taken as already converted; a target
                // with an equal time is not, so that file is queued again.
                if (IsTargetNewer(sourceFileInfo, targetFileName))
                    return;
                lock (errorFileList)
                {
                    if (errorFileList.Any(x => x.FileName.Equals(sourceFileName, StringComparison.OrdinalIgnoreCase) && x.FileInfo.LastWriteTimeUtc == sourceFileInfo.LastWriteTimeUtc))
                        return;
                }
                // Enumerating a ConcurrentQueue walks a snapshot, so this can run while the timer
                // dequeues. A pair counts as queued only if both source and target match, ignoring
                // case.
                foreach (var item in fileWatcherQueue)
                {
                    if (sourceFileName.Equals(item.SourceFileName, StringComparison.OrdinalIgnoreCase) && targetFileName.Equals(item.TargetFileName, StringComparison.OrdinalIgnoreCase))
                    {
                        Trace.TraceInformation("File already in queue: {0}", sourceFileName);
                        return;
                    }
                }
                FileWatcherQueueItem fileWatcherQueueItem = new FileWatcherQueueItem(sourceFileName, sourceFileInfo, targetFileName, fw);
                fileWatcherQueue.Enqueue(fileWatcherQueueItem);
                Trace.TraceInformation("Added file to queue: {0}", sourceFileName);
            }
            catch (Exception ex)
            {
                Trace.TraceError("Error adding file to queue: {0}", ex.Message);
            }
        }
        /// <summary>
        /// True only when the target exists and its UTC last write time is strictly later than the
        /// source's.
        /// </summary>
        private static bool IsTargetNewer(FileInfo sourceFileInfo, string targetFileName)
        {
            if (File.Exists(targetFileName))
            {
                var targetFileInfo = new FileInfo(targetFileName);
                if (targetFileInfo.LastWriteTimeUtc > sourceFileInfo.LastWriteTimeUtc)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Pending items are dropped, each watcher is detached, disposed and nulled so Start and
        /// Delete see none, and then the token is cancelled so an in-flight conversion can end. Any
        /// exception is only traced as a warning.
        /// </summary>
        private void stopToolStripMenuItem_Click(object sender, EventArgs e)
        {
            try
            {
                Trace.TraceInformation("Stopping watcher service");
                timerQueue.Stop();
                fileWatcherQueue.Clear();
                toolStripStatusLabelState.Text = "Stopped";
                foreach (var item in Configuration.FileWatchers)
                {
                    if (item.Watcher != null)
                    {
                        item.Watcher.EnableRaisingEvents = false;
                        item.Watcher.Created -= FileWatcherCreatedEvent;
                        item.Watcher.Changed -= FileWatcherChangedEvent;
                        item.Watcher.Renamed -= FileWatcherRenamedEvent;
                        item.Watcher.Dispose();
                        item.Watcher = null;
                    }
                }
                startToolStripMenuItem.Enabled = true;
                stopToolStripMenuItem.Enabled = false;
                if (cancellationTokenSource != null)
                {
                    // CanBeCanceled is true for any token taken from a CancellationTokenSource.
                    if (cancellationTokenSource.Token.CanBeCanceled)
                        cancellationTokenSource.Cancel();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Error stopping service: {0}", ex.Message);
            }
        }
        /// <summary>
        /// Invoke runs the update on the UI thread, directly when already on it. The list keeps the
        /// newest 1000 lines by dropping the oldest, and selecting the last line keeps it scrolled
        /// to the bottom.
        /// </summary>
        private void AddLogMessage(string message)
        {
            Invoke(new MethodInvoker(() =>
            {
                listBoxLog.Items.Add(message);
                while (listBoxLog.Items.Count > 1000)
                    listBoxLog.Items.RemoveAt(0);
                listBoxLog.SelectedIndex = listBoxLog.Items.Count - 1;
            }));
        }
        /// <summary>
        /// Handles one queue item per tick. Because this is async void, the UI stays responsive
        /// during the awaited conversion, while isConverting makes the ticks in that time return
        /// early.
        /// </summary>
        private async void timerQueue_Tick(object sender, EventArgs e)
        {
            if (isConverting)
                return;
            // When TryDequeue fails the queue was empty at that moment; IsEmpty is then checked
            // again before rescanning.
            if (fileWatcherQueue.TryDequeue(out var item))
            {
                if (item.FileWatcher != null && File.Exists(item.SourceFileName))
                {
                    Trace.TraceInformation("Processing file: {0}", item.SourceFileName);
                    AddLogMessage("Processing file: " + item.SourceFileName);
                    //Don't process the file if the target file is newer
                    if (IsTargetNewer(item.SourceFileInfo, item.TargetFileName))
                    {
                        Trace.TraceInformation("Target file is newer: {0}", item.SourceFileName);
                        return;
                    }
                    isConverting = true;
                    item.FileWatcher.Status = "Processing";
                    if (item.FileWatcher.Tag is ListViewItem lvi)
                        lvi.SubItems[3].Text = item.FileWatcher.Status;
                    toolStripStatusLabelState.Text = "Converting " + item.SourceFileName + "...";
                    try
                    {
                        var converter = new VideoConverter(ffmpegPath, ffprobePath);
                        // The progress update reaches the list item through Invoke. A CurrentTime
                        // of 3723 seconds shows as "Time:01:02:03", and a null time shows just
                        // "Time:".
                        converter.FrameProgressChanged += (s, e) =>
                        {
                            object? tag = item.FileWatcher.Tag;
                            if (tag is ListViewItem lvi)
                            {
                                string frameStatus = "Time:" + e.CurrentTime?.ToString(@"hh\:mm\:ss");
                                item.FileWatcher.Status = frameStatus;
                                Invoke(new MethodInvoker(() =>
                                {
                                    lvi.SubItems[3].Text = frameStatus;
                                }));
                            }
                        };
                        // Stop cancels this token; with no source yet, CancellationToken.None is
                        // passed. The entry's DeleteOriginalFile and settings go along unchanged.
                        VideoFileInfo? vfi = await converter.ConvertVideoFile(item.SourceFileName, item.TargetFileName, item.FileWatcher.DeleteOriginalFile, item.FileWatcher.Settings, cancellationTokenSource?.Token ?? CancellationToken.None);
                        // Success needs a non-null result whose Successfull flag is set; a null
                        // result is reported with the status "Error".
                        bool success = vfi != null && vfi.Successfull;
                        string status = vfi?.Status ?? "Error";
                        if (success)
                        {
                            Trace.TraceInformation("Converted to video file: {0} status:\n{1}", item.TargetFileName, status);
                            AddLogMessage("Converted " + item.SourceFileName + " to " + item.TargetFileName);
                        }
                        else
                        {
                            Trace.TraceWarning("Error converting video file: {0} status:{1}", item.SourceFileName, status);
                            AddLogMessage($"Error converting {item.SourceFileName} to {item.TargetFileName} status:{status}");
                            // Recording the failure keeps AddIfModified and the idle rescans from
                            // queueing the same unchanged file again until the next Start.
                            lock (errorFileList)
                                errorFileList.Add(new ErrorFile(item.SourceFileName, item.SourceFileInfo, status));
                        }
                        item.FileWatcher.Status = success ? "Complete" : "Error";
                        if (item.FileWatcher.Tag is ListViewItem lvi2)
                        {
                            lvi2.SubItems[3].Text = item.FileWatcher.Status;
                            // The tooltip shows the header returned by the conversion, or nothing
                            // when there is no result.
                            lvi2.ToolTipText = vfi?.Header ?? string.Empty;
                        }
                        toolStripStatusLabelState.Text = "Complete";
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("Error converting video file: {0}", ex.Message);
                        toolStripStatusLabelState.Text = "Error";
                    }
                    // Cleared on success and on a caught exception alike, so the next tick can
                    // take the next item.
                    isConverting = false;
                }
                else
                {
                    Trace.TraceWarning("Dequeued file not found: {0}", item.SourceFileName);
                }
            }
            else if (fileWatcherQueue.IsEmpty)
            {
                // With nothing queued, every tick rescans all folders; this picks up files that
                // were busy when their watcher events fired, as well as entries added while
                // running that have no FileSystemWatcher.
                toolStripStatusLabelState.Text = "Idle";
                foreach (var watcher in Configuration.FileWatchers)
                    AddExistingFiles(watcher);
            }
        }
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            allowClose = true;
            Close();
        }
        /// <summary>
        /// Links the entry and its row both ways through Tag, which is how the timer finds the row
        /// to update. The sub-items follow the column order: watch folder, target folder, delete
        /// flag, status.
        /// </summary>
        private void AddWatcherToListView(FileWatcher fileWatcher)
        {
            var lvi = new ListViewItem(fileWatcher.WatchFolder);
            lvi.SubItems.Add(fileWatcher.TargetFolder);
            lvi.SubItems.Add(fileWatcher.DeleteOriginalFile ? "Yes" : "No");
            lvi.SubItems.Add(fileWatcher.Status);
            lvi.Tag = fileWatcher;
            fileWatcher.Tag = lvi;
            listViewWatchFolders.Items.Add(lvi);
            lvi.ToolTipText = fileWatcher.Settings.CmdFormat;
        }
        /// <summary>
        /// The new entry is saved at once but gets no FileSystemWatcher until the next Start;
        /// settings fall back to defaults when the editor returns none.
        /// </summary>
        private void addToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (EditorForm ef = new EditorForm())
            {
                if (ef.ShowDialog() == DialogResult.OK)
                {
                    FileWatcher fileWatcher = new FileWatcher()
                    {
                        WatchFolder = ef.WatchFolder,
                        TargetFolder = ef.TargetFolder,
                        SettingsFile = ef.SettingsFile,
                        Settings = ef.ExternalSettings ?? new ExternalSettings(),
                        DeleteOriginalFile = ef.DeleteOriginalFile
                    };
                    //Add new watcher to listview and configuration
                    AddWatcherToListView(fileWatcher);
                    Configuration.FileWatchers.Add(fileWatcher);
                    Configuration.Save(configurationFile);
                }
            }
        }
        /// <summary>
        /// Only the first selected row is edited. A running FileSystemWatcher keeps the folder it
        /// was created with until Stop and Start, while idle rescans use the new WatchFolder at
        /// once.
        /// </summary>
        private void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listViewWatchFolders.SelectedItems.Count < 1)
                return;
            var lvi = listViewWatchFolders.SelectedItems[0];
            if (lvi.Tag is not FileWatcher fileWatcher)
                return;
            using EditorForm ef = new EditorForm
            {
                WatchFolder = fileWatcher.WatchFolder,
                TargetFolder = fileWatcher.TargetFolder,
                SettingsFile = fileWatcher.SettingsFile,
                DeleteOriginalFile = fileWatcher.DeleteOriginalFile,
                ExternalSettings = fileWatcher.Settings
            };
            if (ef.ShowDialog() == DialogResult.OK)
            {
                fileWatcher.WatchFolder = ef.WatchFolder;
                lvi.SubItems[0].Text = fileWatcher.WatchFolder;
                fileWatcher.TargetFolder = ef.TargetFolder;
                lvi.SubItems[1].Text = fileWatcher.TargetFolder;
                fileWatcher.SettingsFile = ef.SettingsFile;
                fileWatcher.Settings = ef.ExternalSettings;
                lvi.ToolTipText = fileWatcher.Settings.CmdFormat;
                fileWatcher.DeleteOriginalFile = ef.DeleteOriginalFile;
                lvi.SubItems[2].Text = fileWatcher.DeleteOriginalFile ? "Yes" : "No";
                Configuration.Save(configurationFile);
            }
        }
        private void listViewWatchFolders_DoubleClick(object sender, EventArgs e)
        {
            editToolStripMenuItem_Click(sender, e);
        }
        /// <summary>
        /// After one confirmation, each selected row is removed from the list and its entry from
        /// the configuration, and the file is saved once at the end.
        /// </summary>
        private void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (listViewWatchFolders.SelectedItems.Count < 1)
                return;
            DialogResult dr = MessageBox.Show("Are you sure you want to delete the selected items?", "Delete Items", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                foreach (ListViewItem lvi in listViewWatchFolders.SelectedItems)
                {
                    listViewWatchFolders.Items.Remove(lvi);
                    if (lvi.Tag is FileWatcher fw)
                    {
                        // A started entry's watcher is ended with it, as Stop would.
                        fw.Watcher?.Dispose();
                        fw.Watcher = null;
                        Configuration.FileWatchers.Remove(fw);
                    }
                }
                Configuration.Save(configurationFile);
            }
        }
        private void addToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            addToolStripMenuItem_Click(sender, e);
        }
        private void editToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            editToolStripMenuItem_Click(sender, e);
        }
        private void deleteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            deleteToolStripMenuItem_Click(sender, e);
        }
        /// <summary>
        /// Edit needs exactly one selected row and Delete at least one; the main Configure menu
        /// follows the same rule through SelectedIndexChanged.
        /// </summary>
        private void contextMenuStripItem_Opening(object sender, CancelEventArgs e)
        {
            editToolStripMenuItem1.Enabled = listViewWatchFolders.SelectedItems.Count == 1;
            deleteToolStripMenuItem1.Enabled = listViewWatchFolders.SelectedItems.Count > 0;
        }
        private void listViewWatchFolders_SelectedIndexChanged(object sender, EventArgs e)
        {
            editToolStripMenuItem.Enabled = listViewWatchFolders.SelectedItems.Count == 1;
            deleteToolStripMenuItem.Enabled = listViewWatchFolders.SelectedItems.Count > 0;
        }
        /// <summary>
        /// Minimizing hides the window so only the tray icon remains; Open or a double-click on the
        /// icon brings it back.
        /// </summary>
        private void VideoConverterWatcherServiceForm_Resize(object sender, EventArgs e)
        {
            if (WindowState == FormWindowState.Minimized)
                Hide();
        }
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Show();
            // Show alone would leave a hidden minimized window minimized, so the state is restored
            // too.
            if (WindowState == FormWindowState.Minimized)
                WindowState = FormWindowState.Normal;
        }
        private void exitToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            exitToolStripMenuItem_Click(sender, e);
        }
        private void notifyIconTray_DoubleClick(object sender, EventArgs e)
        {
            openToolStripMenuItem_Click(sender, e);
        }
        private void toolStripComboBoxRunAtStartup_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 is "Start on open". It is saved on every change, including the one Load
            // makes when it first sets the selection.
            Configuration.StartOnOpen = (toolStripComboBoxRunAtStartup.SelectedIndex == 1);
            Configuration.Save(configurationFile);
        }
        #endregion
    }
}
