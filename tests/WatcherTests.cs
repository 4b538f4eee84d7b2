/*
 * Tests the watcher service's configuration file and its form, driving the form's private handlers
 * through reflection. Every form test shares one fixture form, stopped and given an empty
 * configuration at creation; each test then adds its own watcher entry to both the list view and
 * the configuration before calling start or the queueing method. Entries from earlier tests stay
 * in place, since the form is never rebuilt.
 */
using System.Collections.Concurrent;
using Privifen.VideoConverterLib.Models;
using VideoConverterWatcherService;
using Xunit;

namespace Tests;

public class WatcherConfigurationTests
{
    [Fact]
    public void Configuration_SavesAndLoadsAndGivesNullForAMissingOrBrokenFile()
    {
        var folder = Media.NewFolder();
        var file = Path.Combine(folder, "VideoConverterWatcherService.config");
        var configuration = new Configuration { StartOnOpen = true };
        configuration.FileWatchers.Add(new FileWatcher { WatchFolder = "/in", TargetFolder = "/out", SettingsFile = "/p.vcpj", DeleteOriginalFile = true, Settings = new ExternalSettings { Crf = "20" } });

        // Save reports success with true, and Load must give back every saved field, including the
        // nested settings.
        Assert.True(configuration.Save(file));
        var loaded = Configuration.Load(file);

        Assert.True(loaded?.StartOnOpen);
        var entry = Assert.Single(loaded!.FileWatchers);
        Assert.Equal(("/in", "/out", "/p.vcpj", true, "20"), (entry.WatchFolder, entry.TargetFolder, entry.SettingsFile, entry.DeleteOriginalFile, entry.Settings.Crf));
        // Load returns null rather than throwing, both for a path that does not exist and for a
        // file whose text cannot be parsed.
        Assert.Null(Configuration.Load(file + ".missing"));
        File.WriteAllText(file, "{ broken");
        Assert.Null(Configuration.Load(file));
    }
}

/// <summary>
/// One form for the whole test run: the form holds a named semaphore, and a second instance would show a MessageBox.
/// </summary>
public sealed class WatcherFormFixture : IDisposable
{
    public VideoConverterWatcherServiceForm Form { get; }

    public WatcherFormFixture()
    {
        // The form's static constructor needs its data folder before the type is first touched.
        Directory.CreateDirectory("/usr/share/Privifen/VideoConverter/Logging");
        Media.LinkTools();
        Form = new VideoConverterWatcherServiceForm();
        Form.Show();
        // Stopping at once means no watching runs until a test starts it, and the blank
        // configuration replaces whatever the form held when it opened.
        Media.Call(Form, "stopToolStripMenuItem_Click", Form, EventArgs.Empty);
        Form.Configuration = new Configuration();
    }

    public void Dispose() => Form.Dispose();
}

public class WatcherFormTests(WatcherFormFixture fixture) : IClassFixture<WatcherFormFixture>
{
    private readonly VideoConverterWatcherServiceForm form = fixture.Form;

    private FileWatcher AddEntry(bool deleteOriginal = false)
    {
        // Set on every call, because each test may run on a different thread, whose continuations
        // must reach the form that PumpUntil pumps.
        Media.PostToFormThread(form);
        var entry = new FileWatcher { WatchFolder = Media.NewFolder(), TargetFolder = Media.NewFolder(), Settings = new ExternalSettings { Preset = "ultrafast" }, DeleteOriginalFile = deleteOriginal };
        Media.Call(form, "AddWatcherToListView", entry);
        form.Configuration.FileWatchers.Add(entry);
        return entry;
    }

    [Fact]
    public void Start_ConvertsAClipPutIntoTheWatchFolder()
    {
        var entry = AddEntry(deleteOriginal: true);
        Media.Call(form, "startToolStripMenuItem_Click", form, EventArgs.Empty);
        var made = Media.Clip(Media.NewFolder(), "clip.mp4");
        var source = Path.Combine(entry.WatchFolder, "clip.mp4");
        // The clip is made elsewhere and moved in, so the watch folder only ever sees a finished
        // file.
        File.Move(made, source);

        var target = Path.Combine(entry.TargetFolder, "clip.mp4");
        // After a minute this gives false, and the entry's status then serves as the failure
        // message.
        var converted = Media.PumpUntil(() => entry.Status == "Complete");
        // Stopping comes before the asserts, so the watcher is stopped whether or not they pass.
        Media.Call(form, "stopToolStripMenuItem_Click", form, EventArgs.Empty);

        Assert.True(converted, entry.Status);
        Assert.True(File.Exists(target));
        Assert.False(File.Exists(source));
        Assert.Equal("Complete", ((ListViewItem)entry.Tag).SubItems[3].Text);
        Assert.Contains($"Converted {source} to {target}", Media.Field<ListBox>(form, "listBoxLog").Items.Cast<string>());
    }

    [Fact]
    public void Queue_SkipsANewerTargetAFileThatIsNoVideoAndAFileAlreadyQueued()
    {
        var entry = AddEntry();
        var queue = Media.Field<ConcurrentQueue<FileWatcherQueueItem>>(form, "fileWatcherQueue");
        var clip = Media.Clip(entry.WatchFolder, "clip.mp4");
        var text = Path.Combine(entry.WatchFolder, "notes.txt");
        File.WriteAllText(text, "not a video");
        var done = Media.Clip(entry.WatchFolder, "done.mp4");
        File.Copy(done, Path.Combine(entry.TargetFolder, "done.mp4"));
        // A target one minute newer than its source must be skipped.
        File.SetLastWriteTimeUtc(Path.Combine(entry.TargetFolder, "done.mp4"), DateTime.UtcNow.AddMinutes(1));

        // The clip is offered twice, so the single queued item shows the repeat was dropped.
        foreach (var file in new[] { clip, text, done, clip })
            Media.Call(form, "AddIfModified", file, entry);

        var queued = Assert.Single(queue);
        Assert.Equal((clip, Path.Combine(entry.TargetFolder, "clip.mp4")), (queued.SourceFileName, queued.TargetFileName));
        Media.Call(form, "stopToolStripMenuItem_Click", form, EventArgs.Empty);
    }
}
