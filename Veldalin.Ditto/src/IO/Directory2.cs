using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Veldalin.Ditto.IO
{
    /// <summary>
    /// Wrappers around System.IO.Directory that add the \\?\ prefix to get past the MAX_PATH limit,
    /// and strip it from returned paths.
    /// </summary>
    public static class Directory2
    {
        #region Methods

        #region CreateDirectory(..)

        /// <summary>
        /// Creates all directories and subdirectories in the specified path unless they already exist.
        /// </summary>
        /// <param name="path">The directory to create.</param>
        /// <returns>An object that represents the directory at <paramref name="path"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException">
        /// The specified path is invalid, such as being on an unmapped drive.
        /// </exception>
        /// <exception cref="System.IO.IOException">A file or directory already exists at <paramref name="path"/>.
        /// <para/>- or -
        /// <para/>The directory specified by <paramref name="path"/> is read-only.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file.
        /// <para/>- or -
        /// <para/>The directory specified by <paramref name="path"/> is a network share.
        /// </exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have code access permission to create the directory.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have code access permission to create the directory.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static DirectoryInfo CreateDirectory(string path)
        {
            // With \\?\ the path is passed through without normalisation, so it has to be absolute
            // and use backslashes; relative paths and '/' are not converted.
            _ValidatePathArgument(path);

            // Like Directory.CreateDirectory, missing parents are created and an existing
            // directory is not an error.
            return Directory.CreateDirectory(LONG_PATH_PREFIX + path);
        }

        #endregion CreateDirectory(..)

        #region Delete(..)

        /// <summary>
        /// Deletes the specified empty directory.
        /// </summary>
        /// <param name="path">The path relative to the current directory, or an absolute path to the empty directory to delete.</param>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> does not exist.</exception>
        /// <exception cref="System.IO.IOException">A file with the same name and location specified by <paramref name="path"/> exists.
        /// <para/>- or -
        /// <para/>The directory is not empty.
        /// <para/>- or -
        /// <para/>The directory is the current working directory.
        /// <para/>- or -
        /// <para/>The directory contains a read-only file.
        /// <para/>- or -
        /// <para/>The directory is being used by another process.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission to delete the directory.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static void Delete(string path)
        {
            _ValidatePathArgument(path);

            // Fails if the directory is not empty; use the recursive overload for that.
            Directory.Delete(LONG_PATH_PREFIX + path);
        }

        /// <summary>
        /// Deletes the specified directory and, if indicated, any subdirectories and files in the directory.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        /// <param name="recursive"><c>true</c> to remove directories, subdirectories, and files in path; otherwise, <c>false</c>.</param>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> does not exist.</exception>
        /// <exception cref="System.IO.IOException">A file with the same name and location specified by <paramref name="path"/> exists.
        /// <para/>- or -
        /// <para/><paramref name="recursive"/> is <c>false</c> and directory
        /// specified by <paramref name="path"/> is not empty.
        /// <para/>- or -
        /// <para/>The directory is the current working directory.
        /// <para/>- or -
        /// <para/>The directory contains a read-only file.-or-
        /// 
        ///     The directory is being used by another process.</exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission to delete the directory.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static void Delete(string path, bool recursive)
        {
            _ValidatePathArgument(path);

            Directory.Delete(LONG_PATH_PREFIX + path, recursive);
        }

        #endregion Delete(..)

        #region Directory Enumeration

        #region EnumerateDirectories(..)

        /// <summary>
        /// Returns an enumerable collection of directory names in a specified path.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <returns>An enumerable collection of directories in the directory specified by <paramref name="path"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateDirectories(string path)
        {
            // The validation only rejects null and empty input; a whitespace-only path reaches
            // Directory and fails there.
            _ValidatePathArgument(path);

            // Every returned path starts with the prefix, so removing LONG_PATH_PREFIX.Length
            // characters gives the caller's form back. Enumeration is lazy, so I/O errors can
            // surface while iterating.
            return Directory.EnumerateDirectories(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of directory names that match a search pattern in a specified path.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in <paramref name="path"/>.
        /// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks),
        /// but doesn't support regular expressions.
        /// </param>
        /// <returns>An enumerable collection of directories that match <paramref name="searchPattern"/> in <paramref name="path"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            // The search pattern is passed on unchecked, so Directory raises the error for a null
            // or invalid pattern.
            return Directory.EnumerateDirectories(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of directory names that match a search pattern in a specified path, 
        /// and optionally searches subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in <paramref name="path"/>.
        /// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks),
        /// but doesn't support regular expressions.
        /// </param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include all subdirectories 
        /// or only the current directory.
        /// </param>
        /// <returns>An enumerable collection of directories that match <paramref name="searchPattern"/> in <paramref name="path"/>, 
        /// and optionally searches subdirectories.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/>.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            // With AllDirectories, every nested result still carries the prefix once, so the same
            // trim applies.
            return Directory.EnumerateDirectories(LONG_PATH_PREFIX + path, searchPattern, searchOption)
                            .Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        #endregion EnumerateDirectories(..)

        #region EnumerateFiles(..)

        /// <summary>
        /// Returns an enumerable collection of file names in a specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <returns>An enumerable collection of the full names (including paths) for the files in the directory specified by <paramref name="path"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// <paramref name="path"/> specified a file.
        /// <para/>- or -
        /// <para/>The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFiles(string path)
        {
            _ValidatePathArgument(path);

            // Returns full file paths without the prefix, in the same form as the path that was
            // given.
            return Directory.EnumerateFiles(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of file names that match a search pattern in a specified path.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the files in <paramref name="path"/>. This parameter can contain a combination of
        /// valid literal and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <returns>An enumerable collection of the full names (including paths) for the files that match <paramref name="searchPattern"/> in <paramref name="path"/>.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// <paramref name="path"/> specified a file.
        /// <para/>- - or - -
        /// <para/>The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            return Directory.EnumerateFiles(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of file names that match a search pattern in a specified path, and optionally searches subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the files in <paramref name="path"/>. This parameter can contain a combination of
        /// valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include all subdirectories or only the current directory.
        /// </param>
        /// <returns>An enumerable collection of the full names (including paths) for the files that match <paramref name="searchPattern"/> in <paramref name="path"/>,
        /// and optionally searches subdirectories.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/>.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// <paramref name="path"/> specified a file.
        /// <para/>- - or - -
        /// <para/>The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            return Directory.EnumerateFiles(LONG_PATH_PREFIX + path, searchPattern, searchOption).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        #endregion EnumerateFiles(..)

        #region EnumerateFileSystemEntries(..)

        /// <summary>
        /// Returns an enumerable collection of file names and directory names in a specified path.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <returns>An enumerable collection of file-system entries in the directory specified by path.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFileSystemEntries(string path)
        {
            _ValidatePathArgument(path);

            return Directory.EnumerateFileSystemEntries(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of file names and directory names that match a search pattern in a 
        /// specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the files and directories in <paramref name="path"/>. This parameter can contain a combination
        /// of valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <returns>An enumerable collection of file-system entries in the directory specified by path.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            return Directory.EnumerateFileSystemEntries(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        /// <summary>
        /// Returns an enumerable collection of file names and directory names that match a search pattern in a specified path, 
        /// and optionally searches subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This directory is case-insensitive.</param>
        /// <param name="searchPattern">The search string to match against the files and directories in <paramref name="path"/>. This parameter can contain a combination of
        /// valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include all subdirectories or only the current directory.
        /// </param>
        /// <returns>An enumerable collection of file-system entries in the directory specified by path and that match the specified search pattern and option.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/>.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static IEnumerable<string> EnumerateFileSystemEntries(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            return Directory.EnumerateFileSystemEntries(LONG_PATH_PREFIX + path, searchPattern, searchOption)
                            .Select(x => x.Substring(LONG_PATH_PREFIX.Length));
        }

        #endregion EnumerateFileSystemEntries(..)

        #endregion Directory Enumeration

        #region Exists(..)

        /// <summary>
        /// Determines whether the given directory exists.
        /// </summary>
        /// <param name="path">The directory to check.</param>
        /// <returns><c>true</c> if the caller has the required permissions and path contains the name of an existing
        /// directory; otherwise, <c>false</c>. This method also returns <c>false</c> if path is null, an invalid path, or a zero-length string.
        /// </returns>
        /// <remarks>Because the function returns false if the caller does not have sufficient permissions to read from the
        /// specified directory or either the directory path or file name, your code cannot assume that the specified directory
        /// does not exist. If your code will create a new directory or file if the specified one does not exist, you should
        /// call an overload of the <see cref="Directory.CreateDirectory"/> method without checking if the directory exists first.
        /// Doing so will ensure that your code is robust even in cases where the caller has read/write access to the directory
        /// but does not have read access to the directory itself.</remarks>
        public static bool Exists(string path)
        {
            // Null or empty input returns false instead of throwing, unlike the other members
            // here.
            if (string.IsNullOrEmpty(path)) return false;

            // False can also mean access was denied, not only that the directory is missing.
            return Directory.Exists(LONG_PATH_PREFIX + path);
        }

        #endregion Exists(..)

        #region GetDirectories(..)

        /// <summary>
        /// Gets the names of subdirectories in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory whose subdirectory names are returned. This directory is case-insensitive.</param>
        /// <returns>An array of the names of subdirectories in path.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        /// <remarks>A subdirectory is considered to be lower in the hierarchy than another directory
        /// if its path contains the path of that directory. For example, the directory D:\bin\tools
        /// is considered to be a subdirectory of D:\bin, but D:\bin\tools\x86 is not 
        /// considered to be a subdirectory of D:\bin.</remarks>
        public static string[] GetDirectories(string path)
        {
            _ValidatePathArgument(path);

            // The array is built eagerly, so every I/O error is raised here and not during later
            // iteration.
            return Directory.GetDirectories(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Gets the names of subdirectories in the specified directory matching a specified search pattern.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see). 
        /// but doesn't support regular expressions.
        /// </param>
        /// <returns>An array of the full names (including paths) of subdirectories in <paramref name="path"/> that match the specified search pattern.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        /// <remarks>A subdirectory is considered to be lower in the hierarchy than another directory
        /// if its path contains the path of that directory. For example, the directory D:\bin\tools
        /// is considered to be a subdirectory of D:\bin, but D:\bin\tools\x86 is not 
        /// considered to be a subdirectory of D:\bin.</remarks>
        public static string[] GetDirectories(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            return Directory.GetDirectories(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Gets the names of subdirectories in the specified directory matching a specified search pattern, 
        /// using a value to determine whether to search subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the names of subdirectories in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see), 
        /// but doesn't support regular expressions.
        /// </param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.
        /// </param>
        /// <returns>An array of the full names (including paths) of subdirectories in <paramref name="path"/> that match the specified search pattern.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/> value.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> refers to a non-existent directory.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        /// <remarks>A subdirectory is considered to be lower in the hierarchy than another directory
        /// if its path contains the path of that directory. For example, the directory D:\bin\tools
        /// is considered to be a subdirectory of D:\bin, but D:\bin\tools\x86 is not 
        /// considered to be a subdirectory of D:\bin.</remarks>
        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            return Directory.GetDirectories(LONG_PATH_PREFIX + path, searchPattern, searchOption).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        #endregion GetDirectories(..)

        #region GetFiles(..)

        /// <summary>
        /// Returns the names of files (including their paths) in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <returns>An array of the full names (including paths) for the files in the specified directory, or an empty array if no files are found.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFiles(string path)
        {
            _ValidatePathArgument(path);

            // Returns an empty array when the directory has no files.
            return Directory.GetFiles(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the files in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see), 
        /// but doesn't support regular expressions.
        /// </param>
        /// <returns>An array of the full names (including paths) for the files in the specified directory that match the specified search pattern, or
        /// an empty array if no files are found.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFiles(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            return Directory.GetFiles(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory, using a value to determine whether to search subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the files in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see), 
        /// but doesn't support regular expressions.
        /// </param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.
        /// </param>
        /// <returns>An array of the full names (including paths) for the files in the specified directory that match the specified search pattern and option,
        /// or an empty array if no files are found.
        /// </returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/> value.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            return Directory.GetFiles(LONG_PATH_PREFIX + path, searchPattern, searchOption).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        #endregion GetFiles(..)

        #region GetFileSystemEntries(..)

        /// <summary>
        /// Returns the names of all files and subdirectories in a specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <returns>An array of file and subdirectory names (including their paths) in the specified directory.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- or -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- or -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFileSystemEntries(string path)
        {
            _ValidatePathArgument(path);

            return Directory.GetFileSystemEntries(LONG_PATH_PREFIX + path).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Returns an array of all the file names and directory names that match a search pattern in a specified path.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the files and directories in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see), 
        /// but doesn't support regular expressions.
        /// </param>
        /// <returns>An array of the names of files and directories that match the specified search pattern 
        /// in the directory specified by path.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFileSystemEntries(string path, string searchPattern)
        {
            _ValidatePathArgument(path);

            return Directory.GetFileSystemEntries(LONG_PATH_PREFIX + path, searchPattern).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        /// <summary>
        /// Gets an array of all the file names and directory names that match a search pattern in a specified path, and searches a subdirectory or all subdirectories 
        /// as specified.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The search string to match against the files and directories in <paramref name="path"/>. This parameter can contain a 
        /// combination of valid literal path and wildcard (* and ?) characters (see), 
        /// but doesn't support regular expressions.
        /// </param>
        /// <param name="searchOption">
        /// One of the enumeration values that specifies whether the search operation should include only the current directory or all subdirectories.
        /// </param>
        /// <returns>An array of file-system entries that match the specified search criteria, or an empty array 
        /// if no files are found.</returns>
        /// <exception cref="System.ArgumentException">
        /// <paramref name="path"/> or <paramref name="searchPattern"/> is a zero-length string, contains only white space, or contains one or more invalid characters.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> refers to a non-file device, such as <c>\\.\COM1\</c>, <c>\\.\LPT1\</c>, etc.
        /// </exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="path"/> or <paramref name="searchPattern"/> is null.</exception>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="searchOption"/> is not a valid <see cref="System.IO.SearchOption"/> value.
        /// </exception>
        /// <exception cref="System.IO.IOException"><paramref name="path"/> is a file name.
        /// <para/>- - or - -
        /// <para/>A network error has occurred.
        /// </exception>
        /// <exception cref="System.IO.DirectoryNotFoundException"><paramref name="path"/> is invalid, such as referring to an unmapped drive.</exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- - or - -
        /// <para/><paramref name="path"/> is a file name.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="path"/> contains a colon (:) that is not part of a volume identifier.</exception>
        public static string[] GetFileSystemEntries(string path, string searchPattern, SearchOption searchOption)
        {
            _ValidatePathArgument(path);

            // Combined results from files and directories, all with the prefix removed.
            return Directory.GetFileSystemEntries(LONG_PATH_PREFIX + path, searchPattern, searchOption).Select(x => x.Substring(LONG_PATH_PREFIX.Length)).ToArray();
        }

        #endregion GetFileSystemEntries(..)

        #region Move(..)

        /// <summary>
        /// Moves a directory and its contents to a new location.
        /// </summary>
        /// <param name="sourceDirName">The path of the directory to move.</param>
        /// <param name="destDirName">The path to the new location for <paramref name="sourceDirName"/>. This cannot be the path to 
        /// an existing directory or file.</param>
        /// <exception cref="System.ArgumentException">Parameters are not valid.</exception>
        /// <exception cref="System.ArgumentNullException"><paramref name="sourceDirName"/> or <paramref name="destDirName"/> is null.</exception>
        /// <exception cref="System.IO.IOException"><paramref name="destDirName"/> already exists as a directory or file.
        /// <para/>- or -
        /// <para/>An I/O error has occurred (for example, the source and destination directories have the same name, or the destination 
        /// drive is the same as the source drive).
        /// </exception>
        /// <exception cref="System.Security.SecurityException">
        /// The caller does not have the required permission.
        /// </exception>
        /// <exception cref="System.UnauthorizedAccessException">
        /// The caller does not have the required permission.
        /// <para/>- or -
        /// <para/><paramref name="sourceDirName"/> is a file, not a directory.
        /// </exception>
        /// <exception cref="System.NotSupportedException"><paramref name="sourceDirName"/> or <paramref name="destDirName"/> contains a colon (:)
        /// that is not part of a volume identifier (for example, "c:\").
        /// </exception>
        public static void Move(string sourceDirName, string destDirName)
        {
            // Both names must be non-null and non-empty.
            _ValidateMoveArguments(sourceDirName, destDirName);

            // Identical strings mean there is nothing to move, so the call returns without
            // touching the disk.
            if (sourceDirName == destDirName)
                return;

            // If the source is gone and the destination exists, the move is taken as already done
            // and the call returns without error. This makes a repeated call harmless.
            if (!Directory2.Exists(sourceDirName))
            {
                if (Directory2.Exists(destDirName))
                    return;
            }

            #region extra special case-sensitive logic

            // Names that differ only in case point to the same directory on a case-insensitive
            // volume, so this rename is handled by MoveFile.
            if (string.Equals(sourceDirName, destDirName, StringComparison.CurrentCultureIgnoreCase))
            {
                // A rename that only changes the case of the name is done through MoveFile directly.
                //

                if (!Kernel.MoveFile(LONG_PATH_PREFIX + sourceDirName, LONG_PATH_PREFIX + destDirName))
                    throw new Win32Exception(Marshal.GetHRForLastWin32Error());

                // Refresh reloads cached DirectoryInfo state for the new name.
                new DirectoryInfo(destDirName).Refresh();

                return;
            }

            #endregion extra special case-sensitive logic


            // The general case. The destination must not already exist.
            Directory.Move(LONG_PATH_PREFIX + sourceDirName, LONG_PATH_PREFIX + destDirName);
        }

        #endregion Move(..)

        #endregion Methods

        #region Helper
        /// <summary>
        /// Rejects only null and zero-length paths; the message mentions whitespace, but whitespace
        /// is not checked here.
        /// </summary>
        private static void _ValidatePathArgument(string path)
        {
            if (path == null)
                throw new ArgumentNullException(nameof(path));

            if (path.Length == 0)
                throw new ArgumentException(@"Path cannot be the empty string or all whitespace");
        }

        private static void _ValidateMoveArguments(string sourceDirName, string destDirName)
        {
            if (sourceDirName == null)
                throw new ArgumentNullException(nameof(sourceDirName));

            if (sourceDirName.Length == 0)
                throw new ArgumentException(@"Empty file name is not legal." + @"Parameter name: sourceDirName");

            if (destDirName == null)
                throw new ArgumentNullException(nameof(destDirName));

            if (destDirName.Length == 0)
                throw new ArgumentException(@"Empty file name is not legal." + @"Parameter name: destDirName");
        }

        /// <summary>
        /// The Win32 prefix that turns off path parsing and the MAX_PATH limit for the call.
        /// </summary>
        private static readonly string LONG_PATH_PREFIX = Veldalin.Ditto.Helpers.Constants.LongPathPrefix;

        private static class Kernel
        {
            #region Methods

            /// <summary>
            /// SetLastError lets GetHRForLastWin32Error read the failure code. CharSet.Unicode
            /// selects the wide-character API, which accepts \\?\ paths.
            /// </summary>
            [DllImport(@"kernel32", SetLastError = true, CharSet = CharSet.Unicode)]
            public static extern bool MoveFile(string lpExistingFileName, string lpNewFileName);

            #endregion Methods
        }

        #endregion Helper
    }
}
