/*
 * Copies conversion options between a Properties.Settings store and an ExternalSettings object,
 * field by field and in both directions. ImportSettings fills the object from the store, and
 * ExportSettings writes the object back. A value that goes through both is kept, apart from a
 * deinterlace name that does not parse. Two fields change shape on the way: the deinterlace method
 * is text in the store but an enum on the object, and the restripe size is two integers in the
 * store but one System.Drawing.Size on the object. Neither method saves the store itself.
 */
using Privifen.VideoConverterLib.Models;
using System;

namespace FFMpegConverter
{
    /// <summary>
    /// Extension methods, so callers can write es.ImportSettings(settings) or
    /// es.ExportSettings(settings).
    /// </summary>
    public static class ExternalSettingsExtensions
    {
        /// <summary>
        /// Overwrites every listed property of es with the stored value. Any ExternalSettings
        /// property not listed here keeps its current value.
        /// </summary>
        internal static void ImportSettings(this ExternalSettings es, Properties.Settings settings)
        {
            es.CmdFormat = settings.CmdFormat;
            es.Preset = settings.Preset;
            es.Crf = settings.Crf;
            es.PixFmt = settings.PixFmt;
            es.StripAudio = settings.StripAudio;
            es.OutputPath = settings.OutputPath;
            es.Scale = settings.Scale;
            es.Width = settings.Width;
            es.Height = settings.Height;
            es.MeMethod = settings.MeMethod;
            es.Bf = settings.Bf;
            es.MaxConversionMinutes = settings.MaxConversionMinutes;
            es.AudioOption = settings.AudioOption;
            es.UseShellExecute = settings.UseShellExecute;
            es.NoAudio = settings.NoAudio;
            es.CropRect = settings.CropRect;
            es.CropEnable = settings.CropEnable;
            es.FastStart = settings.FastStart;
            es.AutoDeinterlace = settings.AutoDeinterlace;
            // Enum.TryParse is case-sensitive here. Text that names no member, an empty string or
            // null becomes DeinterlaceMethod.None instead of throwing, so a hand-edited or stale
            // setting still loads.
            es.DeinterlaceMethod = Enum.TryParse(settings.DeinterlaceMethod, out DeinterlaceMethod method) ? method : DeinterlaceMethod.None;
            es.EnableColorSpaceConversion = settings.EnableColorSpaceConversion;
            es.ColorSpaceType = settings.ColorSpaceType;
            es.AudioNormalization = settings.AudioNormalization;
            es.AudioFilter = settings.AudioFilter;
            es.HapChuncks = settings.HapChuncks;
            es.HapCompressor = settings.HapCompressor;
            es.FrameRateEnabled = settings.FrameRateEnabled;
            es.FramesPerSecond = settings.FramesPerSecond;
            es.AutoSlice = settings.AutoSlice;
            es.AutoStripeOptimizeWidth = settings.AutoStripeOptimizeWidth;
            es.AutoStripeOptimizeWidthRounding = settings.AutoStripeOptimizeWidthRounding;
            es.Restripe = settings.Restripe;
            // The store keeps width and height as separate integers, so they are joined into one
            // Size. For example, 1920 and 1080 give Size(1920, 1080).
            es.RestripeSize = new System.Drawing.Size(settings.RestripeWidth, settings.RestripeHeight);
            es.PremultiplyAlpha = settings.PremultiplyAlpha;
            es.AlphaSplit = settings.AlphaSplit;
        }

        /// <summary>
        /// Mirror of ImportSettings. It writes each property back into the store, reversing the two
        /// shape changes made there.
        /// </summary>
        internal static void ExportSettings(this ExternalSettings es, Properties.Settings settings)
        {
            settings.CmdFormat = es.CmdFormat;
            settings.Preset = es.Preset;
            settings.Crf = es.Crf;
            settings.PixFmt = es.PixFmt;
            settings.StripAudio = es.StripAudio;
            settings.OutputPath = es.OutputPath;
            settings.Scale = es.Scale;
            settings.Width = es.Width;
            settings.Height = es.Height;
            settings.MeMethod = es.MeMethod;
            settings.Bf = es.Bf;
            settings.MaxConversionMinutes = es.MaxConversionMinutes;
            settings.AudioOption = es.AudioOption;
            settings.UseShellExecute = es.UseShellExecute;
            settings.NoAudio = es.NoAudio;
            settings.CropRect = es.CropRect;
            settings.CropEnable = es.CropEnable;
            settings.FastStart = es.FastStart;
            settings.AutoDeinterlace = es.AutoDeinterlace;
            // The enum's name is stored, such as "None", which the TryParse call in ImportSettings
            // reads back.
            settings.DeinterlaceMethod = es.DeinterlaceMethod.ToString();
            settings.EnableColorSpaceConversion = es.EnableColorSpaceConversion;
            settings.ColorSpaceType = es.ColorSpaceType;
            settings.AudioNormalization = es.AudioNormalization;
            settings.AudioFilter = es.AudioFilter;
            settings.HapChuncks = es.HapChuncks;
            settings.HapCompressor = es.HapCompressor;
            settings.FrameRateEnabled = es.FrameRateEnabled;
            settings.FramesPerSecond = es.FramesPerSecond;
            settings.AutoSlice = es.AutoSlice;
            settings.AutoStripeOptimizeWidth = es.AutoStripeOptimizeWidth;
            settings.AutoStripeOptimizeWidthRounding = es.AutoStripeOptimizeWidthRounding;
            settings.Restripe = es.Restripe;
            // The Size is split back into the two integers that ImportSettings joins.
            settings.RestripeWidth = es.RestripeSize.Width;
            settings.RestripeHeight = es.RestripeSize.Height;
            settings.PremultiplyAlpha = es.PremultiplyAlpha;
            settings.AlphaSplit = es.AlphaSplit;
        }
    }
}
