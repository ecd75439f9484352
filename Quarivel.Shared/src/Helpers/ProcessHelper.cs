using System.Diagnostics;

namespace Quarivel.Shared.Helpers
{
    public static class ProcessHelper
    {
        /// <summary>
        /// Starts the executable with the arguments and no console window; returns the started process.
        /// </summary>
        public static Process StartWithNoWindow(string filePath, string arguments)
        {
            return Process.Start(new ProcessStartInfo(filePath, arguments)
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                WindowStyle = ProcessWindowStyle.Hidden,
            });
        }
    }
}
