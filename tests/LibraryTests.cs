/*
 * Tests the conversion library in two ways. Argument building is checked against made-up probes:
 * Probe builds a MediaProperties with one video stream and an optional vstack format tag, and
 * Build runs the builder with paths that are never opened, falling back to a 320x240 yuv420p
 * probe. The other tests run the real ffmpeg and ffprobe on short clips made by the Media helper,
 * covering conversion, probing, encoder lists, VMAF logs and profile files. The striping and alpha
 * helpers are checked for the sizes they refuse.
 */
using System.Drawing;
using Privifen.VideoConverterLib;
using Privifen.VideoConverterLib.Models;
using Xunit;
using Stream = Privifen.VideoConverterLib.Models.Stream;

namespace Tests;

public class LibraryTests
{
    /// <summary>
    /// Without a vstack value the tags dictionary is empty rather than null; the null case is
    /// tested separately below.
    /// </summary>
    private static MediaProperties Probe(int width, int height, string pixFmt = "yuv420p", string? vstack = null,
        string? colorSpace = null, string? primaries = null, string? transfer = null) => new()
    {
        Streams = [new Stream { CodecType = "video", Width = width, Height = height, PixFmt = pixFmt, ColorSpace = colorSpace, ColorPrimaries = primaries, ColorTransfer = transfer }],
        Format = new Format { Tags = vstack == null ? new() : new() { ["vstack"] = vstack } },
    };

    private static string Build(ExternalSettings settings, MediaProperties? probe = null)
    {
        probe ??= Probe(320, 240);
        // The builder takes the probe by reference; only the returned argument string is checked,
        // so the paths never need to exist.
        return VideoConverter.BuildConvertArguments("/nowhere/in.mp4", "/nowhere/out.mp4", settings, ref probe!);
    }

    [Fact]
    public async Task ConvertVideoFile_WritesTheOutputWithNormalizedAudioReportsProgressAndDeletesTheSource()
    {
        var folder = Media.NewFolder();
        // The extra input adds a one-second sine track, so the audio settings have audio to act
        // on.
        var source = Media.Clip(folder, "clip.mp4", extra: "-f lavfi -i sine=sample_rate=44100 -t 1 -pix_fmt yuv420p");
        var destination = Path.Combine(folder, "converted.mp4");
        var converter = new VideoConverter(Media.FFmpeg, Media.FFprobe);
        var progress = 0;
        converter.FrameProgressChanged += (s, e) => progress++;

        // ColorSpaceType 0 produces a smpte170m output, and normalization resamples to 48 kHz, as
        // the asserts below check.
        var settings = new ExternalSettings { Preset = "ultrafast", EnableColorSpaceConversion = true, ColorSpaceType = 0, StripAudio = false, AudioNormalization = true };
        // True asks the converter to delete the source, which happens only because the conversion
        // succeeded.
        var info = await converter.ConvertVideoFile(source, destination, true, settings);

        Assert.True(info.Successfull, info.Status);
        Assert.True(progress > 0);
        Assert.False(File.Exists(source));
        Assert.Equal("smpte170m", MediaPropertiesHelper.Analyse(destination)?.PrimaryVideoStream?.ColorSpace);
        Assert.Equal(48000, FFMpegCore.FFProbe.Analyse(destination).PrimaryAudioStream?.SampleRateHz);
    }

    [Fact]
    public async Task ConvertVideoFile_EndsTheEncoderPastTheTimeLimit()
    {
        var folder = Media.NewFolder();
        var source = Media.Clip(folder, "clip.mp4");
        var converter = new VideoConverter(Media.FFmpeg, Media.FFprobe);
        var messages = new List<string>();
        converter.ErrorMessageChanged += (s, e) => messages.Add(e.ErrorMessage);

        // A limit of zero minutes is already exceeded when the conversion starts, so the encoder
        // is ended and the source is kept even though deletion was asked for.
        var info = await converter.ConvertVideoFile(source, Path.Combine(folder, "converted.mp4"), true, new ExternalSettings { MaxConversionMinutes = 0 });

        // The error event fires once, with "Timedout".
        Assert.Equal(["Timedout"], messages);
        Assert.False(info.Successfull);
        Assert.True(File.Exists(source));
    }

