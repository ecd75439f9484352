/*
 * Detects an existing installation by probing the local install directory and then the machine
 * install directory. A directory counts only if it exists, contains files and holds every name in
 * _executables. Consume stores the first such directory in state.InstalledDirPath, or null when
 * none qualifies, and Program uses that value to choose the error window.
 */
using Quarivel.Installer.States;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Logging;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Quarivel.Installer.Operations
{
    public class CheckInstallationOperation : Operation<CheckInstallationState>
    {
        private static readonly IEnumerable<string> _executables = new[]
        {
            Constants.UninstallerExe,
            Constants.UpdaterExe,
            Constants.Config
        };

        public override CheckInstallationState Consume(CheckInstallationState state)
        {
            // FirstOrDefault stops the lazy query at the first match, so a local install takes
            // priority and the machine directory is then not probed.
            state.InstalledDirPath = CheckInstallationDirectories(state).FirstOrDefault();
            return state;
        }

        public override string GetMessage(CheckInstallationState state)
        {
            return StringsHelper.GetList("Checking for current installations in the following directories:", state.GetPotentialInstallPaths());
        }

        public IEnumerable<string> CheckInstallationDirectories(CheckInstallationState state)
        {
            AnytimeLogger.Log(state.LogFilePaths, StringsHelper.GetList("Check for installation executables: ", _executables));

            // The existence check comes first, so GetFiles is never called on a missing directory,
            // where it would throw.
            return state.GetPotentialInstallPaths()
                    .Where(_IsNonEmptyDirectory)
                    .Where(_ContainsExistingExecutables);
        }

        private bool _ContainsExistingExecutables(string dirPath)
        {
            return _executables.All(executableName =>
                Directory.GetFiles(dirPath).Contains(executableName, new FilePathNameComparer())
            );
        }

        private bool _IsNonEmptyDirectory(string dirPath)
        {
            return Directory.Exists(dirPath) && Directory.GetFiles(dirPath).Any();
        }
    }
}
