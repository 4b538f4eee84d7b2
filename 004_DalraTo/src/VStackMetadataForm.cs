/*
 * Collects video files in a list, probes each with FFProbe through FFMpegCore, and runs ffmpeg as
 * a separate process. One action writes a "vstack" width:height tag into the file with streams
 * copied. The other reads that tag back, cuts the frame into stacked horizontal strips and lays
 * them side by side in a QuickTime RLE .mov. The static constructor resolves the ffmpeg path once,
 * and the UI handlers keep user settings in step with the controls. Each list item carries shared
 * state: Tag caches the probe result, and ToolTipText holds the command line and the ffmpeg log
 * that the copy menu reads back. The batch loops await TagVideoFile for one file at a time, under
 * a cancellation source that Cancel can trigger.
 */
using System.Diagnostics;
using System.Text;
using FFMpegCore;

namespace DalraTo;

[System.Runtime.Versioning.SupportedOSPlatform("windows")]
public partial class VStackMetadataForm : Form
{
    /// <summary>
    /// OpenFileDialog filter made of description|patterns pairs: the first pair lists the accepted
    /// video extensions, the second allows any file.
    /// </summary>
    private const string videoFileFilter = "Video Files|*.mp4;*.mov;*.avi;*.mkv;*.webm;*.m4v;*.wmv;*.mpg;*.mpeg;*.ts|All Files|*.*";
    private const string ConversionProg = "FFmpeg.exe";

    /// <summary>
    /// A new source replaces this one on each Update or Unstripe click, and Cancel cancels
    /// whichever is current. Its lifetime is MaxConversionMinutes times the item count, so 10
    /// minutes and 3 files give the whole batch 30 minutes.
    /// </summary>
    private CancellationTokenSource cts = new CancellationTokenSource();

    private static readonly string originalPath;
    private static readonly string ffmpegPath;

    /// <summary>
    /// Runs once before the form type is first used. It looks for FFmpeg.exe in the startup folder,
    /// then in that folder's parent, and otherwise keeps the bare program name for process start to
    /// resolve.
    /// </summary>
    static VStackMetadataForm()
    {
        originalPath = Application.StartupPath;
        ffmpegPath = Path.Combine(originalPath, ConversionProg);
        try
        {
            Trace.TraceInformation("Application Path: {0}", originalPath);
            if (!File.Exists(ffmpegPath))
            {
                Trace.TraceInformation("FFmpeg path not found: {0}", ffmpegPath);
                // The trailing separator is trimmed so GetDirectoryName yields the parent:
                // "C:\App\" would give "C:\App", while "C:\App" gives "C:\". At a root the result
                // is null, so the path becomes just the program name.
                ffmpegPath = Path.Combine(Path.GetDirectoryName(originalPath.TrimEnd(Path.DirectorySeparatorChar)) ?? string.Empty, ConversionProg);
                if (!File.Exists(ffmpegPath))
                {
                    Trace.TraceInformation("FFmpeg path not found: {0}", ffmpegPath);
                    ffmpegPath = ConversionProg; // Fallback to just the program name if not found
                }
                Trace.TraceInformation("FFmpeg path set to: {0}", ffmpegPath);
            }
        }
        catch (Exception ex)
        {
            // Only traced, so ffmpegPath keeps whatever value it was last given.
            Trace.TraceError(ex.ToString());
        }
    }

    public VStackMetadataForm()
    {
        InitializeComponent();

        this.Text += " - Version " + Application.ProductVersion;
    }

