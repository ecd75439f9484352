/*
 * Replaces the installed service executable with the one staged in the temp Quarivel folder, but
 * only for machine installs and only when the staged assembly version is equal to or higher than
 * the installed one. Consume stops the service through its own executable and waits for the
 * Stopped status. It then overwrites the file with IO retries and starts the service again through
 * the executable, without waiting for Running. GetMessage only describes these steps for the log;
 * the version check and the copy happen in Consume.
 */
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System;
using System.IO;
using System.Reflection;
using System.ServiceProcess;

namespace Quarivel.Updater.Operations
{
    public class CompareAndUpdateServiceOperation : Operation<PerformUpdateQuarivelState>
    {
        private static readonly TimeSpan ServiceStopTimeout = TimeSpan.FromMinutes(1);

        public override PerformUpdateQuarivelState Consume(PerformUpdateQuarivelState state)
        {
            var sourceServiceFilePath = _TempServiceFilePath(state);

            var sourceVersion = _GetExeVersion(sourceServiceFilePath);

            var destinationVersion = _GetExeVersion(state.InstalledQuarivelServiceFilePath);

            if (sourceVersion >= destinationVersion)
            {
                // Stop the service
                using (var stopProcess = ProcessHelper.StartWithNoWindow(state.InstalledQuarivelServiceFilePath, "stop"))
                {
                    // A null process from the helper is tolerated; the status wait below still
                    // holds back the copy until the service reports Stopped.
                    stopProcess?.WaitForExit();
                }
                
                // Wait for the service to be stopped
                using (var serviceController = new ServiceController(state.ServiceName))
                {
                    // The file must not be locked when it is copied. A service that is not
                    // Stopped within the timeout fails the update instead of blocking it forever.
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, ServiceStopTimeout);
                }

                // Replace the service with the new one
                Retries.IO.Execute(() => File.Copy(sourceServiceFilePath, state.InstalledQuarivelServiceFilePath, true));

                // Start the service
                using (var startProcess = ProcessHelper.StartWithNoWindow(state.InstalledQuarivelServiceFilePath, "start"))
                {
                    // Only the exit of the start command is awaited; its exit code is not read.
                    startProcess?.WaitForExit();
                }

                // Don't wait for the service to be started

            }

            return state;
        }

        public override string GetMessage(PerformUpdateQuarivelState state)
        {
            var sourceServiceFilePath = _TempServiceFilePath(state);

            return "Performing the following:\r\n" +
                "1. Compare file versions\r\n" +
                $"- SourceFilePath:       {sourceServiceFilePath}\r\n" +
                $"- DestionationFilePath: {state.InstalledQuarivelServiceFilePath}\r\n" +
                "\r\n" +
                "Perform the following if SourceFilePath >= DestinationFilePath:\r\n" +
                "\r\n" +
                "1. Stop the service\r\n" +
                $"- {state.InstalledQuarivelServiceFilePath}\r\n" +
                "\r\n" +
                "2. Replace the service\r\n" +
                $"- SourceFilePath:       {sourceServiceFilePath}\r\n" +
                $"- DestionationFilePath: {state.InstalledQuarivelServiceFilePath}\r\n" +
                "\r\n" +
                "3. Starting the service\r\n" +
                $"- {state.InstalledQuarivelServiceFilePath}";
        }

        public override bool ShouldBeSkipped(PerformUpdateQuarivelState state)
        {
            // Returns true, meaning skip, for every install type other than Machine.
            return !state.IsMachineInstall;
        }

        public override string GetSkipMessage(PerformUpdateQuarivelState state)
        {
            return "Skipping because this is not a machine install.";
        }

        /// <summary>
        /// Matches where ExtractQuarivelFiles puts the service for machine installs.
        /// </summary>
        private static string _TempServiceFilePath(PerformUpdateQuarivelState state)
        {
            return Path.Combine(state.TempQuarivelDirectoryPath, state.Product + Constants.ServiceExe);
        }

        private Version _GetExeVersion(string filePath)
        {
            var fileBytes = File.ReadAllBytes(filePath);

            // The version comes from the assembly name metadata, not from a Win32 file version
            // resource. The assembly is loaded from the bytes already read rather than from the
            // path. A file that is not a managed assembly makes Assembly.Load throw.
            return Assembly.Load(fileBytes).GetName().Version;
        }
    }
}