    /// <summary>
    /// Each method maps to its own -vf filter; Mcdeint runs a yadif pass before mcdeint.
    /// </summary>
    [Theory]
    [InlineData(DeinterlaceMethod.Yadif, " -vf yadif=0:-1:1 ")]
    [InlineData(DeinterlaceMethod.Bwdif, " -vf bwdif=0:-1:1 ")]
    [InlineData(DeinterlaceMethod.W3fdif, " -vf w3fdif ")]
    [InlineData(DeinterlaceMethod.Kerndeint, " -vf kerndeint ")]
    [InlineData(DeinterlaceMethod.Mcdeint, " -vf yadif=1:-1:0,mcdeint ")]
    public void BuildConvertArguments_AddsTheChosenDeinterlacer(DeinterlaceMethod method, string expected)
    {
        Assert.Contains(expected, Build(new ExternalSettings { DeinterlaceMethod = method }));
    }

    [Fact]
    public void BuildConvertArguments_LeavesNoFilterWithoutDeinterlacing()
    {
        // Turning off AutoDeinterlace alone is not enough: the method must also be None for no
        // filter to appear.
        Assert.DoesNotContain("-vf", Build(new ExternalSettings { AutoDeinterlace = false, DeinterlaceMethod = DeinterlaceMethod.None }));
        // Nnedi adds no -vf here, unlike the other methods.
        Assert.DoesNotContain("-vf", Build(new ExternalSettings { DeinterlaceMethod = DeinterlaceMethod.Nnedi }));
    }

    [Fact]
    public void BuildConvertArguments_CropsThenScales()
    {
        var settings = new ExternalSettings { AutoDeinterlace = false, DeinterlaceMethod = DeinterlaceMethod.None, CropEnable = true, CropRect = new Rectangle(10, 20, 300, 200), Scale = true, Width = 640, Height = 360 };
        // CropRect (x 10, y 20, 300 by 200) becomes crop=w:h:x:y, and scaling follows cropping in
        // the same chain.
        Assert.Contains(" -vf crop=300:200:10:20,scale=640:360 ", Build(settings));
    }

    [Fact]
    public void BuildConvertArguments_ConvertsTheColourSpaceThroughColorSpaceInfoItems()
    {
        // ColorSpaceType 1 targets BT.709, and 2 targets BT.2020 further down.
        var settings = new ExternalSettings { AutoDeinterlace = false, DeinterlaceMethod = DeinterlaceMethod.None, EnableColorSpaceConversion = true, ColorSpaceType = 1 };

        // An untagged source is tagged BT.709 on input, and converting from no family tone maps.
        var untagged = Build(settings);
        Assert.Contains("-colorspace bt709 -color_primaries bt709 -color_trc bt709 -i ", untagged);
        Assert.Contains("zscale=p=bt709,tonemap=hable:desat=0.0,zscale=t=bt709:m=bt709:r=tv,format=yuv420p", untagged);

        // The same family with other primaries converts without tone mapping.
        var primaries = Build(settings, Probe(320, 240, colorSpace: "bt709", primaries: "bt470bg", transfer: "bt709"));
        // The path goes through linear light and 32-bit float RGB, changes the primaries, and
        // returns to BT.709 with no tonemap step.
        Assert.Contains(" -vf zscale=t=linear:npl=100,format=gbrpf32le,zscale=p=bt709,zscale=t=bt709:m=bt709:r=tv,format=yuv420p ", primaries);
        // A source that carries its own tags gets no input colour tags.
        Assert.DoesNotContain("-colorspace", primaries);

        settings.ColorSpaceType = 2;
        // Moving from the BT.709 family to BT.2020 tone maps.
        Assert.Contains("zscale=p=bt2020,tonemap=hable:desat=0.0,zscale=t=bt2020-10:m=bt2020nc:r=tv", Build(settings, Probe(320, 240, colorSpace: "bt709", primaries: "bt709", transfer: "bt709")));

        // A source already in the target space needs no filter.
        Assert.DoesNotContain("zscale", Build(settings, Probe(320, 240, colorSpace: "bt2020nc", primaries: "bt2020", transfer: "bt2020-10")));
    }

