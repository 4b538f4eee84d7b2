/*
 * Shows a reference/distorted file pair, a results text and a line graph of per-frame VMAF scores.
 * The path and text properties read and write the read-only text boxes directly, while VmafOutput
 * holds the frames the Paint handler plots. The constructor hooks Paint and invalidates on every
 * resize, so the graph is redrawn from VmafOutput each time and scaled to the picture box's
 * current size.
 */
using System.Drawing.Drawing2D;
using System.Runtime.Versioning;
using Privifen.VideoConverterLib.Models;

namespace FFMpegConverter;

[SupportedOSPlatform("windows")]
public partial class VmafResultsForm : Form
{
	public string ReferenceFile
	{
		get => textBoxReference.Text;
		set => textBoxReference.Text = value;
	}

	public string DistortedFile
	{
		get => textBoxDistorted.Text;
		set => textBoxDistorted.Text = value;
	}

	public string ResultsText
	{
		get => textBoxResults.Text;
		set => textBoxResults.Text = value;
	}

	/// <summary>
	/// Starts as an empty instance; Paint also accepts null here, or null or empty Frames, and then
	/// draws nothing.
	/// </summary>
	public VmafOutput VmafOutput { get; set; } = new();

	public VmafResultsForm()
	{
		InitializeComponent();
		pictureBoxVmafGraph.Paint += PictureBoxVmafGraph_Paint;
		pictureBoxVmafGraph.Resize += (s, ev) => pictureBoxVmafGraph.Invalidate();
	}

	private void VmafResultsForm_Load(object sender, EventArgs e)
	{
	}

	// Detect whether the background color is dark
	private static bool IsDarkMode(Color backColor)
	{
		// Use luminance formula for perceived brightness - backColor is never null
		double luminance = (0.299 * backColor.R + 0.587 * backColor.G + 0.114 * backColor.B) / 255;
		// The weighted sum runs from 0 to 1, so the dark theme's background (30, 30, 30) gives
		// about 0.118 and counts as dark, while white gives 1.
		return luminance < 0.5;
	}

	private void PictureBoxVmafGraph_Paint(object sender, PaintEventArgs e)
	{
		Frame[]? frames = VmafOutput?.Frames;
		if (frames is null || frames.Length == 0)
		{
			return;
		}

		int width = pictureBoxVmafGraph.ClientSize.Width;
		int height = pictureBoxVmafGraph.ClientSize.Height;

		if (width <= 0 || height <= 0)
		{
			return;
		}

		// These margins leave 45 px on the left for y labels, 20 on the right, 10 on top and 25
		// below for x labels; a 686x172 box gives a 621x137 plot.
		int plotWidth = width - 45 - 20;
		int plotHeight = height - 10 - 25;

		if (plotWidth <= 0 || plotHeight <= 0)
		{
			return;
		}

		// Detect dark mode
		bool isDarkMode = IsDarkMode(BackColor);

		Color backgroundColor = isDarkMode ? Color.FromArgb(30, 30, 30) : Color.White;
		Color textColor = isDarkMode ? Color.FromArgb(220, 220, 220) : Color.Black;
		Color gridColor = isDarkMode ? Color.FromArgb(70, 70, 70) : Color.LightGray;
		Color lineColor = Color.DodgerBlue;

		Graphics graphics = e.Graphics;
		graphics.SmoothingMode = SmoothingMode.AntiAlias;
		graphics.Clear(backgroundColor);

		using Pen linePen = new(textColor, 1);
		using Pen gridPen = new(gridColor, 1) { DashStyle = DashStyle.Dot };
		using Pen vmafPen = new(lineColor, 1.5f);
		using Font textFont = new("Segoe UI", 8);
		using SolidBrush textBrush = new(textColor);
		using SolidBrush vmafBrush = new(lineColor);

		// Y-axis grid and labels from 0 to 100
		for (int y = 0; y <= 100; y += 20)
		{
			// Puts score 0 at the bottom and 100 at the top; with plotHeight 137, y = 20 lands at
			// 10 + 137 - 27.4 = 119.6.
			float yPos = 10 + plotHeight - ((float)y / 100 * plotHeight);
			graphics.DrawLine(gridPen, 45, yPos, 45 + plotWidth, yPos);
			string yLabel = y.ToString();
			SizeF ySize = graphics.MeasureString(yLabel, textFont);
			graphics.DrawString(yLabel, textFont, textBrush, 45 - ySize.Width - 3, yPos - (ySize.Height / 2));
		}

		// Axes
		graphics.DrawLine(linePen, 45, 10, 45, 10 + plotHeight);
		graphics.DrawLine(linePen, 45, 10 + plotHeight, 45 + plotWidth, 10 + plotHeight);

		// Frame x-axis with sample labels spaced to avoid overlap
		int frameCount = frames.Length;
		// The widest frame number, doubled, sets label spacing; for 1000 frames, if "999" measures
		// 18 px on a 621 px plot, 621 / 18 / 2 = 17 labels, so the interval is 999 / 17 = 58.
		int fontWidth = (int)graphics.MeasureString((frameCount - 1).ToString(), textFont).Width;
		int maxLabels = Math.Max(1, plotWidth / fontWidth / 2);
		int labelIntervals = Math.Max(1, (frameCount - 1) / maxLabels);
		// Stops one interval short so the regular labels don't run into the final label drawn
		// below.
		for (int x = 0; x < frameCount - labelIntervals; x += labelIntervals)
		{
			float xPos = 45f + ((float)x / Math.Max(1, frameCount - 1) * plotWidth);
			string xLabel = x.ToString();
			SizeF xSize = graphics.MeasureString(xLabel, textFont);
			graphics.DrawString(xLabel, textFont, textBrush, xPos - (xSize.Width / 2), 10 + plotHeight + 3);
		}
		// Always show last label
		if (frameCount > 1)
		{
			float endXPos = 45f + plotWidth;
			string endXLabel = (frameCount - 1).ToString();
			SizeF endXSize = graphics.MeasureString(endXLabel, textFont);
			graphics.DrawString(endXLabel, textFont, textBrush, endXPos - (endXSize.Width / 2), 10 + plotHeight + 3);
		}

		// Draw line graph - fixed position
		// Single frame - draw point
		if (frameCount == 1)
		{
			// A single frame has no span to divide across, so its point is centred.
			float xPos = 45f + (plotWidth / 2f);

			float yPos = 10 + plotHeight - (frames[0].Metrics.Vmaf / 100 * plotHeight);

			graphics.FillEllipse(vmafBrush, xPos - 3, yPos - 3, 6, 6);
			return;
		}

		// Multiple frames - draw line

		PointF[] points = new PointF[frameCount];
		for (int i = 0; i < frameCount; i++)
		{
			// frameCount is at least 2 here, so the first frame sits on the left edge and the last
			// on the right edge.
			float xPos = 45f + ((float)i / (frameCount - 1) * plotWidth);
			float yPos = 10 + plotHeight - (frames[i].Metrics.Vmaf / 100 * plotHeight);
			points[i] = new PointF(xPos, yPos);
		}

		if (points.Length > 1)
		{
			graphics.DrawLines(vmafPen, points);
		}
	}
}
