namespace VideoConverterWatcherService
{
    /// <summary>
    /// A source file waiting in the queue, with the target it converts to and the watch entry that found it.
    /// </summary>
    public class FileWatcherQueueItem
    {
        public FileWatcherQueueItem(string sourceFileName, FileInfo sourceFileInfo, string targetFileName, FileWatcher fileWatcher)
        {
            SourceFileName = sourceFileName;
            SourceFileInfo = sourceFileInfo;
            TargetFileName = targetFileName;
            FileWatcher = fileWatcher;
        }

        public string SourceFileName { get; }
        public FileInfo SourceFileInfo { get; }
        public string TargetFileName { get; }
        public FileWatcher FileWatcher { get; }
    }

    /// <summary>
    /// A source file whose conversion failed. It is not queued again until it is written anew.
    /// </summary>
    public class ErrorFile
    {
        public ErrorFile(string fileName, FileInfo fileInfo, string status)
        {
            FileName = fileName;
            FileInfo = fileInfo;
            Status = status;
        }

        public string FileName { get; }
        public FileInfo FileInfo { get; }
        public string Status { get; }
    }
}
