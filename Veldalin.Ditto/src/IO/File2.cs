/*
 * Wraps System.IO.File so that the caller's path gets Constants.LongPathPrefix added in front,
 * which is the Windows long-path prefix or empty elsewhere. Most methods first reject null or
 * empty path arguments. Callers pass ordinary paths; the prefix is added inside each method and
 * never handed back. GetLength is different: it opens the file and asks ntdll's
 * NtQueryInformationFile for its standard information, using the private enum and structs declared
 * at the end of the class.
 */
namespace Veldalin.Ditto.IO
{
    using System;
    using System.IO;

    public static class File2
    {
        /// <summary>
        /// Read once from Constants when the type initializes; every method puts it directly in
        /// front of the caller's path.
        /// </summary>
        private static readonly string LONG_PATH_PREFIX = Veldalin.Ditto.Helpers.Constants.LongPathPrefix;

        public static void AppendAllText(string path, string contents)
        {
            _ValidatePathArgument(path);
            File.AppendAllText(LONG_PATH_PREFIX + path, contents);
        }

        public static void Copy(string sourceFileName, string destFileName)
        {
            _ValidateTwoArguments(sourceFileName, destFileName);
            File.Copy(LONG_PATH_PREFIX + sourceFileName, LONG_PATH_PREFIX + destFileName);
        }

        public static void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            _ValidateTwoArguments(sourceFileName, destFileName);
            File.Copy(LONG_PATH_PREFIX + sourceFileName, LONG_PATH_PREFIX + destFileName, overwrite);
        }

        public static FileStream Create(string path)
        {
            _ValidatePathArgument(path);
            return File.Create(LONG_PATH_PREFIX + path);
        }

        /// <summary>
        /// Clearing the attributes first lets a read-only file be deleted, which File.Delete
        /// otherwise refuses. The Exists check keeps SetAttributes from throwing on a missing file,
        /// and File.Delete does nothing when the file is absent.
        /// </summary>
        public static void Delete(string path)
        {
            _ValidatePathArgument(path);

            if (Exists(path))
            {
                SetAttributes(path, FileAttributes.Normal);
            }

            File.Delete(LONG_PATH_PREFIX + path);
        }

        /// <summary>
        /// Unlike the other methods, there is no argument check. A null path concatenates to the
        /// prefix alone, and the result is whatever File.Exists gives for that string.
        /// </summary>
        public static bool Exists(string path)
        {
            return File.Exists(LONG_PATH_PREFIX + path);
        }

        public static FileAttributes GetAttributes(string path)
        {
            _ValidatePathArgument(path);
            return File.GetAttributes(LONG_PATH_PREFIX + path);
        }

        public static DateTime GetLastAccessTimeUtc(string path)
        {
            _ValidatePathArgument(path);
            return File.GetLastAccessTimeUtc(LONG_PATH_PREFIX + path);
        }

        public static DateTime GetLastWriteTime(string path)
        {
            _ValidatePathArgument(path);
            return File.GetLastWriteTime(LONG_PATH_PREFIX + path);
        }

        public static DateTime GetLastWriteTimeUtc(string path)
        {
            _ValidatePathArgument(path);
            return File.GetLastWriteTimeUtc(LONG_PATH_PREFIX + path);
        }

