using System.Collections.Generic;
using System.IO;

namespace Quarivel.Shared.Helpers
{
    public static class FileHelper
    {
        /// <summary>
        /// Copies each source file (key) to its destination (value), creating the destination folder and
        /// overwriting a file that is there.
        /// </summary>
        public static void CopyMappedFilePaths(IDictionary<string, string> sourceToDestinationFilePaths)
        {
            foreach (var item in sourceToDestinationFilePaths)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(item.Value)));
                File.Copy(item.Key, item.Value, true);
            }
        }
    }
}