    private void VStackMetadataForm_Load(object sender, EventArgs e)
    {
        // Both action buttons start disabled. AddFile enables one of them once a probed file
        // qualifies for it.
        buttonUpdate.Enabled = buttonUnstripe.Enabled = false;
        // Upgrade runs only while the Update flag is set. The flag is cleared here and saved at
        // closing, so later starts skip it.
        if (DalraTo.Properties.Settings.Default.Update)
        {
            DalraTo.Properties.Settings.Default.Upgrade();
            DalraTo.Properties.Settings.Default.Update = false;
        }

        string tempPath = Path.GetTempPath();
        // FFProbe takes its binaries from the startup folder, whereas the ffmpeg runs below use
        // the resolved ffmpegPath.
        GlobalFFOptions.Configure(new FFOptions { BinaryFolder = Application.StartupPath, TemporaryFilesFolder = tempPath });

        // These assignments fire the ValueChanged and CheckedChanged handlers, which write the
        // same values back into settings. A stored value outside 0..262144 or 0..16384 makes
        // NumericUpDown throw here.
        numericUpDownWidth.Value = DalraTo.Properties.Settings.Default.Width;
        numericUpDownHeight.Value = DalraTo.Properties.Settings.Default.Height;
        checkBoxReplaceSource.Checked = DalraTo.Properties.Settings.Default.ReplaceSource;
    }
    private void VStackMetadataForm_FormClosing(object sender, FormClosingEventArgs e)
    {
        // Persists every setting change the handlers made during the session, including the
        // cleared Update flag.
        DalraTo.Properties.Settings.Default.Save();
    }
    private void numericUpDownWidth_ValueChanged(object sender, EventArgs e)
    {
        DalraTo.Properties.Settings.Default.Width = (int)numericUpDownWidth.Value;
    }

    private void numericUpDownHeight_ValueChanged(object sender, EventArgs e)
    {
        DalraTo.Properties.Settings.Default.Height = (int)numericUpDownHeight.Value;
    }

    private void checkBoxReplaceSource_CheckedChanged(object sender, EventArgs e)
    {
        DalraTo.Properties.Settings.Default.ReplaceSource = checkBoxReplaceSource.Checked;
    }

    /// <summary>
    /// Files are added in selection order, and each probe is awaited before the next file is added.
    /// </summary>
    private async void buttonAdd_Click(object sender, EventArgs e)
    {
        using OpenFileDialog dlg = new OpenFileDialog();
        dlg.Filter = videoFileFilter;
        dlg.Multiselect = true;
        if (dlg.ShowDialog() == DialogResult.OK)
        {
            foreach (string? filename in dlg.FileNames)
            {
                await AddFile(filename);
            }
        }
    }

    /// <summary>
    /// The duplicate check runs before the row is added, so a path already listed adds nothing. A
    /// file FFProbe cannot read stays listed with its first status and no Tag.
    /// </summary>
    private async Task AddFile(string filename)
    {
        var item = new ListViewItem(filename);
        item.SubItems.Add("Probing...");
        foreach (ListViewItem existing in listViewFiles.Items)
        {
            // Ordinal, case-insensitive comparison, so "C:\a.mp4" and "c:\A.MP4" count as the same
            // file.
            if (string.Equals(existing.Text, filename, StringComparison.OrdinalIgnoreCase)) return; // Already in list
        }
        listViewFiles.Items.Add(item);

        var mediaInfo = await ProbeAsync(item.Text);
        if (mediaInfo is null) return; // Not a valid media file
        string adendum = string.Empty;
        // A tagged file enables Unstripe and an untagged one enables Update. Only Clear turns them
        // back off, so a list holding both kinds enables both.
        if (mediaInfo.Format?.Tags != null && mediaInfo.Format.Tags.TryGetValue("vstack", out var vstackValue))    // metadata already exists
        {
            adendum = $"Already contains metadata for vstack={vstackValue}.";
            buttonUnstripe.Enabled = true; // Enable unstripe button if vstack metadata is present
        }
        else
        {
            buttonUpdate.Enabled = true; // Enable update button if no vstack metadata is present
        }

        item.Tag = mediaInfo;
        // The status reads, for example, "1920x1080 " with a trailing space when there is no
        // addendum.
        item.SubItems[1].Text = $"{mediaInfo.PrimaryVideoStream?.Width}x{mediaInfo.PrimaryVideoStream?.Height} {adendum}";
    }

