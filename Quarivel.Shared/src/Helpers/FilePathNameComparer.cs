using System;
using System.Collections.Generic;
using System.IO;

namespace Quarivel.Shared.Helpers
{
    /// <summary>
    /// Compares the file names of two paths, ignoring case. A product-prefixed installed file
    /// (&lt;install&gt;\NotesUpdater.exe) matches its base name (Updater.exe), as the install check needs.
    /// </summary>
    public class FilePathNameComparer : IEqualityComparer<string>
    {
        public bool Equals(string x, string y)
        {
            if (x == null || y == null)
            {
                return x == y;
            }

            var xName = Path.GetFileName(x);
            var yName = Path.GetFileName(y);
            return xName.EndsWith(yName, StringComparison.OrdinalIgnoreCase) || yName.EndsWith(xName, StringComparison.OrdinalIgnoreCase);
        }

        // Names that match by suffix can differ in every other way, so all names share one hash.
        public int GetHashCode(string obj) => 0;
    }
}
