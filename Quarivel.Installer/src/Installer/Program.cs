/*
 * Entry point. It checks for an existing install and shows the error window if one is found.
 * Otherwise it shows the splash window and runs the machine or the local installer depending on
 * whether the process is elevated.
 */
using Quarivel.Installer.Operators;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using System;

namespace Quarivel.Installer
{
    class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                BugsnagHelper.Initialize();

                // Sets TLS 1.2 process-wide before any later network call.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                var state = new CheckInstallationOperator().Operate();

                if (!string.IsNullOrWhiteSpace(state.InstalledDirPath))
                {
                    Installation.ShowErrorWindow(state);
                }
                else
                {
                    Installation.ShowInstallationWindow();

                    if (UacHelper.IsProcessElevated)
                    {
                        new MachineInstallerOperator().Operate();
                    }
                    else
                    {
                        new LocalInstallerOperator().Operate();
                    }

                    // Ends the process, including the splash window's foreground thread, which
                    // would otherwise keep it running.
                    Environment.Exit(0);
                }
            }
            catch (Exception e)
            {
                // Only exceptions thrown on this thread land here; exceptions on the window
                // threads are not caught.
                BugsnagHelper.Error(e);
            }
        }
    }
}
