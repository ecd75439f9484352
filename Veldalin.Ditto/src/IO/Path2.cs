/*
 * Thin wrapper over System.IO.Path. Most members pass straight through, while GetDirectoryName and
 * GetPathRoot add Constants.LongPathPrefix before calling Path and strip it from the result.
 */
namespace Veldalin.Ditto.IO
{
    using System;
    using System.IO;

    public static class Path2
    {
        private static readonly string LONG_PATH_PREFIX = Veldalin.Ditto.Helpers.Constants.LongPathPrefix;

        public static char DirectorySeparatorChar
        {
            get { return Path.DirectorySeparatorChar; }
        }

        public static string Combine(params string[] paths)
        {
            return Path.Combine(paths);
        }

        /// <summary>
        /// A null path returns null, and blank paths or paths with invalid characters throw. On
        /// Windows, C:\a\b.txt becomes \\?\C:\a\b.txt, whose directory \\?\C:\a loses its first
        /// four characters to give C:\a. A root yields null, which passes straight through. Where
        /// the prefix is empty, Substring(0) leaves the result unchanged.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if (path == null) return null;
            if (String.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new ArgumentException("path");
            return System.IO.Path.GetDirectoryName(LONG_PATH_PREFIX + path)?.Substring(LONG_PATH_PREFIX.Length);
        }

        public static string GetExtension(string path)
        {
            return Path.GetExtension(path);
        }

        public static string GetFileName(string path)
        {
            return Path.GetFileName(path);
        }

        public static string GetFileNameWithoutExtension(string path)
        {
            return Path.GetFileNameWithoutExtension(path);
        }

        public static char[] GetInvalidFileNameChars()
        {
            return Path.GetInvalidFileNameChars();
        }

        public static char[] GetInvalidPathChars()
        {
            return Path.GetInvalidPathChars();
        }

        public static string GetPathRoot(string path)
        {
            if (path == null) return null;
            if (String.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
                throw new ArgumentException("path");
            return Path.GetPathRoot(LONG_PATH_PREFIX + path).Substring(LONG_PATH_PREFIX.Length);
        }

        public static string GetTempFileName()
        {
            return Path.GetTempFileName();
        }

        public static string GetTempPath()
        {
            return Path.GetTempPath();
        }

        /// <summary>
        /// Unlike GetDirectoryName and GetPathRoot, the prefix stays on the returned string.
        /// </summary>
        public static string GetTempPathLong()
        {
            return LONG_PATH_PREFIX + Path.GetTempPath();
        }
    }
}
