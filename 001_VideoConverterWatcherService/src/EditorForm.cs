/*
 * A modal dialog that edits one watch entry. Load copies the WatchFolder, TargetFolder,
 * SettingsFile, DeleteOriginalFile and ExternalSettings properties into the controls. The
 * TextChanged and CheckedChanged handlers copy every edit back, so the properties hold the edited
 * values when the dialog closes. The browse buttons set a property and its text box together, and
 * picking a profile also loads ExternalSettings and shows its command format. OK checks the
 * entries and keeps the dialog open on the first one that fails.
 */
using Privifen.VideoConverterLib.Models;
namespace VideoConverterWatcherService
{
    public partial class EditorForm : Form
    {
        /// <summary>
        /// Pairs of description|pattern, where the first pair, which covers both .vcpj and .vcp, is
        /// the filter the dialog starts with.
        /// </summary>
        private const string dialogFilter = "Video Converter Profile All|*.vcpj;*.vcp|Video Converter Profile JSON|*.vcpj|Video Converter Profile XML|*.vcp|All files|*.*";

        #region Properties

        public string WatchFolder { get; set; } = string.Empty;
        public string TargetFolder { get; set; } = string.Empty;
        public string SettingsFile { get; set; } = string.Empty;
        public bool DeleteOriginalFile { get; set; }

        /// <summary>
        /// Not initialised here, so it stays null until the caller sets it or a profile is picked;
        /// every reader uses ?. for that case.
        /// </summary>
        public ExternalSettings ExternalSettings { get; set; }

        #endregion

        #region Constructors

        public EditorForm()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Setting each Text fires the matching TextChanged handler, which writes the same value
        /// back into its property, so the values round-trip unchanged.
        /// </summary>
        private void EditorForm_Load(object sender, EventArgs e)
        {
            textBoxWatchFolder.Text = WatchFolder;
            textBoxTargetFolder.Text = TargetFolder;
            textBoxSettings.Text = SettingsFile;
            checkBoxDeleteFile.Checked = DeleteOriginalFile;
            textBoxCmdFormat.Text = ExternalSettings?.CmdFormat ?? string.Empty; // should USUALLY have a command line
        }

        private void EditorForm_FormClosing(object sender, FormClosingEventArgs e)
        {
        }

        #endregion

        #region Control Events

        private void buttonBrowseWatchFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderPicker = new FolderBrowserDialog { ShowNewFolderButton = true })
            {
                // Only an existing folder is used as the start path; an empty or missing one
                // leaves the picker at its default location.
                if (!string.IsNullOrEmpty(WatchFolder) && Directory.Exists(WatchFolder))
                {
                    folderPicker.SelectedPath = WatchFolder;
                }

                if (folderPicker.ShowDialog() == DialogResult.OK)
                {
                    // Assigning the text box below also fires textBoxWatchFolder_TextChanged,
                    // which stores the same path again.
                    WatchFolder = folderPicker.SelectedPath;

                    textBoxWatchFolder.Text = WatchFolder;
                }
            }
        }

        private void buttonBrowseTargetFolder_Click(object sender, EventArgs e)
        {
            using (FolderBrowserDialog folderPicker = new FolderBrowserDialog { ShowNewFolderButton = true })
            {
                if (!string.IsNullOrEmpty(TargetFolder) && Directory.Exists(TargetFolder))
                {
                    folderPicker.SelectedPath = TargetFolder;
                }

                if (folderPicker.ShowDialog() == DialogResult.OK)
                {
                    TargetFolder = folderPicker.SelectedPath;

                    textBoxTargetFolder.Text = TargetFolder;
                }
            }
        }

        private void buttonBrowseConversionSettings_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog { Filter = dialogFilter, Title = "Select Video Converter Profile", CheckFileExists = true })
            {
                if (!string.IsNullOrEmpty(SettingsFile) && File.Exists(SettingsFile))
                {
                    dialog.FileName = SettingsFile;
                }

                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    SettingsFile = dialog.FileName;

                    textBoxSettings.Text = SettingsFile;
                    // textBoxSettings is read-only, so this is the only way to change the profile
                    // from the form; its settings are reloaded on every pick, and the command box
                    // shows an empty string if none come back.
                    ExternalSettings = ExternalSettings.Load(SettingsFile);
                    textBoxCmdFormat.Text = ExternalSettings?.CmdFormat ?? string.Empty; // should USUALLY have a command line
                }
            }
        }

        private void checkBoxDeleteFile_CheckedChanged(object sender, EventArgs e)
        {
            DeleteOriginalFile = checkBoxDeleteFile.Checked;
        }

        /// <summary>
        /// buttonOk carries DialogResult.OK, so the form closes after this handler unless a check
        /// resets DialogResult to None. The checks run in order and return at the first failure, so
        /// only one message is shown.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            //
            // Check that the watch folder has been set to a valid directory
            //
            if (string.IsNullOrEmpty(WatchFolder) || !Directory.Exists(WatchFolder))
            {
                MessageBox.Show("Watch folder is not valid!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.DialogResult = DialogResult.None;

                return;
            }

            //
            // Check that the target folder has been set to a valid directory
            //
            if (string.IsNullOrEmpty(TargetFolder) || !Directory.Exists(TargetFolder))
            {
                MessageBox.Show("Target folder is not valid!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.DialogResult = DialogResult.None;

                return;
            }

            //
            // Make sure the watch folder and target folder are not the same
            //
            if (WatchFolder.Equals(TargetFolder, StringComparison.OrdinalIgnoreCase))
            {
                MessageBox.Show("Watch folder and target folder cannot be the same!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.DialogResult = DialogResult.None;

                return;
            }

            //
            // Make sure the conversion settings file is valid
            //
            if (string.IsNullOrEmpty(SettingsFile) || !File.Exists(SettingsFile))
            {
                MessageBox.Show("Settings file is not valid!", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);

                this.DialogResult = DialogResult.None;

                return;
            }
        }


        /// <summary>
        /// Typed paths are stored as they are typed, so the checks in buttonOk_Click also see
        /// manual edits and not only browsed folders.
        /// </summary>
        private void textBoxWatchFolder_TextChanged(object sender, EventArgs e)
        {
            WatchFolder = textBoxWatchFolder.Text;
        }

        private void textBoxTargetFolder_TextChanged(object sender, EventArgs e)
        {
            TargetFolder = textBoxTargetFolder.Text;
        }

        private void textBoxSettings_TextChanged(object sender, EventArgs e)
        {
            SettingsFile = textBoxSettings.Text;
        }

        #endregion
    }
}
