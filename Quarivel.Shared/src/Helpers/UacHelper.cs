using System;
using System.Security.Principal;

namespace Quarivel.Shared.Helpers
{
    public static class UacHelper
    {
        /// <summary>
        /// True when the process runs on Windows with an administrator token (UAC elevated). There is no UAC
        /// elsewhere, so it is false there.
        /// </summary>
        public static bool IsProcessElevated =>
            Environment.OSVersion.Platform == PlatformID.Win32NT &&
            new WindowsPrincipal(WindowsIdentity.GetCurrent()).IsInRole(WindowsBuiltInRole.Administrator);
    }
}
