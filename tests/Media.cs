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
