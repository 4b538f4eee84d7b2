/*
 * Checks the converter application's side of the settings and the VMAF results form. A JSON
 * serialization of ExternalSettings serves as an equality check over all of its properties.
 * Changed moves every option off its default by reflection, so a round trip that drops any option
 * shows up as a mismatch. The form tests call private handlers and read private controls through
 * the Media helper.
 */
using System.Drawing;
using System.Text.Json;
using FFMpegConverter;
using Privifen.VideoConverterLib.Models;
using Xunit;
using Settings = FFMpegConverter.Properties.Settings;

namespace Tests;

public class ConverterTests
{
    /// <summary>
    /// Comparing serialized text checks every public property at once, including Rectangle and Size
    /// values.
    /// </summary>
    private static string Json(ExternalSettings settings) => JsonSerializer.Serialize(settings);

    /// <summary>Every option changed from its default.</summary>
    private static ExternalSettings Changed()
    {
        var settings = new ExternalSettings();
        foreach (var property in typeof(ExternalSettings).GetProperties())
        {
            var value = property.GetValue(settings);
            // Each value is moved off its default in a way that depends only on its type; for
            // example a decimal 2.5 becomes 4.0.
            property.SetValue(settings, value switch
            {
                string text => text + " changed",
                bool flag => !flag,
                int number => number + 3,
                decimal number => number + 1.5m,
                Rectangle => new Rectangle(1, 2, 30, 40),
                Size => new Size(640, 240),
                DeinterlaceMethod => DeinterlaceMethod.Kerndeint,
                _ => throw new InvalidOperationException(property.Name),
            });
        }
        return settings;
    }

    [Fact]
    public void Settings_DefaultToTheLibraryAndCarryEveryOptionBothWays()
    {
        // Crf starts off its default so the import has to overwrite it; a matching result shows
        // that fresh stored settings hold the library's defaults.
        var imported = new ExternalSettings { Crf = "0" };
        imported.ImportSettings(new Settings());
        Assert.Equal(Json(new ExternalSettings()), Json(imported));
        Assert.Equal("system", new Settings().ColorMode);

        var changed = Changed();
        var saved = new Settings();
        changed.ExportSettings(saved);
        // The deinterlace method is stored as its enum name, and the restripe size as separate
        // width and height values.
        Assert.Equal(("Kerndeint", 640, 240), (saved.DeinterlaceMethod, saved.RestripeWidth, saved.RestripeHeight));
        var back = new ExternalSettings();
        back.ImportSettings(saved);
        Assert.Equal(Json(changed), Json(back));

        // A stored name that matches no enum member makes the import fall back to None.
        saved.DeinterlaceMethod = "NoSuchMethod";
        back.ImportSettings(saved);
        Assert.Equal(DeinterlaceMethod.None, back.DeinterlaceMethod);
    }

    [Fact]
    public void MainForm_LoadsTheSavedSettingsAndSavesTheEditsOnClosing()
    {
        // The value is stored before the form exists, because Load, raised by Show, reads it.
        Settings.Default.Crf = "21";
        using var form = new MainForm();
        form.Show();
        var grid = Media.Field<PropertyGrid>(form, "propertyGridSettings");
        var settings = Assert.IsType<ExternalSettings>(grid.SelectedObject);
        Assert.Equal("21", settings.Crf);

        settings.Crf = "27";
        settings.RestripeSize = new Size(800, 100);
        form.Close();

        Assert.Equal(("27", 800, 100), (Settings.Default.Crf, Settings.Default.RestripeWidth, Settings.Default.RestripeHeight));
        // Reload reads the stored values back, so "27" surviving it shows that closing also saved
        // them.
        Settings.Default.Reload();
        Assert.Equal("27", Settings.Default.Crf);
        // Reset puts the defaults back, so other tests do not start from the edited values.
        Settings.Default.Reset();
    }

    [Fact]
    public void VmafResultsForm_DrawsTheFramesAndNothingWithoutThem()
    {
        // Two frames scored 100 and 50 give a line that falls to the right.
        using var form = new VmafResultsForm { VmafOutput = new VmafOutput { Frames = [new Frame { Metrics = { Vmaf = 100 } }, new Frame { Metrics = { Vmaf = 50 } }] } };
        form.Show();
        var graph = Media.Field<PictureBox>(form, "pictureBoxVmafGraph");
        // The line from 100 at the left to 50 at the right passes a quarter of the way down, half way across.
        var drawn = Draw(form, graph);
        var (x, y) = (45 + (graph.ClientSize.Width - 65) / 2, 10 + (graph.ClientSize.Height - 35) / 4);
        // Five rows around the expected point are searched, so a line a pixel or two off still
        // passes; the pixel must be mostly blue.
        Assert.Contains(Enumerable.Range(y - 2, 5), row => drawn.GetPixel(x, row) is { B: > 200, R: < 100 });

        form.VmafOutput = new VmafOutput();
        var empty = Draw(form, graph);
        // With no frames, the centre pixel stays fully transparent (ARGB 0), so nothing was
        // painted there.
        Assert.Equal(0, empty.GetPixel(graph.ClientSize.Width / 2, graph.ClientSize.Height / 2).ToArgb());
    }

    private static Bitmap Draw(VmafResultsForm form, PictureBox graph)
    {
        // The paint handler is called directly on an offscreen bitmap of the same size, so the
        // pixels can be read back.
        var bitmap = new Bitmap(graph.ClientSize.Width, graph.ClientSize.Height);
        using var graphics = Graphics.FromImage(bitmap);
        Media.Call(form, "PictureBoxVmafGraph_Paint", graph, new PaintEventArgs(graphics, graph.ClientRectangle));
        return bitmap;
    }
}
