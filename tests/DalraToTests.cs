/*
 * Drives VStackMetadataForm through its private fields and methods: files are added to its list,
 * its tag and unstripe tasks are run while messages are pumped, and the result is read from each
 * row's status column. Each test gets a new form and a new temporary folder, which Dispose
 * removes. Tagging writes a "vstack=width:height" format tag naming the wide picture that the
 * stripes rebuild, and unstripe uses that tag to write a .mov at the wide size.
 */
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
        Media.PostToFormThread(form);
        // The form probes with the ffprobe beside its exe; the tests use the machine's.
        GlobalFFOptions.Configure(new FFOptions { BinaryFolder = Path.GetDirectoryName(Media.FFprobe)!, TemporaryFilesFolder = Path.GetTempPath() });
    }

    public void Dispose()
    {
        form.Dispose();
        // The recursive delete also removes every clip and output the test wrote.
        Directory.Delete(folder, true);
    }

    private ListView Files => Media.Field<ListView>(form, "listViewFiles");

    /// <summary>Runs one of the form's tasks, pumping its messages as the program's own loop would.</summary>
    private void Run(string method, params object?[] args)
    {
        // The method returns its task as an object, so it is cast; pumping lets the form's awaited
        // steps run on its own thread.
        var task = (Task)Media.Call(form, method, args)!;
        Assert.True(Media.PumpUntil(() => task.IsCompleted));
        // GetResult rethrows any exception from the task, so a failure inside the form fails the
        // test.
        task.GetAwaiter().GetResult();
    }

    private string[] Add(params string[] files)
    {
        // The list is cleared first, so Statuses reports only the files added in this call.
        Files.Items.Clear();
        foreach (var file in files)
            Run("AddFile", file);
        return Statuses();
    }

    /// <summary>
    /// The second column holds the status; after adding a file, it shows the frame size followed by
    /// a message.
    /// </summary>
    private string[] Statuses() => Files.Items.Cast<ListViewItem>().Select(item => item.SubItems[1].Text).ToArray();

    [Fact]
    public void TagThenUnstripe_RebuildsTheWidePicture()
    {
        // A 640x240 picture cut into two 320-wide stripes stacked into 320x480.
        var striped = Media.Clip(folder, "striped.mp4", "640x240", "-filter_complex \"[0:v]split[a][b];[a]crop=320:240:0:0[l];[b]crop=320:240:320:0[r];[l][r]vstack\" -pix_fmt yuv420p");
        // Adding the same file twice leaves one row, and "320x480 " is its size with an empty
        // message.
        Assert.Equal(["320x480 "], Add(striped, striped));

        // The arguments give the wide size 640x240, and false writes a tagged copy instead of
        // changing the source.
        Run("TagAllFiles", 640, 240, Media.FFmpeg, false, CancellationToken.None);
        var tagged = Path.Combine(folder, "striped_vstack640x240.mp4");
        // After tagging, the row's status is the path of the tagged copy, named with a
        // "_vstack640x240" suffix.
        Assert.Equal([tagged], Statuses());
        Assert.Equal("640:240", FFProbe.Analyse(tagged).Format.Tags!["vstack"]);

        // A file that already carries a tag is reported as such when it is added.
        Assert.Equal(["320x480 Already contains metadata for vstack=640:240."], Add(tagged));
        // Unstripe, as Update does, runs the ffmpeg that the start found, here not beside the exe.
        typeof(VStackMetadataForm).GetField("ffmpegPath", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!.SetValue(null, Media.FFmpeg);
        Media.Call(form, "buttonUnstripe_Click", null, EventArgs.Empty);
        var unstriped = Path.Combine(folder, "striped_vstack640x240_unstriped640x240.mov");
        // The click handler gives no task to wait on, so the test pumps until the row's status
        // becomes the output path.
        Assert.True(Media.PumpUntil(() => Statuses()[0] == unstriped), Statuses()[0]);
        var video = FFProbe.Analyse(unstriped).PrimaryVideoStream!;
        // Two 320x240 stripes side by side rebuild the 640x240 picture.
        Assert.Equal((640, 240), (video.Width, video.Height));

        // A source tagged in place is then seen as tagged.
        Add(striped);
        // With true the source is tagged in place, so the unstripe output below is named from the
        // original name, with no "_vstack" part.
        Run("TagAllFiles", 640, 240, Media.FFmpeg, true, CancellationToken.None);
        Run("UnstripeAllFiles", Media.FFmpeg, false, CancellationToken.None);
        Assert.Equal([Path.Combine(folder, "striped_unstriped640x240.mov")], Statuses());
    }

    [Fact]
    public void GetUnstripeFilter_CropsEachStripeAndNarrowsTheLast()
    {
        var getUnstripeFilter = typeof(VStackMetadataForm).GetMethod("GetUnstripeFilter", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static)!;
        var stream = new VideoStream { Width = 320, Height = 480 };
        // For a 320x480 frame and two stripes of 240 rows, the second crop starts at row 240 and
        // is 640 − 320 = 320 wide.
        Assert.Equal("[0:v]crop=iw:240:0:0[S0];[0:v]crop=320:240:0:240[S1];[S0][S1]hstack=inputs=2", getUnstripeFilter.Invoke(null, [stream, 640, 240, 2]));
        // With a wide width of 600, the last stripe narrows to 600 − 320 = 280.
        Assert.Equal("[0:v]crop=iw:240:0:0[S0];[0:v]crop=280:240:0:240[S1];[S0][S1]hstack=inputs=2", getUnstripeFilter.Invoke(null, [stream, 600, 240, 2]));
    }

    [Fact]
    public void TagAndUnstripe_SkipWhatTheyCannotUse()
    {
        // Each file makes one refusal happen: no tag, a tag that is not numeric, a tag larger than
        // the frame, a file that is not a video, and an extension with no output format.
        var plain = Media.Clip(folder, "plain.mp4");
        var tagged = Media.Clip(folder, "tagged.mp4", extra: "-pix_fmt yuv420p -movflags use_metadata_tags -metadata vstack=640:240");
        var badTag = Media.Clip(folder, "bad.mp4", extra: "-pix_fmt yuv420p -movflags use_metadata_tags -metadata vstack=wide:240");
        var text = Path.Combine(folder, "text.mp4");
        File.WriteAllText(text, "not a video");
        // ffmpeg reads this clip but finds no output format for its extension, so the run fails.
        var unknownExtension = Media.Clip(folder, "clip.video", extra: "-pix_fmt yuv420p -f mp4");

        // The text file stays at "Probing..." when added, since no size can be read from it.
        Assert.Equal(["320x240 Already contains metadata for vstack=640:240.", "Probing...", "320x240 "], Add(tagged, text, unknownExtension));
        Run("TagAllFiles", 640, 240, Media.FFmpeg, false, CancellationToken.None);
        // Tagging refuses a file that already has a tag and a file with no video stream, and
        // reports ffmpeg's exit code 1 for the unknown extension.
        Assert.Equal(["Unexpected vstack metadata found!", "No video stream found!", "Failed with error 1"], Statuses());

        Add(plain, badTag, tagged);
        Run("UnstripeAllFiles", Media.FFmpeg, false, CancellationToken.None);
        // The 320x240 clip tagged 640:240 holds less picture than its tag names, so it is refused.
        Assert.Equal(["No vstack metadata found!", "Invalid vstack metadata found!", "Video frame size is smaller than vstack metadata."], Statuses());
        // Only the five inputs remain, so no refused file left an output behind.
        Assert.Equal(5, Directory.GetFiles(folder).Length);
    }

    [Fact]
    public void Cancel_EndsTheRunningFfmpegAndStartsNoFurtherFile()
    {
        // A striped clip looped for an hour, so its unstripe is still running when Cancel is pressed.
        var striped = Media.Clip(folder, "striped.mp4", "64x24", "-filter_complex \"[0:v]split[a][b];[a]crop=32:24:0:0[l];[b]crop=32:24:32:0[r];[l][r]vstack\" -pix_fmt yuv420p");
        var looped = Path.Combine(folder, "long.mp4");
        // "-stream_loop 3599" plays the clip 3600 times without re-encoding it, and the copy is
        // tagged 64:24.
        Media.Run(Media.FFmpeg, $"-v error -stream_loop 3599 -i \"{striped}\" -c copy -movflags use_metadata_tags -metadata vstack=64:24 \"{looped}\"");
        var next = Media.Clip(folder, "next.mp4", extra: "-pix_fmt yuv420p -movflags use_metadata_tags -metadata vstack=320:120");
        Add(looped, next);

        // The form's own token source is passed, so the cancel handler reaches this run.
        var task = (Task)Media.Call(form, "UnstripeAllFiles", Media.FFmpeg, false, Media.Field<CancellationTokenSource>(form, "cts").Token)!;
        // Cancel is pressed only once ffmpeg has reported progress, so it stops an encode that is
        // already running.
        Assert.True(Media.PumpUntil(() => Statuses()[0].StartsWith("frame=")));
        Media.Call(form, "buttonCancel_Click", null, EventArgs.Empty);
        Assert.True(Media.PumpUntil(() => task.IsCompleted));

        var output = new FileInfo(Path.Combine(folder, "long_unstriped64x24.mov"));
        // The output size is the same a second later, which shows that ffmpeg stopped writing.
        var length = output.Length;
        Thread.Sleep(1000);
        output.Refresh();
        Assert.Equal(length, output.Length);
        // The stopped file reports exit code 1, and the next row still has the status it got when
        // it was added, so its conversion never started.
        Assert.Equal(["Failed with error 1", "320x240 Already contains metadata for vstack=320:120."], Statuses());
        Assert.False(File.Exists(Path.Combine(folder, "next_unstriped320x120.mov")));
    }
}
