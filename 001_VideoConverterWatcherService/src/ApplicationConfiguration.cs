namespace VideoConverterWatcherService
{
    /// <summary>
    /// The form set-up that must come before any window. .NET generates this class; net48 does not.
    /// </summary>
    internal static class ApplicationConfiguration
    {
        public static void Initialize()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
        }
    }
}
