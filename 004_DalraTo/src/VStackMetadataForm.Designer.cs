namespace DalraTo;

partial class VStackMetadataForm
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VStackMetadataForm));
        label1 = new Label();
        numericUpDownWidth = new NumericUpDown();
        label2 = new Label();
        numericUpDownHeight = new NumericUpDown();
        buttonAdd = new Button();
        buttonClear = new Button();
        buttonUpdate = new Button();
        checkBoxReplaceSource = new CheckBox();
        listViewFiles = new ListView();
        columnHeaderFile = new ColumnHeader();
        columnHeaderStatus = new ColumnHeader();
        contextMenuStripRemove = new ContextMenuStrip(components);
        toolStripMenuItemRemove = new ToolStripMenuItem();
        clearAllToolStripMenuItem = new ToolStripMenuItem();
        copyCommandLineToolStripMenuItem = new ToolStripMenuItem();
        copyInfoToolStripMenuItem = new ToolStripMenuItem();
        buttonCancel = new Button();
        buttonUnstripe = new Button();
        ((System.ComponentModel.ISupportInitialize)numericUpDownWidth).BeginInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownHeight).BeginInit();
        contextMenuStripRemove.SuspendLayout();
        SuspendLayout();
        // 
        // label1
        // 
        label1.AutoSize = true;
        label1.Location = new Point(12, 22);
        label1.Name = "label1";
        label1.Size = new Size(42, 15);
        label1.TabIndex = 0;
        label1.Text = "&Width:";
        // 
        // numericUpDownWidth
        // 
        numericUpDownWidth.Increment = new decimal(new int[] { 8, 0, 0, 0 });
        numericUpDownWidth.Location = new Point(56, 18);
        numericUpDownWidth.Maximum = new decimal(new int[] { 262144, 0, 0, 0 });
        numericUpDownWidth.Name = "numericUpDownWidth";
        numericUpDownWidth.Size = new Size(120, 23);
        numericUpDownWidth.TabIndex = 1;
        numericUpDownWidth.ValueChanged += numericUpDownWidth_ValueChanged;
        // 
        // label2
        // 
        label2.AutoSize = true;
        label2.Location = new Point(196, 22);
        label2.Name = "label2";
        label2.Size = new Size(46, 15);
        label2.TabIndex = 2;
        label2.Text = "&Height:";
        // 
        // numericUpDownHeight
        // 
        numericUpDownHeight.Increment = new decimal(new int[] { 8, 0, 0, 0 });
        numericUpDownHeight.Location = new Point(244, 18);
        numericUpDownHeight.Maximum = new decimal(new int[] { 16384, 0, 0, 0 });
        numericUpDownHeight.Name = "numericUpDownHeight";
        numericUpDownHeight.Size = new Size(82, 23);
        numericUpDownHeight.TabIndex = 3;
        numericUpDownHeight.ValueChanged += numericUpDownHeight_ValueChanged;
        // 
        // buttonAdd
        // 
        buttonAdd.Location = new Point(506, 13);
        buttonAdd.Name = "buttonAdd";
        buttonAdd.Size = new Size(72, 32);
        buttonAdd.TabIndex = 5;
        buttonAdd.Text = "&Add";
        buttonAdd.UseVisualStyleBackColor = true;
        buttonAdd.Click += buttonAdd_Click;
        // 
        // buttonClear
        // 
        buttonClear.Location = new Point(584, 13);
        buttonClear.Name = "buttonClear";
        buttonClear.Size = new Size(72, 32);
        buttonClear.TabIndex = 6;
        buttonClear.Text = "&Clear";
        buttonClear.UseVisualStyleBackColor = true;
        buttonClear.Click += buttonClear_Click;
        // 
        // buttonUpdate
        // 
        buttonUpdate.Location = new Point(663, 13);
        buttonUpdate.Name = "buttonUpdate";
        buttonUpdate.Size = new Size(72, 32);
        buttonUpdate.TabIndex = 7;
        buttonUpdate.Text = "&Update";
        buttonUpdate.UseVisualStyleBackColor = true;
        buttonUpdate.Click += buttonUpdate_Click;
        // 
        // checkBoxReplaceSource
        // 
        checkBoxReplaceSource.AutoSize = true;
        checkBoxReplaceSource.Location = new Point(368, 20);
        checkBoxReplaceSource.Name = "checkBoxReplaceSource";
        checkBoxReplaceSource.Size = new Size(106, 19);
        checkBoxReplaceSource.TabIndex = 4;
        checkBoxReplaceSource.Text = "&Replace Source";
        checkBoxReplaceSource.UseVisualStyleBackColor = true;
        checkBoxReplaceSource.CheckedChanged += checkBoxReplaceSource_CheckedChanged;
        // 
        // listViewFiles
        // 
        listViewFiles.AllowDrop = true;
        listViewFiles.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
        listViewFiles.Columns.AddRange(new ColumnHeader[] { columnHeaderFile, columnHeaderStatus });
        listViewFiles.ContextMenuStrip = contextMenuStripRemove;
        listViewFiles.FullRowSelect = true;
        listViewFiles.Location = new Point(12, 47);
        listViewFiles.Name = "listViewFiles";
        listViewFiles.ShowItemToolTips = true;
        listViewFiles.Size = new Size(930, 192);
        listViewFiles.TabIndex = 10;
        listViewFiles.UseCompatibleStateImageBehavior = false;
        listViewFiles.View = View.Details;
        listViewFiles.DragDrop += listViewFiles_DragDrop;
        listViewFiles.DragEnter += listViewFiles_DragEnter;
        // 
        // columnHeaderFile
        // 
        columnHeaderFile.Text = "File";
        columnHeaderFile.Width = 400;
        // 
        // columnHeaderStatus
        // 
        columnHeaderStatus.Text = "Status";
        columnHeaderStatus.Width = 500;
        // 
        // contextMenuStripRemove
        // 
        contextMenuStripRemove.ImageScalingSize = new Size(28, 28);
        contextMenuStripRemove.Items.AddRange(new ToolStripItem[] { toolStripMenuItemRemove, clearAllToolStripMenuItem, copyCommandLineToolStripMenuItem, copyInfoToolStripMenuItem });
        contextMenuStripRemove.Name = "contextMenuStripRemove";
        contextMenuStripRemove.Size = new Size(188, 92);
        contextMenuStripRemove.Opening += contextMenuStripRemove_Opening;
        // 
        // toolStripMenuItemRemove
        // 
        toolStripMenuItemRemove.Name = "toolStripMenuItemRemove";
        toolStripMenuItemRemove.ShowShortcutKeys = false;
        toolStripMenuItemRemove.Size = new Size(187, 22);
        toolStripMenuItemRemove.Text = "&Remove";
        toolStripMenuItemRemove.Click += toolStripMenuItemRemove_Click;
        // 
        // clearAllToolStripMenuItem
        // 
        clearAllToolStripMenuItem.Name = "clearAllToolStripMenuItem";
        clearAllToolStripMenuItem.Size = new Size(187, 22);
        clearAllToolStripMenuItem.Text = "&Clear All";
        clearAllToolStripMenuItem.Click += clearAllToolStripMenuItem_Click;
        // 
        // copyCommandLineToolStripMenuItem
        // 
        copyCommandLineToolStripMenuItem.Name = "copyCommandLineToolStripMenuItem";
        copyCommandLineToolStripMenuItem.Size = new Size(187, 22);
        copyCommandLineToolStripMenuItem.Text = "Copy Command &Line";
        copyCommandLineToolStripMenuItem.Click += copyCommandLineToolStripMenuItem_Click;
        // 
        // copyInfoToolStripMenuItem
        // 
        copyInfoToolStripMenuItem.Name = "copyInfoToolStripMenuItem";
        copyInfoToolStripMenuItem.Size = new Size(187, 22);
        copyInfoToolStripMenuItem.Text = "Copy &Info";
        copyInfoToolStripMenuItem.Click += copyInfoToolStripMenuItem_Click;
        // 
        // buttonCancel
        // 
        buttonCancel.Enabled = false;
        buttonCancel.Location = new Point(741, 13);
        buttonCancel.Name = "buttonCancel";
        buttonCancel.Size = new Size(72, 32);
        buttonCancel.TabIndex = 8;
        buttonCancel.Text = "Cancel";
        buttonCancel.UseVisualStyleBackColor = true;
        buttonCancel.Click += buttonCancel_Click;
        // 
        // buttonUnstripe
        // 
        buttonUnstripe.Location = new Point(819, 13);
        buttonUnstripe.Name = "buttonUnstripe";
        buttonUnstripe.Size = new Size(72, 32);
        buttonUnstripe.TabIndex = 9;
        buttonUnstripe.Text = "U&nstripe";
        buttonUnstripe.UseVisualStyleBackColor = true;
        buttonUnstripe.Click += buttonUnstripe_Click;
        // 
        // VStackMetadataForm
        // 
        AutoScaleDimensions = new SizeF(7F, 15F);
        AutoScaleMode = AutoScaleMode.Font;
        ClientSize = new Size(954, 251);
        Controls.Add(buttonUnstripe);
        Controls.Add(buttonCancel);
        Controls.Add(listViewFiles);
        Controls.Add(checkBoxReplaceSource);
        Controls.Add(buttonUpdate);
        Controls.Add(buttonClear);
        Controls.Add(buttonAdd);
        Controls.Add(numericUpDownHeight);
        Controls.Add(label2);
        Controls.Add(numericUpDownWidth);
        Controls.Add(label1);
        Icon = (Icon)resources.GetObject("$this.Icon");
        Name = "VStackMetadataForm";
        Text = "Privifen VStack Metadata Insertion";
        FormClosing += VStackMetadataForm_FormClosing;
        Load += VStackMetadataForm_Load;
        ((System.ComponentModel.ISupportInitialize)numericUpDownWidth).EndInit();
        ((System.ComponentModel.ISupportInitialize)numericUpDownHeight).EndInit();
        contextMenuStripRemove.ResumeLayout(false);
        ResumeLayout(false);
        PerformLayout();
    }

    #endregion

    private Label label1;
    private NumericUpDown numericUpDownWidth;
    private Label label2;
    private NumericUpDown numericUpDownHeight;
    private Button buttonAdd;
    private Button buttonClear;
    private Button buttonUpdate;
    private CheckBox checkBoxReplaceSource;
    private ListView listViewFiles;
    private ColumnHeader columnHeaderFile;
    private ColumnHeader columnHeaderStatus;
    private Button buttonCancel;
    private Button buttonUnstripe;
    private ContextMenuStrip contextMenuStripRemove;
    private ToolStripMenuItem toolStripMenuItemRemove;
    private ToolStripMenuItem clearAllToolStripMenuItem;
    private ToolStripMenuItem copyCommandLineToolStripMenuItem;
    private ToolStripMenuItem copyInfoToolStripMenuItem;
}