        /// <summary>
        /// Takes the length from an open handle instead of a FileInfo lookup. FileShare.ReadWrite
        /// lets the file be opened while another process is reading or writing it.
        /// </summary>
        public static long GetLength(string path)
        {
            _ValidatePathArgument(path);

            using (var stream = Open(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                IO_STATUS_BLOCK ioStatus = default(IO_STATUS_BLOCK);
                // The buffer size comes from the managed layout of FILE_STANDARD_INFORMATION,
                // which the native call fills and PtrToStructure reads back.
                var structSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(typeof(FILE_STANDARD_INFORMATION));
                IntPtr ptrStructBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(FILE_STANDARD_INFORMATION)));
                try
                {
                    // Passing the handle as a SafeHandle keeps it alive for the length of the
                    // native call.
                    NtQueryInformationFile(stream.SafeFileHandle, ref ioStatus, ptrStructBuffer, structSize, FILE_INFORMATION_CLASS.FileStandardInformation);

                    var fileInfo = System.Runtime.InteropServices.Marshal.PtrToStructure<FILE_STANDARD_INFORMATION>(ptrStructBuffer);
                    // EndOfFile is the file's logical size in bytes, as opposed to AllocationSize,
                    // which is the space reserved on disk.
                    return fileInfo.EndOfFile;
                }
                finally
                {
                    // Frees the unmanaged buffer on both the normal return and any exception. The
                    // using block closes the stream afterwards.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptrStructBuffer);
                }
            }
        }

        public static void Move(string sourceFileName, string destFileName)
        {
            _ValidateTwoArguments(sourceFileName, destFileName);
            File.Move(LONG_PATH_PREFIX + sourceFileName, LONG_PATH_PREFIX + destFileName);
        }

        public static FileStream Open(string path, FileMode mode)
        {
            _ValidatePathArgument(path);
            return File.Open(LONG_PATH_PREFIX + path, mode);
        }

        public static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            _ValidatePathArgument(path);
            return File.Open(LONG_PATH_PREFIX + path, mode, access);
        }

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            _ValidatePathArgument(path);
            return File.Open(LONG_PATH_PREFIX + path, mode, access, share);
        }

        public static string ReadAllText(string path)
        {
            _ValidatePathArgument(path);
            return File.ReadAllText(LONG_PATH_PREFIX + path);
        }

        /// <summary>
        /// A null backup name makes File.Replace keep no copy of the replaced file, and both files
        /// must already exist.
        /// </summary>
        public static void Replace(string sourceFileName, string destinationFileName)
        {
            _ValidateTwoArguments(sourceFileName, destinationFileName);
            File.Replace((LONG_PATH_PREFIX + sourceFileName), (LONG_PATH_PREFIX + destinationFileName), null);
        }

        /// <summary>
        /// Only the source and destination are validated; the backup name just gets the prefix like
        /// the other two.
        /// </summary>
        public static void Replace(string sourceFileName, string destinationFileName, string destinationBackupFileName)
        {
            _ValidateTwoArguments(sourceFileName, destinationFileName);
            File.Replace((LONG_PATH_PREFIX + sourceFileName), (LONG_PATH_PREFIX + destinationFileName), (LONG_PATH_PREFIX + destinationBackupFileName));
        }

        public static void SetAttributes(string path, FileAttributes attributes)
        {
            _ValidatePathArgument(path);
            File.SetAttributes(LONG_PATH_PREFIX + path, attributes);
        }

        public static void SetLastWriteTimeUtc(string path, DateTime lastAccessTimeUtc)
        {
            _ValidatePathArgument(path);
            File.SetLastWriteTimeUtc(LONG_PATH_PREFIX + path, lastAccessTimeUtc);
        }

        public static void WriteAllText(string path, string contents)
        {
            _ValidatePathArgument(path);
            File.WriteAllText(LONG_PATH_PREFIX + path, contents);
        }

        /// <summary>
        /// Shared precondition for single-path methods. Null raises ArgumentNullException and a
        /// zero-length string raises ArgumentException; any other string, including whitespace,
        /// goes on to the File call.
        /// </summary>
        private static void _ValidatePathArgument(string path)
        {
            if (path == null) throw new ArgumentNullException("path");
            if (path.Length == 0) throw new ArgumentException("Path cannot be the empty string or all whitespace");
        }

        /// <summary>
        /// Checks the source before the destination, so when both are null the error names the
        /// source.
        /// </summary>
        private static void _ValidateTwoArguments(string sourceFileName, string destFileName)
        {
            if (sourceFileName == null) throw new ArgumentNullException("sourceFileName");
            if (sourceFileName.Length == 0) throw new ArgumentException("Empty file name is not legal.Parameter name: sourceFileName");
            if (destFileName == null) throw new ArgumentNullException("destFileName");
            if (destFileName.Length == 0) throw new ArgumentException("Empty file name is not legal.Parameter name: destFileName");
        }

        // https://docs.microsoft.com/en-us/windows-hardware/drivers/ddi/ntddk/ne-ntddk-_file_information_class
        private enum FILE_INFORMATION_CLASS : Int32
        {
            /// <summary>
            /// Values count up from 1 in declaration order. Only FileStandardInformation, which
            /// works out to 5, is used by GetLength.
            /// </summary>
            FileDirectoryInformation = 1,
            FileFullDirectoryInformation,
            FileBothDirectoryInformation,
            FileBasicInformation,
            FileStandardInformation,
            FileInternalInformation,
            FileEaInformation,
            FileAccessInformation,
            FileNameInformation,
            FileRenameInformation,
            FileLinkInformation,
            FileNamesInformation,
            FileDispositionInformation,
            FilePositionInformation,
            FileFullEaInformation,
            FileModeInformation,
            FileAlignmentInformation,
            FileAllInformation,
            FileAllocationInformation,
            FileEndOfFileInformation,
            FileAlternateNameInformation,
            FileStreamInformation,
            FilePipeInformation,
            FilePipeLocalInformation,
            FilePipeRemoteInformation,
            FileMailslotQueryInformation,
            FileMailslotSetInformation,
            FileCompressionInformation,
            FileObjectIdInformation,
            FileCompletionInformation,
            FileMoveClusterInformation,
            FileQuotaInformation,
            FileReparsePointInformation,
            FileNetworkOpenInformation,
            FileAttributeTagInformation,
            FileTrackingInformation,
            FileIdBothDirectoryInformation,
            FileIdFullDirectoryInformation,
            FileValidDataLengthInformation,
            FileShortNameInformation,
            /// <summary>
            /// Explicit value because the numbering jumps here; without it this member would be 41.
            /// </summary>
            FileHardLinkInformation = 46
        }

        // https://docs.microsoft.com/en-us/openspecs/windows_protocols/ms-fsa/d3dce49a-e158-4aea-8374-42f994de9418
        [System.Runtime.InteropServices.DllImport("ntdll.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true)]
        private static extern IntPtr NtQueryInformationFile(System.Runtime.InteropServices.SafeHandle fileHandle, ref IO_STATUS_BLOCK IoStatusBlock, IntPtr pInfoBlock, uint length, FILE_INFORMATION_CLASS fileInformation);

        // https://docs.microsoft.com/en-us/openspecs/windows_protocols/ms-fsa/e3ce1d47-6931-490c-8fbf-2ef491dea2eb
        private struct IO_STATUS_BLOCK
        {
            /// <summary>
            /// Never read. The struct only gives the native call somewhere to write its completion
            /// status and byte count.
            /// </summary>
            uint status;
            ulong information;
        }

        // https://docs.microsoft.com/en-us/openspecs/windows_protocols/ms-fscc/4718fc40-e539-4014-8e33-b675af74e3e1
        private struct FILE_STANDARD_INFORMATION
        {
            /// <summary>
            /// Field order sets the layout that PtrToStructure reads, so EndOfFile comes from the
            /// offset right after AllocationSize. Reordering these fields changes the value
            /// GetLength returns.
            /// </summary>
            public readonly long AllocationSize;
            public readonly long EndOfFile;
            public readonly ulong NumberOfLinks;
            public readonly bool DeletePending;
            public readonly bool Directory;
        }
    }

    /// <summary>
    /// Wraps an inner exception with a message. The class also carries a static Open that puts the
    /// prefix on the path itself rather than going through File2.
    /// </summary>
    public class SourceAndDestinationNotFoundException : Exception
    {
        public SourceAndDestinationNotFoundException(string message, Exception inner) : base(message, inner)
        {
        }

        public static FileStream Open(string path, FileMode mode, FileAccess access, FileShare share)
        {
            return File.Open(@"\\?\" + path, mode, access, share);
        }
    }
}
