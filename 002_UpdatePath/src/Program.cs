using System;
using System.IO;

namespace UpdatePath
{
    class Program
    {
        /// <summary>
        /// With neither switch, the program exits without reading or changing PATH.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Contains("/Install", StringComparer.OrdinalIgnoreCase))
            {
                AddEnvironmentPath();
            }
            else if (args.Contains("/Uninstall", StringComparer.OrdinalIgnoreCase))
            {
                RemoveEnvironmentPath();
            }
        }

        static void RemoveEnvironmentPath()
        {
            string? path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.User);
            Console.WriteLine($"PATH: {path}");
            // AppContext.BaseDirectory ends with a separator, so taking its directory name yields
            // the application folder itself without the trailing slash.
            string? basePath = Path.GetDirectoryName(AppContext.BaseDirectory);
            Console.WriteLine($"Executing assembly path: {basePath}");
            if (!string.IsNullOrEmpty(basePath) && !string.IsNullOrEmpty(path) && path.Contains(basePath, StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine($"Removing {basePath} from PATH.");
                // This removes only whole entries after the first that equal the folder, which
                // matches the form AddEnvironmentPath appends; a subfolder's entry stays.
                path = string.Join(";", path.Split(';').Where((entry, index) => index == 0 || entry != basePath));
                Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.User);
            }
        }

        static void AddEnvironmentPath()
        {
            string? path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.User);
            Console.WriteLine($"PATH: {path}");
            string? basePath = Path.GetDirectoryName(AppContext.BaseDirectory);
            Console.WriteLine($"Executing assembly path: {basePath}");
            // Nothing is added when the user PATH is unset or empty, or when one of its entries is
            // the folder; a subfolder's entry does not count.
            if (!string.IsNullOrEmpty(basePath) && !string.IsNullOrEmpty(path) && !path.Split(';').Contains(basePath, StringComparer.OrdinalIgnoreCase))
            {
                Console.WriteLine($"Adding {basePath} to PATH.");
                path += ";" + basePath;
                Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.User);
            }
        }
    }
}
