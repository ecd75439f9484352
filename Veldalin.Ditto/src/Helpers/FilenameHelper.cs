using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Veldalin.Api.Exceptions;
using Veldalin.Ditto.IO;
using Serilog;

namespace Veldalin.Ditto.Helpers
{
    /// <summary>
    /// The two sets are static and shared across the process. Call Reset between extracts.
    /// </summary>
    public static class FilenameHelper
    {
        /// <summary>
        /// Compares case-insensitively, like Windows paths. Holds each path as first claimed,
        /// unchanged.
        /// </summary>
        public static readonly HashSet<string> FilesToDownload = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Holds the suffixed paths handed out for duplicates.
        /// </summary>
        public static readonly HashSet<string> FilesModified = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        
        /// <summary>
        /// Replaces each invalid character with "_", then trims spaces around the base name. For
        /// example, "a:b .pdf" becomes "a_b .pdf", then "a_b.pdf". Null or whitespace input gives
        /// "".
        /// </summary>
        public static string GetSafeFilename(string filename)
        {
            if (string.IsNullOrWhiteSpace(filename))
            {
                return string.Empty;
            }

            var invalidChars = Path2.GetInvalidFileNameChars();
            filename = string.Join("_", filename.Split(invalidChars));

            return Path2.GetFileNameWithoutExtension(filename).Trim() + Path2.GetExtension(filename);
        }

        /// <summary>
        /// Expects a rooted path; the root is kept as it is. For example,
        /// "C:\Docs \Plans.\a?b" becomes "C:\Docs\Plans\a_b". Empty segments are dropped, and
        /// trailing dots and spaces are removed.
        /// </summary>
        public static string GetSafePathName(string pathName)
        {
            if (string.IsNullOrWhiteSpace(pathName))
            {
                return string.Empty;
            }

            var invalidChars = Path2.GetInvalidPathChars();
            // Path-invalid characters are replaced before splitting, so the separators survive the
            // split.
            pathName = string.Join("_", pathName.Split(invalidChars));

            var pathRoot = Path2.GetPathRoot(pathName);
            var safePath = pathRoot;
            // The handlers join segments with a backslash, which is not the separator under Mono.
            // Only the segments after the root are added, so a share's server and name stay once.
            foreach (var directory in pathName.Substring(pathRoot.Length).Split(Path2.DirectorySeparatorChar, '\\'))
            {
                if (string.IsNullOrWhiteSpace(directory))
                    continue;

                safePath = Path2.Combine(safePath, GetSafeFilename(directory.Trim().TrimEnd('.')));
            }

            return safePath;
        }
        
        /// <summary>
        /// The first claim of a path returns it unchanged and records it in FilesToDownload. Later
        /// claims, and claims of a path already handed out with a suffix, get "_1", "_2" and so on,
        /// taking the first suffix not yet in FilesModified or FilesToDownload. For
        /// example, "C:\X\Plan.pdf" twice gives "C:\X\Plan.pdf", then "C:\X\Plan_1.pdf".
        /// </summary>
        public static string RenameFileNameIfDuplicate(string directoryName, string outputFileName, out bool isFileNameChanged)
        {
            isFileNameChanged = false;
            directoryName = GetSafePathName(directoryName);
            outputFileName = GetSafeFilename(outputFileName);

            string filePath = Path2.Combine(directoryName, outputFileName);

            // A path is taken when it was claimed as it stands or handed out with a suffix.
            if (FilesToDownload.Contains(filePath) || FilesModified.Contains(filePath))
            {
                directoryName = GetSafePathName(directoryName);
                outputFileName = GetSafeFilename(outputFileName);

                string newfileNameUpdate = Path2.GetFileNameWithoutExtension(outputFileName);
                string newfileExtensionUpdate = Path2.GetExtension(outputFileName);

                int suffix_index = 0;
                do
                {
                    // Pre-increment makes the first candidate "_1".
                    filePath = $"{directoryName}\\{newfileNameUpdate}_{++suffix_index}{newfileExtensionUpdate}";

                    //Fail Safe to avoid any infinte loop
                    if (suffix_index >= 300)
                    {
                        // Reached once "_1" through "_299" are all taken. The "_300" candidate is
                        // never returned.
                        Log.Information("Exceeded the max limit for: {FileName}", filePath);
                        throw new VeldalinException($"Error resolving duplicate files name Directory - {directoryName}, File - {outputFileName} ", HttpStatusCode.InternalServerError);
                    }

                } while (FilesModified.Contains(filePath) || FilesToDownload.Contains(filePath));

                isFileNameChanged = true;
                // Suffixed paths are recorded only here, while FilesToDownload keeps the original
                // path.
                FilesModified.Add(filePath);
            }

            //Add to FilesToDownload hashset, if no modification is required to filePath
            if (!isFileNameChanged)
            {
                FilesToDownload.Add(filePath);
            }

            return filePath;
        }

        /// <summary>
        /// Without clearing, a later extract would treat earlier paths as duplicates.
        /// </summary>
        public static void Reset()  
        {
            FilesToDownload.Clear();
            FilesModified.Clear();
        }


        /// <summary>
        /// projectName must be non-null. For example, ("42 ", " Tower") gives "42 - Tower", and a
        /// blank id gives just "Tower".
        /// </summary>
        public static string GetProjectExtractsDirectory(string projectId, string projectName)
        {
            return GetSafeFilename(string.IsNullOrWhiteSpace(projectId) ? projectName.Trim() : $"{projectId.Trim()} - {projectName.Trim()}");
        }


        /// <summary>
        /// Per-user location under LocalApplicationData.
        /// </summary>
        public static string GetLogFileDirectory()
        {
            var appDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            return Path2.Combine(appDataLocal, "Veldalin Technologies", "Veldalin Extracts", "logs");
        }

        /// <summary>
        /// Shares the per-user folder with the logs.
        /// </summary>
        public static string GetDatabaseFilePath()
        {
            var appDataLocal = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            return Path2.Combine(appDataLocal, "Veldalin Technologies", "Veldalin Extracts", "Extracts.db");
        }

        public static string GetExtractsDirectory()
        {
            // Returns \Documents folder as an expanded string in the local Windows user profile.
            // ex) C:\Users\{user}\Documents\Extracts
            return Path2.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Extracts");
        }
    }
}
