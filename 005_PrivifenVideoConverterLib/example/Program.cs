/*
 * Runs the library from the console on one video. It probes the file, lists the video encoders and
 * the pixel formats of libx264, then builds the ffmpeg arguments from default settings and
 * converts the video to "<name>_converted.<ext>" beside the source. It returns 1 when fewer than
 * three arguments are given, and 0 otherwise.
 */
using Privifen.VideoConverterLib;
using Privifen.VideoConverterLib.Models;

// Usage: Example.exe <ffmpeg> <ffprobe> <video>
if (args.Length < 3)
{
    Console.WriteLine("Usage: Example.exe <ffmpeg> <ffprobe> <video>");
    return 1;
}
// Full paths make relative arguments resolve against the current folder.
var ffmpeg = Path.GetFullPath(args[0]);
var ffprobe = Path.GetFullPath(args[1]);
var source = Path.GetFullPath(args[2]);

// The probe path is static and must be set before Analyse is called.
MediaPropertiesHelper.FFprobePath = ffprobe;
var mediaProperties = MediaPropertiesHelper.Analyse(source);
Console.WriteLine("Probe: " + mediaProperties?.ToJson());
Console.WriteLine("Video encoders: " + string.Join(" ", await VideoConverter.GetSupportedEncoders(ffmpeg)));
Console.WriteLine("libx264 pixel formats: " + string.Join(" ", await VideoConverter.GetEncodersPixelFormats(ffmpeg, "libx264")));

var settings = new ExternalSettings();
var destination = Path.Combine(Path.GetDirectoryName(source)!, Path.GetFileNameWithoutExtension(source) + "_converted." + VideoConverter.GetExtension(settings.CmdFormat));
// The builder takes the probe by reference; the "!" only silences the null warning, since Analyse
// gives null for a file it cannot read.
var arguments = VideoConverter.BuildConvertArguments(source, destination, settings, ref mediaProperties!);
await new VideoConverter(ffmpeg, ffprobe).ConvertVideoFile2(ffmpeg, arguments, source, false, settings);
// Success is judged only by whether the destination file exists.
Console.WriteLine($"Converted to {destination}: {(File.Exists(destination) ? "written" : "not written")}");
return 0;
