using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace Quarivel.Shared.Logging
{
    /// <summary>
    /// Appends a timestamped message to each file, at any time (no operator or state needed). A file that cannot
    /// be written is skipped, so logging never throws from a catch block.
    /// </summary>
    public static class AnytimeLogger
    {
        public static void Log(IEnumerable<string> filePaths, string message)
        {
            var entry = $"{Environment.NewLine}[{DateTime.Now.ToString(Constants.DateFormat)}]{Environment.NewLine}  {message}{Environment.NewLine}";
            foreach (var filePath in filePaths)
            {
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(filePath)));
                    File.AppendAllText(filePath, entry);
                }
                catch (Exception e)
                {
                    Trace.WriteLine($"Unable to log to {filePath}: {e.Message}");
                }
            }
        }
    }
}
