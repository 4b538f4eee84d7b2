/*
 * Shows one shared set of conversion options in a property grid and keeps it in step with the
 * saved user settings: Load copies the stored values into it and FormClosing copies the edits back
 * and saves them. Each menu command asks for its files with dialogs, then hands them with those
 * options to the video library to convert, to score with VMAF, or to write as a profile. The
 * status label reports progress and results. Edits reach storage only when the form closes.
 */
using System.Runtime.Versioning;
using FFMpegConverter.Properties;
using Privifen.VideoConverterLib;
using Privifen.VideoConverterLib.Models;

namespace FFMpegConverter;

/// <summary>
/// The main window: the saved settings in a property grid, and the commands that convert a video,
/// compare two videos with VMAF and save the settings as a profile.
/// </summary>
[SupportedOSPlatform("windows")]
public partial class MainForm : Form
{
	/// <summary>
	/// Each filter is description and pattern pairs separated by bars; the first pattern lists the
	/// video extensions offered in one entry.
	/// </summary>
	private const string videoFileFilter = "Video Files|*.mp4;*.mov;*.avi;*.mkv;*.webm;*.m4v;*.wmv;*.mpg;*.mpeg;*.ts|All Files|*.*";
	private const string profileFilter = "Video Converter Profile JSON|*.vcpj|Video Converter Profile XML|*.vcp";

	/// <summary>
	/// The one options object for the form: the grid edits it in place and every command reads it,
	/// so the grid and the commands always see the same values.
	/// </summary>
	private readonly ExternalSettings settings = new();

	public MainForm()
	{
		InitializeComponent();
	}

	private void MainForm_Load(object sender, EventArgs e)
	{
		// The grid is pointed at the object only after the import, so it opens on the stored
		// values.
		settings.ImportSettings(Settings.Default);
		propertyGridSettings.SelectedObject = settings;
	}

	private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
	{
		settings.ExportSettings(Settings.Default);
		// Without Save the exported values would stay in memory and be gone at the next start.
		Settings.Default.Save();
	}

	private async void convertToolStripMenuItem_Click(object sender, EventArgs e)
	{
		using var open = new OpenFileDialog { Filter = videoFileFilter, Title = "Select the video to convert" };
		if (open.ShowDialog() != DialogResult.OK)
			return;
		// The extension follows the output format in the command template; for example "-f MOV"
		// gives "mov", and a format with no file extension gives an empty string.
		var extension = VideoConverter.GetExtension(settings.CmdFormat);
		// The suggested name is the source's base name with the new extension, so "clip.avi"
		// becomes "clip.mp4" for an mp4 template.
		using var save = new SaveFileDialog { Filter = $"{extension}|*.{extension}|All Files|*.*", Title = "Save the converted video", FileName = Path.GetFileNameWithoutExtension(open.FileName) + "." + extension };
		// The folder is used only if it exists; otherwise the dialog chooses its own start folder.
		if (Directory.Exists(settings.OutputPath))
			save.InitialDirectory = settings.OutputPath;
		if (save.ShowDialog() != DialogResult.OK)
			return;

		var converter = new VideoConverter(VideoConverter.GetFFmpegPath(), VideoConverter.GetFFprobePath());
		// Frame updates are posted to the form's thread with BeginInvoke, so the label is changed
		// only there, whatever thread raises the event.
		converter.FrameProgressChanged += (s, ev) => BeginInvoke(new MethodInvoker(() => toolStripStatusLabel.Text = ev.Frame));
		toolStripStatusLabel.Text = "Converting " + open.FileName + "...";
		// Passing false keeps the source file; with true the library deletes the source after a
		// successful conversion.
		var info = await converter.ConvertVideoFile(open.FileName, save.FileName, false, settings);
		toolStripStatusLabel.Text = info.Successfull ? "Converted to " + save.FileName : "Conversion failed: " + info.Status;
	}

	private async void vmafToolStripMenuItem_Click(object sender, EventArgs e)
	{
		using var reference = new OpenFileDialog { Filter = videoFileFilter, Title = "Select the reference (original) video" };
		if (reference.ShowDialog() != DialogResult.OK)
			return;
		using var distorted = new OpenFileDialog { Filter = videoFileFilter, Title = "Select the distorted (converted) video" };
		if (distorted.ShowDialog() != DialogResult.OK)
			return;
		try
		{
			// Progress captures the form's synchronization context when it is created here, so its
			// callbacks update the label on the form's thread.
			var progress = new Progress<string>(text => toolStripStatusLabel.Text = text);
			// A missing input file throws FileNotFoundException, which the catch below turns into
			// a message box.
			var log = await VideoConverter.CalculateVmafAsync(VideoConverter.GetFFmpegPath(), reference.FileName, distorted.FileName, progress: progress);
			// When the log holds no readable VMAF data, an empty VmafOutput is shown, and the
			// results form then draws no graph.
			using var results = new VmafResultsForm
			{
				ReferenceFile = reference.FileName,
				DistortedFile = distorted.FileName,
				ResultsText = log,
				VmafOutput = VmafOutput.Deserialize(log) ?? new VmafOutput(),
			};
			results.ShowDialog(this);
		}
		catch (Exception ex)
		{
			toolStripStatusLabel.Text = "VMAF failed";
			MessageBox.Show(ex.Message, "VMAF", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}
	}

	private void saveProfileToolStripMenuItem_Click(object sender, EventArgs e)
	{
		using var dialog = new SaveFileDialog { Filter = profileFilter, Title = "Save Video Converter Profile" };
		// The chosen extension decides the format: ".vcpj" is written as JSON and ".vcp" as XML.
		if (dialog.ShowDialog() == DialogResult.OK)
			toolStripStatusLabel.Text = (settings.Save(dialog.FileName) ? "Saved " : "Could not save ") + dialog.FileName;
	}
}
