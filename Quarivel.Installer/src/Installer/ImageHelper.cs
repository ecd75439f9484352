/*
 * Finds the image files (jpg, jpeg, gif, png) directly inside one directory by extension. The
 * installer uses the first match as its splash image and its window icon.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quarivel.Installer
{
    public static class ImageHelper
    {
        public static IEnumerable<string> GetImageFilePaths(string dir)
        {
            return Directory.EnumerateFiles(dir, "*")
                            .Where(_FileExtensionsMatch)
                            .ToArray();
        }

        private static bool _FileExtensionsMatch(string filePath)
        {
            // The extension is lowercased, so "Logo.PNG" gives ".png" and matches; a file with no
            // extension gives "" and is dropped.
            var ext = Path.GetExtension(filePath).ToLowerInvariant();
            return _ImageFileExtensions.Contains(ext);
        }

        private static IEnumerable<string> _ImageFileExtensions = new[] { ".jpg", ".jpeg", ".gif", ".png" };
    }
}
