using DalraTo;
using FFMpegCore;
using Xunit;

namespace Tests;

public sealed class DalraToTests : IDisposable
{
    private readonly VStackMetadataForm form = new();
    private readonly string folder = Media.NewFolder();

    public DalraToTests()
    {
        form.Show();
        // The form probes with the ffprobe beside its exe; the tests use the machine's.
        GlobalFFOptions.Configure(new FFOptions { BinaryFolder = Path.GetDirectoryName(Media.FFprobe)!, TemporaryFilesFolder = Path.GetTempPath() });
    }

    public void Dispose() => form.Dispose();

    private ListView Files => Media.Field<ListView>(form, "listViewFiles");

    /// <summary>Runs one of the form's tasks, pumping its messages as the program's own loop would.</summary>
    private void Run(string method, params object?[] args)
    {
        var task = (Task)Media.Call(form, method, args)!;
        Assert.True(Media.PumpUntil(() => task.IsCompleted));
        task.GetAwaiter().GetResult();
    }

    private string[] Add(params string[] files)
    {
        Files.Items.Clear();
        foreach (var file in files)
            Run("AddFile", file);
        return Statuses();
    }

    private string[] Statuses() => Files.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToArray();

    [Fact]
    public void TagThenUnstripe_RebuildsTheWidePicture()
    {
        // A 640x240 picture cut into two 320-wide stripes stacked into 320x480.
        var striped = Media.Clip(folder, "striped.mp4", "640x240", "-filter_complex \"[0:v]split[a][b];[a]crop=320:240:0:0[l];[b]crop=320:240:320:0[r];[l][r]vstack\" -pix_fmt yuv420p");
        Assert.Equal(["320x480 "], Add(striped, striped));

        Run("TagAllFiles", 640, 240, Media.FFmpeg, false, CancellationToken.None);
        var tagged = Path.Combine(folder, "striped_vstack640x240.mp4");
        Assert.Equal([tagged], Statuses());
        Assert.Equal("640:240", FFProbe.Analyse(tagged).Format.Tags!["vstack"]);

        Assert.Equal(["320x480 Already contains metadata for vstack=640:240."], Add(tagged));
        Run("UnstripeAllFiles", Media.FFmpeg, false, CancellationToken.None);
        var unstriped = Path.Combine(folder, "striped_vstack640x240_unstriped640x240.mov");
        Assert.Equal([unstriped], Statuses());
        var video = FFProbe.Analyse(unstriped).PrimaryVideoStream!;
        Assert.Equal((640, 240), (video.Width, video.Height));
    }

    [Fact]
    public void GetUnstripeFilter_CropsEachStripeAndNarrowsTheLast()
    {
        var getUnstripeFilter = typeof(VStackMetadataForm).GetMethod("GetUnstripeFilter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        var stream = new VideoStream { Width = 320, Height = 480 };
        Assert.Equal("[0:v]crop=iw:240:0:0[S0];[0:v]crop=320:240:0:240[S1];[S0][S1]hstack=inputs=2", getUnstripeFilter.Invoke(null, [stream, 640, 240, 2]));
        Assert.Equal("[0:v]crop=iw:240:0:0[S0];[0:v]crop=280:240:0:240[S1];[S0][S1]hstack=inputs=2", getUnstripeFilter.Invoke(null, [stream, 600, 240, 2]));
    }

    [Fact]
    public void TagAndUnstripe_SkipWhatTheyCannotUse()
    {
        var plain = Media.Clip(folder, "plain.mp4");
        var tagged = Media.Clip(folder, "tagged.mp4", extra: "-pix_fmt yuv420p -movflags use_metadata_tags -metadata vstack=640:240");
        var badTag = Media.Clip(folder, "bad.mp4", extra: "-pix_fmt yuv420p -movflags use_metadata_tags -metadata vstack=wide:240");

        Add(tagged);
        Run("TagAllFiles", 640, 240, Media.FFmpeg, false, CancellationToken.None);
        Assert.Equal(["Unexpected vstack metadata found!"], Statuses());

        Add(plain, badTag, tagged);
        Run("UnstripeAllFiles", Media.FFmpeg, false, CancellationToken.None);
        Assert.Equal(["No vstack metadata found!", "Invalid vstack metadata found!", "Video frame size is smaller than vstack metadata."], Statuses());
        Assert.Equal(3, Directory.GetFiles(folder).Length);
    }
}
