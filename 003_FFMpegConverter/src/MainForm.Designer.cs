namespace FFMpegConverter;

partial class MainForm
{
	/// <summary>
	///  Required designer variable.
	/// </summary>
	private System.ComponentModel.IContainer components = null;

	/// <summary>
	///  Clean up any resources being used.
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
	///  Required method for Designer support - do not modify
	///  the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
		menuStrip = new MenuStrip();
		convertToolStripMenuItem = new ToolStripMenuItem();
		vmafToolStripMenuItem = new ToolStripMenuItem();
		saveProfileToolStripMenuItem = new ToolStripMenuItem();
		propertyGridSettings = new PropertyGrid();
		statusStrip = new StatusStrip();
		toolStripStatusLabel = new ToolStripStatusLabel();
		menuStrip.SuspendLayout();
		statusStrip.SuspendLayout();
		SuspendLayout();
		// 
		// menuStrip
		// 
		menuStrip.Items.AddRange(new ToolStripItem[] { convertToolStripMenuItem, vmafToolStripMenuItem, saveProfileToolStripMenuItem });
		menuStrip.Location = new Point(0, 0);
		menuStrip.Name = "menuStrip";
		menuStrip.Size = new Size(600, 24);
		menuStrip.TabIndex = 0;
		// 
		// convertToolStripMenuItem
		// 
		convertToolStripMenuItem.Name = "convertToolStripMenuItem";
		convertToolStripMenuItem.Text = "&Convert...";
		convertToolStripMenuItem.Click += convertToolStripMenuItem_Click;
		// 
		// vmafToolStripMenuItem
		// 
		vmafToolStripMenuItem.Name = "vmafToolStripMenuItem";
		vmafToolStripMenuItem.Text = "&VMAF...";
		vmafToolStripMenuItem.Click += vmafToolStripMenuItem_Click;
		// 
		// saveProfileToolStripMenuItem
		// 
		saveProfileToolStripMenuItem.Name = "saveProfileToolStripMenuItem";
		saveProfileToolStripMenuItem.Text = "&Save Profile...";
		saveProfileToolStripMenuItem.Click += saveProfileToolStripMenuItem_Click;
		// 
		// propertyGridSettings
		// 
		propertyGridSettings.Dock = DockStyle.Fill;
		propertyGridSettings.Location = new Point(0, 24);
		propertyGridSettings.Name = "propertyGridSettings";
		propertyGridSettings.Size = new Size(600, 554);
		propertyGridSettings.TabIndex = 1;
		// 
		// statusStrip
		// 
		statusStrip.Items.AddRange(new ToolStripItem[] { toolStripStatusLabel });
		statusStrip.Location = new Point(0, 578);
		statusStrip.Name = "statusStrip";
		statusStrip.Size = new Size(600, 22);
		statusStrip.TabIndex = 2;
		// 
		// toolStripStatusLabel
		// 
		toolStripStatusLabel.Name = "toolStripStatusLabel";
		toolStripStatusLabel.Text = "Ready";
		// 
		// MainForm
		// 
		AutoScaleDimensions = new SizeF(7F, 15F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(600, 600);
		Controls.Add(propertyGridSettings);
		Controls.Add(statusStrip);
		Controls.Add(menuStrip);
		Icon = (Icon)resources.GetObject("$this.Icon");
		MainMenuStrip = menuStrip;
		Name = "MainForm";
		Text = "FFMpeg Converter";
		FormClosing += MainForm_FormClosing;
		Load += MainForm_Load;
		menuStrip.ResumeLayout(false);
		menuStrip.PerformLayout();
		statusStrip.ResumeLayout(false);
		statusStrip.PerformLayout();
		ResumeLayout(false);
		PerformLayout();
	}

	#endregion

	private MenuStrip menuStrip;
	private ToolStripMenuItem convertToolStripMenuItem;
	private ToolStripMenuItem vmafToolStripMenuItem;
	private ToolStripMenuItem saveProfileToolStripMenuItem;
	private PropertyGrid propertyGridSettings;
	private StatusStrip statusStrip;
	private ToolStripStatusLabel toolStripStatusLabel;
}
