namespace VideoConverterWatcherService
{
    partial class EditorForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditorForm));
            tableLayoutPanelOkCancel = new TableLayoutPanel();
            buttonCancel = new Button();
            buttonOk = new Button();
            tableLayoutPanelEdit = new TableLayoutPanel();
            buttonBrowseConversionSettings = new Button();
            buttonBrowseTargetFolder = new Button();
            label1 = new Label();
            label2 = new Label();
            label3 = new Label();
            label4 = new Label();
            textBoxWatchFolder = new TextBox();
            textBoxTargetFolder = new TextBox();
            textBoxSettings = new TextBox();
            buttonBrowseWatchFolder = new Button();
            checkBoxDeleteFile = new CheckBox();
            label5 = new Label();
            textBoxCmdFormat = new TextBox();
            tableLayoutPanelOkCancel.SuspendLayout();
            tableLayoutPanelEdit.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanelOkCancel
            // 
            tableLayoutPanelOkCancel.ColumnCount = 2;
            tableLayoutPanelOkCancel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelOkCancel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
            tableLayoutPanelOkCancel.Controls.Add(buttonCancel, 1, 0);
            tableLayoutPanelOkCancel.Controls.Add(buttonOk, 0, 0);
            tableLayoutPanelOkCancel.Dock = DockStyle.Bottom;
            tableLayoutPanelOkCancel.Location = new Point(0, 166);
            tableLayoutPanelOkCancel.Name = "tableLayoutPanelOkCancel";
            tableLayoutPanelOkCancel.RowCount = 1;
            tableLayoutPanelOkCancel.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            tableLayoutPanelOkCancel.Size = new Size(834, 39);
            tableLayoutPanelOkCancel.TabIndex = 1;
            // 
            // buttonCancel
            // 
            buttonCancel.DialogResult = DialogResult.Cancel;
            buttonCancel.Dock = DockStyle.Left;
            buttonCancel.Location = new Point(420, 3);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(112, 33);
            buttonCancel.TabIndex = 1;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            // 
            // buttonOk
            // 
            buttonOk.DialogResult = DialogResult.OK;
            buttonOk.Dock = DockStyle.Right;
            buttonOk.Location = new Point(302, 3);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(112, 33);
            buttonOk.TabIndex = 0;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += buttonOk_Click;
            // 
            // tableLayoutPanelEdit
            // 
            tableLayoutPanelEdit.ColumnCount = 3;
            tableLayoutPanelEdit.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            tableLayoutPanelEdit.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanelEdit.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 150F));
            tableLayoutPanelEdit.Controls.Add(buttonBrowseConversionSettings, 2, 2);
            tableLayoutPanelEdit.Controls.Add(buttonBrowseTargetFolder, 2, 1);
            tableLayoutPanelEdit.Controls.Add(label1, 0, 0);
            tableLayoutPanelEdit.Controls.Add(label2, 0, 1);
            tableLayoutPanelEdit.Controls.Add(label3, 0, 2);
            tableLayoutPanelEdit.Controls.Add(label4, 0, 3);
            tableLayoutPanelEdit.Controls.Add(textBoxWatchFolder, 1, 0);
            tableLayoutPanelEdit.Controls.Add(textBoxTargetFolder, 1, 1);
            tableLayoutPanelEdit.Controls.Add(textBoxSettings, 1, 2);
            tableLayoutPanelEdit.Controls.Add(buttonBrowseWatchFolder, 2, 0);
            tableLayoutPanelEdit.Controls.Add(checkBoxDeleteFile, 1, 3);
            tableLayoutPanelEdit.Controls.Add(label5, 0, 4);
            tableLayoutPanelEdit.Controls.Add(textBoxCmdFormat, 1, 4);
            tableLayoutPanelEdit.Dock = DockStyle.Top;
            tableLayoutPanelEdit.Location = new Point(0, 0);
            tableLayoutPanelEdit.Name = "tableLayoutPanelEdit";
            tableLayoutPanelEdit.RowCount = 6;
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            tableLayoutPanelEdit.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanelEdit.Size = new Size(834, 166);
            tableLayoutPanelEdit.TabIndex = 0;
            // 
            // buttonBrowseConversionSettings
            // 
            buttonBrowseConversionSettings.Dock = DockStyle.Fill;
            buttonBrowseConversionSettings.Location = new Point(687, 63);
            buttonBrowseConversionSettings.Name = "buttonBrowseConversionSettings";
            buttonBrowseConversionSettings.Size = new Size(144, 24);
            buttonBrowseConversionSettings.TabIndex = 8;
            buttonBrowseConversionSettings.Text = "Conversion";
            buttonBrowseConversionSettings.UseVisualStyleBackColor = true;
            buttonBrowseConversionSettings.Click += buttonBrowseConversionSettings_Click;
            // 
            // buttonBrowseTargetFolder
            // 
            buttonBrowseTargetFolder.Dock = DockStyle.Fill;
            buttonBrowseTargetFolder.Location = new Point(687, 33);
            buttonBrowseTargetFolder.Name = "buttonBrowseTargetFolder";
            buttonBrowseTargetFolder.Size = new Size(144, 24);
            buttonBrowseTargetFolder.TabIndex = 5;
            buttonBrowseTargetFolder.Text = "Target";
            buttonBrowseTargetFolder.UseVisualStyleBackColor = true;
            buttonBrowseTargetFolder.Click += buttonBrowseTargetFolder_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Right;
            label1.Location = new Point(67, 0);
            label1.Name = "label1";
            label1.Size = new Size(80, 30);
            label1.TabIndex = 0;
            label1.Text = "Watch Folder:";
            label1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Right;
            label2.Location = new Point(69, 30);
            label2.Name = "label2";
            label2.Size = new Size(78, 30);
            label2.TabIndex = 3;
            label2.Text = "Target Folder:";
            label2.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Right;
            label3.Location = new Point(32, 60);
            label3.Name = "label3";
            label3.Size = new Size(115, 30);
            label3.TabIndex = 6;
            label3.Text = "Conversion Settings:";
            label3.TextAlign = ContentAlignment.MiddleRight;
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Dock = DockStyle.Right;
            label4.Location = new Point(11, 90);
            label4.Name = "label4";
            label4.Size = new Size(136, 30);
            label4.TabIndex = 9;
            label4.Text = "Delete after conversions:";
            label4.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxWatchFolder
            // 
            textBoxWatchFolder.Dock = DockStyle.Fill;
            textBoxWatchFolder.Location = new Point(153, 3);
            textBoxWatchFolder.Name = "textBoxWatchFolder";
            textBoxWatchFolder.Size = new Size(528, 23);
            textBoxWatchFolder.TabIndex = 1;
            textBoxWatchFolder.TextChanged += textBoxWatchFolder_TextChanged;
            // 
            // textBoxTargetFolder
            // 
            textBoxTargetFolder.Dock = DockStyle.Fill;
            textBoxTargetFolder.Location = new Point(153, 33);
            textBoxTargetFolder.Name = "textBoxTargetFolder";
            textBoxTargetFolder.Size = new Size(528, 23);
            textBoxTargetFolder.TabIndex = 4;
            textBoxTargetFolder.TextChanged += textBoxTargetFolder_TextChanged;
            // 
            // textBoxSettings
            // 
            textBoxSettings.Dock = DockStyle.Fill;
            textBoxSettings.Location = new Point(153, 63);
            textBoxSettings.Name = "textBoxSettings";
            textBoxSettings.ReadOnly = true;
            textBoxSettings.Size = new Size(528, 23);
            textBoxSettings.TabIndex = 7;
            textBoxSettings.TextChanged += textBoxSettings_TextChanged;
            // 
            // buttonBrowseWatchFolder
            // 
            buttonBrowseWatchFolder.Dock = DockStyle.Fill;
            buttonBrowseWatchFolder.Location = new Point(687, 3);
            buttonBrowseWatchFolder.Name = "buttonBrowseWatchFolder";
            buttonBrowseWatchFolder.Size = new Size(144, 24);
            buttonBrowseWatchFolder.TabIndex = 2;
            buttonBrowseWatchFolder.Text = "Watch";
            buttonBrowseWatchFolder.UseVisualStyleBackColor = true;
            buttonBrowseWatchFolder.Click += buttonBrowseWatchFolder_Click;
            // 
            // checkBoxDeleteFile
            // 
            checkBoxDeleteFile.AutoSize = true;
            checkBoxDeleteFile.Dock = DockStyle.Left;
            checkBoxDeleteFile.Location = new Point(153, 93);
            checkBoxDeleteFile.Name = "checkBoxDeleteFile";
            checkBoxDeleteFile.Size = new Size(15, 24);
            checkBoxDeleteFile.TabIndex = 10;
            checkBoxDeleteFile.UseVisualStyleBackColor = true;
            checkBoxDeleteFile.CheckedChanged += checkBoxDeleteFile_CheckedChanged;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Dock = DockStyle.Right;
            label5.Location = new Point(39, 120);
            label5.Name = "label5";
            label5.Size = new Size(108, 30);
            label5.TabIndex = 11;
            label5.Text = "Command Format:";
            label5.TextAlign = ContentAlignment.MiddleRight;
            // 
            // textBoxCmdFormat
            // 
            textBoxCmdFormat.Dock = DockStyle.Fill;
            textBoxCmdFormat.Location = new Point(153, 123);
            textBoxCmdFormat.Name = "textBoxCmdFormat";
            textBoxCmdFormat.ReadOnly = true;
            textBoxCmdFormat.Size = new Size(528, 23);
            textBoxCmdFormat.TabIndex = 12;
            // 
            // EditorForm
            // 
            AcceptButton = buttonOk;
            AutoScaleDimensions = new SizeF(7F, 15F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = buttonCancel;
            ClientSize = new Size(834, 205);
            Controls.Add(tableLayoutPanelEdit);
            Controls.Add(tableLayoutPanelOkCancel);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon)resources.GetObject("$this.Icon");
            Name = "EditorForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Edit Watch Item";
            FormClosing += EditorForm_FormClosing;
            Load += EditorForm_Load;
            tableLayoutPanelOkCancel.ResumeLayout(false);
            tableLayoutPanelEdit.ResumeLayout(false);
            tableLayoutPanelEdit.PerformLayout();
            ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanelOkCancel;
        private Button buttonCancel;
        private Button buttonOk;
        private TableLayoutPanel tableLayoutPanelEdit;
        private Button buttonBrowseConversionSettings;
        private Button buttonBrowseTargetFolder;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private TextBox textBoxWatchFolder;
        private TextBox textBoxTargetFolder;
        private TextBox textBoxSettings;
        private Button buttonBrowseWatchFolder;
        private CheckBox checkBoxDeleteFile;
        private Label label5;
        private TextBox textBoxCmdFormat;
    }
}