    [Fact]
    public void BuildConvertArguments_SlicesASourceWiderThan8K()
    {
        // With 3360-wide slices, two cover 6720 of the 10000 columns, so three are needed; the
        // slices are stacked with vstack, and the tag records 10000:500 for a later unstripe.
        var arguments = Build(new ExternalSettings { AutoSlice = true }, Probe(10000, 500));
        Assert.Contains("[0]crop=3360:ih:0:0[S0]", arguments);
        Assert.Contains("[S0][S1][S2]vstack=3\"", arguments);
        Assert.Contains("-metadata vstack=10000:500", arguments);
        // The slicing filter graph takes the place of the -vf chain.
        Assert.DoesNotContain("-vf", arguments);

        // An already striped source is left alone.
        Assert.DoesNotContain("-filter_complex", Build(new ExternalSettings { AutoSlice = true }, Probe(10000, 500, vstack: "1:1")));

        // A source small enough keeps its filters; with hardware frames the slices are uploaded.
        Assert.Contains(" -vf yadif=0:-1:1 ", Build(new ExternalSettings { AutoSlice = true }));
        var hwaccel = new ExternalSettings { AutoSlice = true, CmdFormat = "-hwaccel auto " + new ExternalSettings().CmdFormat };
        // A "-hwaccel" in the command template makes the builder append hwupload after the stack.
        Assert.Contains("[S0][S1][S2]vstack=3,hwupload\"", Build(hwaccel, Probe(10000, 500)));
    }

    [Fact]
    public void BuildConvertArguments_RestripesFromTheVstackTag()
    {
        // A 3360x1500 frame tagged 10000:500 holds 1500 / 500 = 3 stripes, which are put back side
        // by side: 3360 + 3360 + 3280 = 10000.
        var arguments = Build(new ExternalSettings { AutoSlice = true, Restripe = true }, Probe(3360, 1500, vstack: "10000:500"));
        Assert.Contains("[0:v]crop=iw:500:0:0[U0];[0:v]crop=iw:500:0:500[U1];[0:v]crop=3280:500:0:1000[U2];[U0][U1][U2]hstack=inputs=3[UN]", arguments);
        // The rebuilt picture is split into three again for re-slicing, and the same tag is
        // written out.
        Assert.Contains("[UN]split=outputs=3[UN0][UN1][UN2]", arguments);
        Assert.Contains("-metadata vstack=10000:500", arguments);

        // A probe with no tags has nothing to restripe.
        var untagged = Probe(320, 240);
        // Null tags make the builder fall back to the normal filters.
        untagged.Format!.Tags = null;
        Assert.Contains(" -vf yadif=0:-1:1 ", Build(new ExternalSettings { AutoSlice = true, Restripe = true }, untagged));
    }

    [Fact]
    public void BuildConvertArguments_SplitsAlphaOnlyFromAnAlphaSource()
    {
        var settings = new ExternalSettings { AlphaSplit = true };
        // A yuva420p source has alpha, so the picture is padded to its height and stacked with its
        // mask; the tag records 640:480, Vertical and offset 480.
        var arguments = Build(settings, Probe(640, 480, "yuva420p"));
        Assert.Contains("pad=w=iw:h='480':color=black[padded_c];[padded_c][mask]vstack=inputs=2\"", arguments);
        Assert.Contains("-metadata alpha_split=640:480:Vertical:480", arguments);

        Assert.Contains(" -vf yadif=0:-1:1 ", Build(settings, Probe(640, 480, "yuv420p")));
        Assert.DoesNotContain("-vf", Build(new ExternalSettings { AlphaSplit = true, AutoDeinterlace = false, DeinterlaceMethod = DeinterlaceMethod.None }, Probe(640, 480, "yuv420p")));
    }

    [Fact]
    public void BuildConvertArguments_StripsAudioOrKeepsAndNormalizesIt()
    {
        var settings = new ExternalSettings { AudioNormalization = true };
        // StripAudio is on by default, so the audio is dropped and normalization adds no -af.
        var stripped = Build(settings);
        Assert.Contains(" -an ", stripped);
        Assert.DoesNotContain("-af", stripped);

        settings.StripAudio = false;
        var kept = Build(settings);
        // With audio kept, it is encoded as stereo AAC at 240k, normalized with loudnorm and
        // resampled to 48k.
        Assert.Contains(" -c:a aac -ac 2 -strict -2 -b:a 240k -af loudnorm=I=-16:TP=-1.5:LRA=11 -ar 48k ", kept);
        Assert.DoesNotContain(" -an ", kept);
    }

