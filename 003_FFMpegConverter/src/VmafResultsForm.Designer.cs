namespace FFMpegConverter;

partial class VmafResultsForm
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
		if (disposing)
		{
			components?.Dispose();
			components = null;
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VmafResultsForm));
		labelReference = new Label();
		textBoxReference = new TextBox();
		labelDistorted = new Label();
		textBoxDistorted = new TextBox();
		textBoxResults = new TextBox();
		tableLayoutPanel = new TableLayoutPanel();
		pictureBoxVmafGraph = new PictureBox();
		tableLayoutPanel.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)pictureBoxVmafGraph).BeginInit();
		SuspendLayout();
		// 
		// labelReference
		// 
		labelReference.Anchor = AnchorStyles.Left;
		labelReference.AutoSize = true;
		labelReference.Location = new Point(7, 11);
		labelReference.Margin = new Padding(3);
		labelReference.Name = "labelReference";
		labelReference.Size = new Size(88, 15);
		labelReference.TabIndex = 0;
		labelReference.Text = "Reference (src):";
		// 
		// textBoxReference
		// 
		textBoxReference.Dock = DockStyle.Fill;
		textBoxReference.Location = new Point(101, 7);
		textBoxReference.Name = "textBoxReference";
		textBoxReference.ReadOnly = true;
		textBoxReference.Size = new Size(592, 23);
		textBoxReference.TabIndex = 1;
		// 
		// labelDistorted
		// 
		labelDistorted.Anchor = AnchorStyles.Left;
		labelDistorted.AutoSize = true;
		labelDistorted.Location = new Point(7, 40);
		labelDistorted.Margin = new Padding(3);
		labelDistorted.Name = "labelDistorted";
		labelDistorted.Size = new Size(85, 15);
		labelDistorted.TabIndex = 2;
		labelDistorted.Text = "Distorted (dst):";
		// 
		// textBoxDistorted
		// 
		textBoxDistorted.Dock = DockStyle.Fill;
		textBoxDistorted.Location = new Point(101, 36);
		textBoxDistorted.Name = "textBoxDistorted";
		textBoxDistorted.ReadOnly = true;
		textBoxDistorted.Size = new Size(592, 23);
		textBoxDistorted.TabIndex = 3;
		// 
		// textBoxResults
		// 
		tableLayoutPanel.SetColumnSpan(textBoxResults, 2);
		textBoxResults.Dock = DockStyle.Fill;
		textBoxResults.Font = new Font("Consolas", 10F);
		textBoxResults.Location = new Point(7, 245);
		textBoxResults.Multiline = true;
		textBoxResults.Name = "textBoxResults";
		textBoxResults.ReadOnly = true;
		textBoxResults.ScrollBars = ScrollBars.Both;
		textBoxResults.Size = new Size(686, 248);
		textBoxResults.TabIndex = 4;
		textBoxResults.WordWrap = false;
		// 
		// tableLayoutPanel
		// 
		tableLayoutPanel.ColumnCount = 2;
		tableLayoutPanel.ColumnStyles.Add(new ColumnStyle());
		tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
		tableLayoutPanel.Controls.Add(labelReference, 0, 0);
		tableLayoutPanel.Controls.Add(textBoxReference, 1, 0);
		tableLayoutPanel.Controls.Add(labelDistorted, 0, 1);
		tableLayoutPanel.Controls.Add(textBoxDistorted, 1, 1);
		tableLayoutPanel.Controls.Add(textBoxResults, 0, 3);
		tableLayoutPanel.Controls.Add(pictureBoxVmafGraph, 0, 2);
		tableLayoutPanel.Dock = DockStyle.Fill;
		tableLayoutPanel.Location = new Point(0, 0);
		tableLayoutPanel.Name = "tableLayoutPanel";
		tableLayoutPanel.Padding = new Padding(4);
		tableLayoutPanel.RowCount = 4;
		tableLayoutPanel.RowStyles.Add(new RowStyle());
		tableLayoutPanel.RowStyles.Add(new RowStyle());
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 180F));
		tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
		tableLayoutPanel.Size = new Size(700, 500);
		tableLayoutPanel.TabIndex = 0;
		// 
		// pictureBoxVmafGraph
		// 
		tableLayoutPanel.SetColumnSpan(pictureBoxVmafGraph, 2);
		pictureBoxVmafGraph.Dock = DockStyle.Fill;
		pictureBoxVmafGraph.Location = new Point(7, 67);
		pictureBoxVmafGraph.Margin = new Padding(3, 5, 3, 3);
		pictureBoxVmafGraph.Name = "pictureBoxVmafGraph";
		pictureBoxVmafGraph.Size = new Size(686, 172);
		pictureBoxVmafGraph.TabIndex = 5;
		pictureBoxVmafGraph.TabStop = false;
		// 
		// VmafResultsForm
		// 
		AutoScaleDimensions = new SizeF(7F, 15F);
		AutoScaleMode = AutoScaleMode.Font;
		ClientSize = new Size(700, 500);
		Controls.Add(tableLayoutPanel);
		Icon = (Icon)resources.GetObject("$this.Icon");
		MinimizeBox = false;
		Name = "VmafResultsForm";
		ShowInTaskbar = false;
		StartPosition = FormStartPosition.CenterParent;
		Text = "VMAF Comparison Results";
		Load += VmafResultsForm_Load;
		tableLayoutPanel.ResumeLayout(false);
		tableLayoutPanel.PerformLayout();
		((System.ComponentModel.ISupportInitialize)pictureBoxVmafGraph).EndInit();
		ResumeLayout(false);
	}

	#endregion

	private TableLayoutPanel tableLayoutPanel;
	private Label labelReference;
	private TextBox textBoxReference;
	private Label labelDistorted;
	private TextBox textBoxDistorted;
	private TextBox textBoxResults;
	private PictureBox pictureBoxVmafGraph;
}
