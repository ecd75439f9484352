/*
 * Installs the WebView2 runtime when it is missing. It counts as present when either the
 * machine-wide or the per-user EdgeUpdate registry key has a non-empty pv value. Otherwise Install
 * downloads the bootstrapper to the temp folder, runs it silently, waits for it to exit and
 * deletes it. Download, registry and process errors are not caught here and reach the caller.
 */
using System.Diagnostics;
using Microsoft.Win32;
using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Helpers
{
    public static class WebView2Installer
    {
        public static void Install()
        {
            if (LocalMachineWebView2Exists() || CurrentUserWebView2Exists())
                return;

            var installerPath = GetTempInstallerPath();

            // Any installer left at the temp path is removed first, so the download writes a fresh
            // file.
            if (File2.Exists(installerPath))
                File2.Delete(installerPath);

            DownloadInstaller(installerPath);

            if (File2.Exists(installerPath))
            {
                RunInstaller(installerPath);

                File2.Delete(installerPath);
            }
        }

        private static void DownloadInstaller(string installerPath)
        {
            using (var client = new System.Net.WebClient())
            {
                client.DownloadFile("https://go.microsoft.com/fwlink/p/?LinkId=2124703", installerPath);
            }
        }

        private static bool LocalMachineWebView2Exists()
        {
            // The 64-bit registry view is opened explicitly so that the WOW6432Node path resolves
            // the same way whether the process is 32-bit or 64-bit.
            using (RegistryKey hklm = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (RegistryKey key = hklm.OpenSubKey(@"SOFTWARE\WOW6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"))
            {
                var result = key?.GetValue("pv");
                // A missing key gives null through key?, and a pv value that is missing, empty or
                // not a string also counts as absent.
                return !string.IsNullOrEmpty(result as string);
            }
        }

        private static bool CurrentUserWebView2Exists()
        {
            using (RegistryKey hkcu = RegistryKey.OpenBaseKey(RegistryHive.CurrentUser, RegistryView.Registry64))
            using (RegistryKey key = hkcu.OpenSubKey(@"SOFTWARE\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"))
            {
                var result = key?.GetValue("pv");
                return !string.IsNullOrEmpty(result as string);
            }
        }

        private static string GetTempInstallerPath()
        {
            return Path2.Combine(Path2.GetTempPath(), "MicrosoftEdgeWebview2Setup.exe");
        }

        private static void RunInstaller(string installerPath)
        {
            // UseShellExecute set to false starts the executable directly. WaitForExit blocks the
            // calling thread until setup finishes, so Install returns only after the installer has
            // exited.
            Process.Start(new ProcessStartInfo
            {
                FileName = installerPath,
                Arguments = "/silent /install",
                UseShellExecute = false
            }).WaitForExit();
        }
    }
}