    [Fact]
    public void BuildConvertArguments_AddsCodecParameters()
    {
        // In these templates {8} takes the codec parameters and {4} the pixel format; yuv444p adds
        // the high444 profile, while the default adds none.
        Assert.Contains("-c:v libx264  -profile:v high444 -preset slow", Build(new ExternalSettings { PixFmt = "yuv444p" }));
        Assert.Contains("-c:v libx264  -preset", Build(new ExternalSettings()));
        var x265 = new ExternalSettings { PixFmt = "yuv420p10le", CmdFormat = "-i \"{0}\" -c:v libx265 {8} -pix_fmt {4} {5} -y \"{1}\"" };
        // A 10-bit pixel format with libx265 selects main10 through -x265-params.
        Assert.Contains("-x265-params profile=main10", Build(x265));
        var hap = new ExternalSettings { CmdFormat = "-i \"{0}\" -c:v hap {8} {5} -f mov \"{1}\"" };
        Assert.Contains("-c:v hap  -compressor snappy -chunks 4", Build(hap));
    }

    [Fact]
    public void Analyse_ReadsAClipAndGivesNullForAMissingFile()
    {
        MediaPropertiesHelper.FFprobePath = Media.FFprobe;
        var clip = Media.Clip(Media.NewFolder(), "clip.mp4");

        // The out parameter returns ffprobe's raw JSON next to the parsed result.
        var probe = MediaPropertiesHelper.Analyse(clip, out var output);

        Assert.Contains("\"streams\"", output);
        Assert.Equal(320, probe?.PrimaryVideoStream?.Width);
        Assert.Equal(240, probe?.PrimaryVideoStream?.Height);
        Assert.Equal(25, probe?.PrimaryVideoStream?.FrameRate);
        Assert.Equal(TimeSpan.FromSeconds(1), probe?.Duration);
        // A missing file gives null rather than an exception.
        Assert.Null(MediaPropertiesHelper.Analyse(clip + ".missing"));

        // A bare file name is probed in the current folder.
        var bare = Path.GetFileName(Media.Clip(Environment.CurrentDirectory, Guid.NewGuid().ToString("N") + ".mp4"));
        try
        {
            Assert.Equal(320, MediaPropertiesHelper.Analyse(bare)?.PrimaryVideoStream?.Width);
        }
        finally
        {
            // The bare-name clip is written into the current folder, so it is deleted even when
            // the assert fails.
            File.Delete(bare);
        }
    }

    [Fact]
    public async Task Encoders_AreReadFromTheRealFFmpeg()
    {
        Assert.Contains("libx264", await VideoConverter.GetSupportedEncoders(Media.FFmpeg));
        Assert.Contains("yuv420p", await VideoConverter.GetEncodersPixelFormats(Media.FFmpeg, "libx264"));
    }

    [Fact]
    public async Task CalculateVmaf_ScoresEachFrameAndRefusesAMissingInput()
    {
        var clip = Media.Clip(Media.NewFolder(), "clip.mp4");

        // The same clip serves as reference and distorted video, so each of its 25 frames scores
        // 100.
        var log = await VideoConverter.CalculateVmafAsync(Media.VmafStub, clip, clip);
        var vmaf = VmafOutput.Deserialize(log);

        Assert.Equal(25, vmaf?.Frames.Length);
        Assert.All(vmaf!.Frames, frame => Assert.Equal(100, frame.Metrics.Vmaf));
        Assert.Equal(100, vmaf.PooledMetrics["vmaf"].Mean);
        // A missing distorted file throws FileNotFoundException.
        await Assert.ThrowsAsync<FileNotFoundException>(() => VideoConverter.CalculateVmafAsync(Media.VmafStub, clip, clip + ".missing"));
    }

    [Fact]
    public void ExternalSettings_SavesAndLoadsJsonAndXml()
    {
        var folder = Media.NewFolder();
        var settings = new ExternalSettings { Crf = "20", DeinterlaceMethod = DeinterlaceMethod.Bwdif, CropRect = new Rectangle(1, 2, 3, 4), ColorSpaceType = 2 };
        // The extension picks the format: ".vcpj" is written as JSON, which starts with "{", and
        // ".vcp" as XML.
        foreach (var name in new[] { "profile.vcpj", "profile.vcp" })
        {
            var file = Path.Combine(folder, name);
            Assert.True(settings.Save(file));
            var loaded = ExternalSettings.Load(file);
            Assert.Equal(("20", DeinterlaceMethod.Bwdif, new Rectangle(1, 2, 3, 4), 2), (loaded?.Crf, loaded?.DeinterlaceMethod, loaded?.CropRect, loaded?.ColorSpaceType));
        }
        Assert.StartsWith("{", File.ReadAllText(Path.Combine(folder, "profile.vcpj")));

        var xmlElsewhere = Path.Combine(folder, "profile.txt");
        File.Copy(Path.Combine(folder, "profile.vcp"), xmlElsewhere);
        // An XML profile still loads under an extension that matches neither format.
        Assert.Equal(DeinterlaceMethod.Bwdif, ExternalSettings.Load(xmlElsewhere)?.DeinterlaceMethod);

        var broken = Path.Combine(folder, "broken.vcpj");
        File.WriteAllText(broken, "not a profile");
        // Content that is not a profile loads as null rather than throwing.
        Assert.Null(ExternalSettings.Load(broken));
    }

