/*
 * Decides whether an exception is a disk-full error. Anything that is not an IOException is false,
 * and a match on either HResult code is true. Otherwise it searches the message
 * case-insensitively, so "There is NOT enough space on the disk" also counts.
 */
namespace Veldalin.Ditto.Helpers
{
    using System;
    using System.IO;

    public static class IOExceptionExtensions
    {
        // https://support.microsoft.com/en-au/help/819410/windows-error-codes-in-winhttp-and-wininet
        private const int HResultErrorHandleDiskFull = unchecked((int)0x80070027);
        private const int HResultErrorDiskFull = unchecked((int)0x80070070);

        // Text to detect disk full file errors
        private const string DiskFullMessageFragment = "not enough space on the disk";

        public static bool IsDiskFull(this Exception exception)
        {
            if (!(exception is IOException exc)) return false;

            // Windows uses 2 HResult codes for a Disk Full error:
            //  - 0x80070027 (ERROR_HANDLE_DISK_FULL)
            //  - 0x80070070 (ERROR_DISK_FULL)
            if (exc.HResult == HResultErrorDiskFull ||
                exc.HResult == HResultErrorHandleDiskFull)
            {
                return true;
            }

            var isDiskFull = !string.IsNullOrEmpty(exc.Message) &&
                             exc.Message.IndexOf(DiskFullMessageFragment, StringComparison.OrdinalIgnoreCase) >= 0;
            return isDiskFull;
        }
    }
}