    private void listViewFiles_DragEnter(object sender, DragEventArgs e)
    {
        if (e.Data is null) return;     // No data available
        // Check if the data is files or links
        if (!e.Data.GetDataPresent(DataFormats.FileDrop))
        {
            // Anything other than a file drop gets no effect, so Windows refuses the drop.
            e.Effect = DragDropEffects.None;
            return;
        }
        // Set the effect to copy
        e.Effect = DragDropEffects.Copy;
    }

    private async void listViewFiles_DragDrop(object sender, DragEventArgs e)
    {
        if (e.Data is null) return;     // No data available
        // FileDrop data is an array of full paths; any other shape is ignored.
        if (e.Data.GetData(DataFormats.FileDrop) is not string[] filePaths) return;
        foreach (var filePath in filePaths)
        {
            await AddFile(filePath);
        }
    }

    private void buttonClear_Click(object sender, EventArgs e)
    {
        if (MessageBox.Show("Remove all files from list?", "Remove all", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            listViewFiles.Items.Clear();
            // An empty list has nothing to process, so both action buttons are disabled again.
            buttonUnstripe.Enabled = buttonUpdate.Enabled = false;
        }
    }

    private async void buttonUpdate_Click(object sender, EventArgs e)
    {
        cts = new CancellationTokenSource(TimeSpan.FromMinutes(DalraTo.Properties.Settings.Default.MaxConversionMinutes * listViewFiles.Items.Count));
        buttonCancel.Enabled = true;
        int width = (int)numericUpDownWidth.Value, height = (int)numericUpDownHeight.Value;
        // A zero in either box stops here before any file is touched. The controls' minimum is 0,
        // so this is the only lower-bound check.
        if (width <= 0 || height <= 0)
        {
            MessageBox.Show("Width and Height must be greater than 0!", "Invalid size", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return;
        }
        await TagAllFiles(width, height, ffmpegPath, checkBoxReplaceSource.Checked, cts.Token);
        buttonCancel.Enabled = false; // Disable cancel button after processing
    }

    private void buttonCancel_Click(object sender, EventArgs e)
    {
        try
        {
            // Any exception thrown by Cancel is only traced.
            cts.Cancel(); // Cancel the ongoing operation
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
    }

    private async void buttonUnstripe_Click(object sender, EventArgs e)
    {
        cts = new CancellationTokenSource(TimeSpan.FromMinutes(DalraTo.Properties.Settings.Default.MaxConversionMinutes * listViewFiles.Items.Count));
        buttonCancel.Enabled = true;
        await UnstripeAllFiles(ffmpegPath, checkBoxReplaceSource.Checked, cts.Token);
        buttonCancel.Enabled = false; // Disable cancel button after processing
    }

    /// <summary>
    /// Unstripes all files in the ListView by removing the vstack metadata.
    /// </summary>
    /// <param name="deleteSourceFile">Whether to delete the source file after writing the output.</param>
    private async Task UnstripeAllFiles(string ffmpegPath, bool deleteSourceFile, CancellationToken token)
    {
        // The token is checked before each file, so cancelling lets the current ffmpeg run finish
        // handling and then stops the loop.
        for (int i = 0; i < listViewFiles.Items.Count && !token.IsCancellationRequested; i++)
        {
            var item = listViewFiles.Items[i];
            // When GetDirectoryName returns null, the output falls back to the current folder.
            string sourceFile = item.Text, path = Path.GetDirectoryName(sourceFile) ?? @".\";
            // Analyse the media file to get metadata
            var mediaInfo = item.Tag as IMediaAnalysis ?? await ProbeAsync(sourceFile, token);
            // Uses the cached probe from AddFile if present; otherwise it probes again with the
            // batch token.
            if (mediaInfo?.PrimaryVideoStream is null)
            {
                UpdateStatus(item, "No video stream found!");
                continue;
            }
            // When Tags is null the comparison is false and the loop goes on, but the lookup below
            // then yields an empty string and the file is reported as invalid.
            if (mediaInfo.Format.Tags?.ContainsKey("vstack")==false)
            {
                UpdateStatus(item, "No vstack metadata found!");
                continue;
            }
            string vstack = mediaInfo.Format.Tags?["vstack"] ?? string.Empty;
            if (string.IsNullOrEmpty(vstack) || !vstack.Contains(':'))
            {
                UpdateStatus(item, "Invalid vstack metadata found!");
                continue;
            }

            int width = 0, height = 0;
            // "3840:1080" gives width 3840 and height 1080. Extra parts are ignored, and a
            // non-numeric part stays 0 and is rejected below.
            string[] parts = vstack.Split(':');
            if (parts.Length >= 2)
            {
                if (int.TryParse(parts[0], out int w))
                    width = w;
                if (int.TryParse(parts[1], out int h))
                    height = h;
            }
            if (width == 0 || height == 0)
            {
                UpdateStatus(item, "Invalid vstack metadata found!");
                continue;
            }
            // Strips needed to hold the original width, rounded up: a tag of 3840 on a 1920-wide
            // frame gives 2, and 4000 gives 3.
            int stripes = (int)Math.Ceiling((decimal)width / (decimal)mediaInfo.PrimaryVideoStream.Width);  // Calculate the number of stripes needed
            // The strips are stacked vertically, so 3 strips of 1080 need at least 3240 frame
            // rows.
            if (stripes * height > mediaInfo.PrimaryVideoStream.Height)
            {
                UpdateStatus(item, "Video frame size is smaller than vstack metadata.");
                continue;
            }
            string filter = GetUnstripeFilter(mediaInfo.PrimaryVideoStream, width, height, stripes);

            // Always writes .mov next to the source, with the decoded size in the name.
            string outputFile = Path.Combine(path, Path.GetFileNameWithoutExtension(sourceFile) + $"_unstriped{width}x{height}" + ".mov");
            // Re-encodes the video as qtrle in rgb24, copies the audio, sets vstack to an empty
            // value and overwrites any existing output. The filter has no spaces, so it goes in
            // unquoted.
            string arguments = $"-hide_banner -i \"{sourceFile}\" -c:v qtrle -pix_fmt rgb24 -filter_complex {filter} -c:a copy -metadata vstack= -y -f mov \"{outputFile}\"";
            int exitCode = await TagVideoFile(ffmpegPath, arguments, item, token);
            // The non-short-circuit '&' evaluates both sides, and both are plain bools here. The
            // source is replaced only when ffmpeg reported success. Otherwise a new output is left
            // next to the source and its path is shown; a failed run shows what TagVideoFile set.
            if (exitCode == 0 & deleteSourceFile)
            {
                // The source is deleted before the output is moved into its name. The result keeps
                // the source's extension even though it was written as MOV.
                File.Delete(sourceFile);
                File.Move(outputFile, sourceFile);
                item.Tag = null; // The cached probe was of the replaced file.
                UpdateStatus(item, sourceFile);
            }
            else if (exitCode == 0)
            {
                UpdateStatus(item, outputFile);
            }
        }
    }

    /// <summary>
    /// Generates a filter for unstriping video streams.
    /// </summary>
    private static string GetUnstripeFilter(VideoStream videoStream, int width, int height, int stripes)
    {
        // Strip i is cropped at y = i*height. Full strips use the frame width and the last uses
        // what is left. For width 4000, frame width 1920 and height 1000 this gives 1920, 1920 and
        // 160 wide crops at y 0, 1000 and 2000, joined by hstack=inputs=3.
        var sbFilter = new StringBuilder();
        int remianingWidth = width;
        int yPos = 0;
        for (int i = 0; i < stripes; i++)
        {
            if (remianingWidth > videoStream.Width)
            {
                sbFilter.Append($"[0:v]crop=iw:{height}:0:{yPos}[S{i}];");
            }
            else
            {
                // When the remainder equals the frame width exactly, the number replaces iw with
                // the same result.
                sbFilter.Append($"[0:v]crop={remianingWidth}:{height}:0:{yPos}[S{i}];");
            }
            remianingWidth -= videoStream.Width;
            yPos += height;
        }
        for (int i = 0; i < stripes; i++)
        {
            sbFilter.Append($"[S{i}]");
        }
        // hstack needs equal heights, which every crop has by construction.
        sbFilter.Append($"hstack=inputs={stripes}");
        return sbFilter.ToString();
    }

    /// <summary>
    /// Writes a tagged copy with the same extension and a _vstack suffix. The streams are copied
    /// without re-encoding, the existing global metadata is mapped over, and use_metadata_tags lets
    /// the MP4/MOV muxer keep a custom key such as vstack.
    /// </summary>
    private async Task TagAllFiles(int width, int height, string ffmpegPath, bool deleteSourceFile, CancellationToken token)
    {
        for (int i = 0; i < listViewFiles.Items.Count && !token.IsCancellationRequested; i++)
        {
            var item = listViewFiles.Items[i];
            string sourceFile = item.Text, path = Path.GetDirectoryName(sourceFile) ?? @".\";
            string outputFile = Path.Combine(path, Path.GetFileNameWithoutExtension(sourceFile) + $"_vstack{width}x{height}" + Path.GetExtension(sourceFile));
            Trace.TraceInformation("Tagging file: '{0}' to '{1}'", sourceFile, outputFile);
            string arguments = $"-hide_banner -i \"{sourceFile}\" -c copy -movflags use_metadata_tags -map_metadata 0 -metadata vstack={width}:{height} -y \"{outputFile}\"";

            // Analyse the media file to get metadata
            var mediaInfo = item.Tag as IMediaAnalysis ?? await ProbeAsync(sourceFile, token);
            if (mediaInfo?.PrimaryVideoStream is null)
            {
                UpdateStatus(item, "No video stream found!");
                continue;
            }
            // A file without tags counts as untagged and goes ahead.
            if (mediaInfo.Format.Tags?.ContainsKey("vstack")??false)
            {
                UpdateStatus(item, "Unexpected vstack metadata found!");
                continue;
            }
            int exitCode = await TagVideoFile(ffmpegPath, arguments, item, token);
            if (exitCode == 0 & deleteSourceFile)
            {
                File.Delete(sourceFile);
                File.Move(outputFile, sourceFile);
                item.Tag = null; // The cached probe was of the replaced file.
                UpdateStatus(item, sourceFile);
            }
            else if (exitCode == 0)
            {
                UpdateStatus(item, outputFile);
            }
        }
    }

    /// <summary>
    /// Starts ffmpeg and waits under a per-file limit, killing it if it is still running. When
    /// output is captured, progress lines go to the status column and the rest builds a log in the
    /// tooltip. Returns ffmpeg's exit code, forced to 1 on cancel, timeout or any exception.
    /// </summary>
    private async Task<int> TagVideoFile(string ffmpegPath, string arguments, ListViewItem item, CancellationToken token)
    {
        // Starts as failure, so only a completed run can report 0.
        int exitCode = 1;
        StringBuilder? sbInfo = null;
        string lastFrame = string.Empty;
        string finalText = string.Empty;
        // Runs ffmpeg in the file's own folder; CreateProcess skips a null or empty folder.
        string workingDir = Path.GetDirectoryName(item.Text);
        try
        {
            sbInfo = new StringBuilder(arguments + "\n\n");
            lastFrame = string.Empty;
            bool done = false;
            item.ToolTipText = arguments; // Set tooltip to command line arguments
            var proc = CreateProcess(ffmpegPath, arguments, DalraTo.Properties.Settings.Default.UseShellExecute, workingDir);
            // Output is captured only without shell execute; with the shell the process is started
            // and watched, but no log is collected.
            if (!DalraTo.Properties.Settings.Default.UseShellExecute)
            {
                proc.StartInfo.RedirectStandardOutput = true;
                proc.StartInfo.RedirectStandardError = true;
                // ffmpeg writes its banner, log and progress to stderr, so stdout is just traced.
                proc.OutputDataReceived +=(s, e) => { Trace.TraceInformation(e.Data); };
                proc.ErrorDataReceived += (s, e) =>
                {
                    if (!string.IsNullOrEmpty(e.Data))
                    {
                        // Only the latest progress line is kept. These callbacks run off the UI
                        // thread, so UI changes go through Invoke.
                        if (e.Data.StartsWith("frame=", StringComparison.Ordinal))
                        {
                            lastFrame = e.Data; // Save the last frame information
                            Invoke(new Action(() => UpdateStatus(item, lastFrame)));   // Runs on the UI thread
                        }
                        else if (e.Data.StartsWith("Press [q] to stop"))
                        {
                            // The header has been displayed, save the StringBuilder contents to the ToolTipText
                            string header = sbInfo.ToString();
                            Invoke(new Action(() => item.ToolTipText = header));   // Runs on the UI thread
                            sbInfo.Append('\n'); // Add a blank line after the header
                        }
                        else
                        {
                            // Every other non-empty stderr line is added to the log.
                            sbInfo.Append(e.Data);
                            sbInfo.Append('\n'); // Add a newline for each line of output
                        }
                    }
                };
                proc.Start();
                proc.BeginOutputReadLine();
                // Asynchronous reading can begin only after Start.
                proc.BeginErrorReadLine();
            }
            else
            {
                proc.Start();
            }
            string msgTimeout = Properties.Resources.TimedOut;
            // Wait for the process to exit or timeout
            TimeSpan timeout = TimeSpan.FromMinutes(DalraTo.Properties.Settings.Default.MaxConversionMinutes);
            // The stopwatch and the linked token both track the per-file limit. The token
            // interrupts the awaited wait when the limit passes or the batch is cancelled.
            var sw = Stopwatch.StartNew();
            using var limit = CancellationTokenSource.CreateLinkedTokenSource(token);
            limit.CancelAfter(timeout);
            // Three things stop this wait: the per-file time limit, the process exiting, or
            // cancellation. The last two end the wait with ffmpeg still running, and it is ended
            // below.
            while (sw.Elapsed< timeout && !done && !token.IsCancellationRequested)
            {
                // Checked on every pass: after WaitForExitAsync returns normally, the next pass
                // lands here and stores the full log with the last progress line.
                if (proc.HasExited)
                {
                    sbInfo.Append(lastFrame); // Append the last frame information to the output
                    done = true;
                    finalText = sbInfo.ToString();
                    item.ToolTipText = finalText; // Set tooltip to output information
                    break;   // Process has exited, exit the loop
                }
                try
                {
                    // Cancellation and limit expiry are caught, and the loop condition then ends
                    // the wait.
                    await proc.WaitForExitAsync(limit.Token);   // Wait until the process exits, the operation is cancelled or the limit passes
                }
                catch (OperationCanceledException)
                {
                }
            }
            // True when the wait ended without an exit and without batch cancellation, that is,
            // when the per-file limit passed.
            bool timedOut = !done && !token.IsCancellationRequested;
            if (!proc.HasExited)
            {
                // Waiting after Kill lets ExitCode be read.
                proc.Kill();
                await proc.WaitForExitAsync();
            }
            exitCode = proc.ExitCode;
            proc.Close();
            // Blocks the UI thread for 100 ms and then pumps pending messages.
            Thread.Sleep(100);
            Application.DoEvents(); // Allow UI to update
            // A cancelled or timed-out run always reports failure, whatever ffmpeg returned, so the
            // caller never replaces the source file.
            if (token.IsCancellationRequested || timedOut)
            {
                exitCode = 1;
            }
            if (exitCode != 0)
            {
                // Failure shows the timeout text or the formatted failure code; the caller sets
                // the success status.
                UpdateStatus(item, timedOut ? msgTimeout : ProcessExitCode(exitCode));
            }
            return exitCode;
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
        }
        // Reached only after an exception.
        UpdateStatus(item, ProcessExitCode(1));
        return 1;
    }
    
    /// <summary>
    /// Probes a file. A file that FFProbe cannot read gives null, so the rest of the list goes on.
    /// </summary>
    private static async Task<IMediaAnalysis?> ProbeAsync(string filename, CancellationToken token = default)
    {
        try
        {
            // Default FFProbe options; the token can cancel the probe.
            return await FFProbe.AnalyseAsync(filename, default, token);
        }
        catch (Exception ex)
        {
            Trace.TraceError(ex.ToString());
            return null;
        }
    }

    private static void UpdateStatus(ListViewItem item, string data)
    {
        // Column 1 is the status column that AddFile creates for every row.
        item.SubItems[1].Text = data;
    }

    /// <summary>
    /// Process exit code to user-friendly message
    /// </summary>
    private static string ProcessExitCode(int exitCode)
    {
        // Resource strings: FailedError is formatted with the code as its argument.
        if (exitCode == 0)
        {
            return DalraTo.Properties.Resources.Converted;
        }
        else
        {
            return string.Format(DalraTo.Properties.Resources.FailedError, exitCode);
        }
    }

    private static Process CreateProcess(string filename, string arguments, bool useShellExecute, string? workingDirectory = null)
    {
        // Returned unstarted so the caller can set up redirection first. CreateNoWindow matters
        // only without the shell, while WindowStyle and ErrorDialog matter only with it.
        Process proc = new Process();
        proc.StartInfo.FileName = filename;
        proc.StartInfo.Arguments = arguments;
        proc.StartInfo.CreateNoWindow = true;
        proc.StartInfo.UseShellExecute = useShellExecute; // such that we can redirect stdout and stderr
        proc.StartInfo.WindowStyle = ProcessWindowStyle.Minimized;
        proc.StartInfo.ErrorDialog = true;
        if (!string.IsNullOrEmpty(workingDirectory))
        {
            proc.StartInfo.WorkingDirectory = workingDirectory;
        }

        return proc;
    }

    // Context menu of the file list
    private void toolStripMenuItemRemove_Click(object sender, EventArgs e)
    {
        // Lists the selected file names in the confirmation.
        var sb = new StringBuilder("Do you wish to delete these files from the list?");
        foreach (ListViewItem item in listViewFiles.SelectedItems)
        {
            sb.Append('\n');
            sb.Append(Path.GetFileName(item.SubItems[0].Text));
        }
        if (MessageBox.Show(sb.ToString(), "Delete files from list", MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
        {
            foreach (ListViewItem item in listViewFiles.SelectedItems)
            {
                listViewFiles.Items.Remove(item);
            }
        }
    }

    private void clearAllToolStripMenuItem_Click(object sender, EventArgs e)
    {
        // Uses the same confirmation and button reset as the Clear button.
        buttonClear_Click(sender, e);
    }

    private void copyCommandLineToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (listViewFiles.SelectedItems.Count == 0)
        {
            return;
        }
        // TagVideoFile puts the command line on the first line of the tooltip.
        string commandLine = listViewFiles.SelectedItems[0].ToolTipText.Split('\n')[0];
        // Clipboard.SetText throws on an empty string, so a row that was never run copies nothing.
        if (!string.IsNullOrEmpty(commandLine))
        {
            Clipboard.SetText(commandLine);
        }
    }

    private void copyInfoToolStripMenuItem_Click(object sender, EventArgs e)
    {
        if (listViewFiles.SelectedItems.Count == 0)
        {
            return;
        }
        // After a run the tooltip holds the command line, the ffmpeg header and log, and the last
        // progress line.
        if (!string.IsNullOrEmpty(listViewFiles.SelectedItems[0].ToolTipText))
        {
            Clipboard.SetText(listViewFiles.SelectedItems[0].ToolTipText);
        }
    }

    private void contextMenuStripRemove_Opening(object sender, System.ComponentModel.CancelEventArgs e)
    {
        // Item actions need a selection; Clear All stays available at all times.
        toolStripMenuItemRemove.Enabled = copyCommandLineToolStripMenuItem.Enabled = copyInfoToolStripMenuItem.Enabled = listViewFiles.SelectedItems.Count > 0;
    }
}
