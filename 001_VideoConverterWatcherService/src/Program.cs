namespace VideoConverterWatcherService
{
    internal static class Program
    {
        #region Methods

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Applies the project's startup settings and must run before any form is created.
            ApplicationConfiguration.Initialize();
            Application.Run(new VideoConverterWatcherServiceForm());
        }

        #endregion
    }
}
