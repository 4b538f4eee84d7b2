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
                // This removes only entries preceded by a semicolon, which matches the form
                // AddEnvironmentPath appends.
                path = path.Replace($";{basePath}", "");
                Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.User);
            }
        }

        static void AddEnvironmentPath()
        {
            string? path = Environment.GetEnvironmentVariable("PATH", EnvironmentVariableTarget.User);
            Console.WriteLine($"PATH: {path}");
            string? basePath = Path.GetDirectoryName(AppContext.BaseDirectory);
            Console.WriteLine($"Executing assembly path: {basePath}");
            // Nothing is added when the user PATH is unset or empty. Containment is a substring
            // test, so any entry that contains the folder text counts as already present.
            if (!string.IsNullOrEmpty(basePath) && !string.IsNullOrEmpty(path) && !path.Contains(basePath, StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine($"Adding {basePath} to PATH.");
                path += ";" + basePath;
                Environment.SetEnvironmentVariable("PATH", path, EnvironmentVariableTarget.User);
            }
        }
    }
}
