using System.Runtime.InteropServices;

namespace Veldalin.Ditto.Helpers
{
    /// <summary>
    /// kernel32 calls: keeps the machine awake while an extract runs.
    /// </summary>
    internal static class KernelNativeMethods
    {
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        internal static extern ExecutionState SetThreadExecutionState(ExecutionState esFlags);
    }

    /// <summary>
    /// user32 calls: brings the window of an already running instance to the front.
    /// </summary>
    internal static class UserNativeMethods
    {
        internal const int SW_RESTORE = 9;

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool SetForegroundWindow(int hWnd);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ShowWindow(int hWnd, int nCmdShow);
    }
}