    /// <summary>
    /// The extension comes from the value after -f, in lower case; dnxhd maps to "mxf", decklink to
    /// an empty string, and a template with no -f to "xxx".
    /// </summary>
    [Theory]
    [InlineData("-i \"{0}\" -c:v libx264 -y -f mp4 \"{1}\"", "mp4")]
    [InlineData("-i \"{0}\" -c:v qtrle -f MOV \"{1}\"", "mov")]
    [InlineData("-i \"{0}\" -c:v dnxhd -f dnxhd \"{1}\"", "mxf")]
    [InlineData("-i \"{0}\" -f decklink \"{1}\"", "")]
    [InlineData("-i \"{0}\" \"{1}\"", "xxx")]
    public void GetExtension_FollowsTheOutputFormat(string cmdFormat, string expected)
    {
        Assert.Equal(expected, VideoConverter.GetExtension(cmdFormat));
    }

    [Fact]
    public void GetPixelFormat_TakesTheWordAfterPixFmt()
    {
        // The word after -pix_fmt is returned in lower case; an unfilled {4} placeholder comes
        // back as it is, and a template with no -pix_fmt gives an empty string.
        Assert.Equal("yuv422p10le", VideoConverter.GetPixelFormat("-i x -pix_fmt YUV422P10LE -y out"));
        Assert.Equal("{4}", VideoConverter.GetPixelFormat(new ExternalSettings().CmdFormat));
        Assert.Equal(string.Empty, VideoConverter.GetPixelFormat("-i x -y out"));
    }

    [Fact]
    public void Striper_RefusesWhatItCannotStripe()
    {
        Assert.False(Striper.TryGetRestripeSlices(0, 500, 3360, 1500, out _, out _));
        // For example, 10000 × 500 is 5,000,000 pixels, but a 3360 × 1000 frame holds only
        // 3,360,000.
        Assert.False(Striper.TryGetRestripeSlices(10000, 500, 3360, 1000, out _, out _));   // too little data
        Assert.False(Striper.TryGetRestripeSlices(10000, 100, 3360, 250, out _, out _));    // rows would have to flow
        Assert.False(Striper.TryGetRestripeSlices(3000, 500, 3360, 1500, out _, out _));    // one slice needs the source width
        // A refused restripe gives a null filter.
        Assert.False(Striper.TryGetRestripeFilter(10000, 500, 3360, 1000, out var filter));
        Assert.Null(filter);
        Assert.False(Striper.TryGetSliceFilter(1920, 1080, out var slice, out _));           // fits one strip
        // A size that fits one strip gives an empty slice filter.
        Assert.Equal(string.Empty, slice);
        Assert.False(Striper.TryGetFrameSize(100000, 9000, out _, out var slices));           // fits no frame
        // A size that fits no frame gives zero slices.
        Assert.Equal(0, slices);
    }

    [Fact]
    public void AlphaSpliter_RefusesASideWiderThan8K()
    {
        // Either side over 8K is refused, whichever of the two it is.
        Assert.False(AlphaSpliter.TryGetAlphaSplitFilter(9000, 10000, out _));
        Assert.False(AlphaSpliter.TryGetAlphaSplitFilter(10000, 9000, out _));
        Assert.True(AlphaSpliter.TryGetAlphaSplitFilter(1000, 1080, out var result));
        // For 1000x1080, stacking is horizontal with offset 1024, and the output width is 1024 +
        // 1000 = 2024.
        Assert.Equal((AlphaSplitStacking.Horizontal, 1024, 2024), (result.AlphaSplitStacking, result.Offset, result.DestWidth));
    }
}
