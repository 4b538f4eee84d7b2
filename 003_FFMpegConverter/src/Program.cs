using System.Runtime.Versioning;
using FFMpegConverter.Properties;

namespace FFMpegConverter;

[SupportedOSPlatform("windows")]
internal static class Program
{
	/// <summary>
	///  The main entry point for the application.
	/// </summary>
	[STAThread]
	private static void Main()
	{
		// These setup calls run before the first form is created, since Windows Forms rejects some
		// of them once a window exists.
		Application.EnableVisualStyles();
#if NET
		Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
		Application.SetCompatibleTextRenderingDefault(false);
#if NET
		// Apply the configured color theme
		Application.SetColorMode(GetColorMode(Settings.Default.ColorMode));
#endif
		// Run on main thread - UI tasks must run on the main thread
		Application.Run(new MainForm());
	}

#if NET
	private static SystemColorMode GetColorMode(string colorMode)
	{
		// Matching ignores case; any value other than light, classic or system, including an empty
		// one, falls back to dark mode.
		return colorMode.ToLower() switch
		{
		"light" => SystemColorMode.Classic,
		"classic" => SystemColorMode.Classic,
		"system" => SystemColorMode.System,
		_ => SystemColorMode.Dark,
		};
	}
#endif
}
