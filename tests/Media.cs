using System.Diagnostics;

namespace Tests;

/// <summary>
/// Makes small clips with the real ffmpeg in a fresh temp folder.
/// </summary>
internal static class Media
{
    public const string FFmpeg = "/usr/bin/ffmpeg";
    public const string FFprobe = "/usr/bin/ffprobe";

    /// <summary>The VMAF stand-in, found by walking up from the test output to the repository.</summary>
    public static string VmafStub
    {
        get
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var stub = Path.Combine(dir.FullName, "stubs", "ffmpeg-vmaf");
                if (File.Exists(stub))
                    return stub;
            }
            throw new FileNotFoundException("stubs/ffmpeg-vmaf");
        }
    }

    /// <summary>Links ffmpeg.exe and ffprobe.exe beside the test assembly, where the parts look for them.</summary>
    public static void LinkTools()
    {
        foreach (var tool in new[] { FFmpeg, FFprobe })
            Run("ln", $"-sf {tool} \"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Path.GetFileName(tool))}.exe\"");
    }

    /// <summary>Calls a private method, as the form's own menu items and events do.</summary>
    public static object? Call(object target, string method, params object?[] args) =>
        target.GetType().GetMethod(method, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.Invoke(target, args);

    public static T Field<T>(object target, string field) =>
        (T)target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)!.GetValue(target)!;

    /// <summary>Pumps the form's messages until the condition holds, for at most a minute.</summary>
    public static bool PumpUntil(Func<bool> condition)
    {
        var watch = Stopwatch.StartNew();
        while (!condition() && watch.Elapsed < TimeSpan.FromMinutes(1))
        {
            Application.DoEvents();
            Thread.Sleep(20);
        }
        return condition();
    }

    /// <summary>
    /// Mono's WinForms context posts every continuation to the thread that made the run's first form, which a
    /// later test's thread never pumps; this one posts to the form's own thread, as Windows does.
    /// </summary>
    public static void PostToFormThread(Control form) => SynchronizationContext.SetSynchronizationContext(new FormContext(form));

    private sealed class FormContext(Control form) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback callback, object? state) => form.BeginInvoke(callback, state);
    }

    public static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "privifen-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return dir;
    }

    /// <summary>A one-second 25 fps test picture, or what the extra arguments make of it.</summary>
    public static string Clip(string folder, string name, string size = "320x240", string extra = "-pix_fmt yuv420p")
    {
        var path = Path.Combine(folder, name);
        Run(FFmpeg, $"-v error -y -f lavfi -i testsrc=size={size}:rate=25 -t 1 {extra} \"{path}\"");
        return path;
    }

    public static void Run(string program, string arguments)
    {
        using var process = Process.Start(new ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardError = true });
        var error = process!.StandardError.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
            throw new InvalidOperationException($"{program} {arguments}: {error}");
    }
}
