/*
 * Creates the install root, its packages folder and the version folder for the staged package, and
 * reports the same three paths as its message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Quarivel.Installer.States;
using Quarivel.Shared.Operations;

namespace Quarivel.Installer.Operations
{
    public class CreateDirectoriesOperation<TState> : Operation<TState> where TState : InstallerState
    {
        public override TState Consume(TState state)
        {
            foreach (var path in _GetDirectories(state))
            {
                // Creates any missing parents and does nothing for a folder that already exists,
                // so running this again has no further effect.
                Directory.CreateDirectory(path);
            }

            return state;
        }

        public override string GetMessage(TState state)
        {
            IEnumerable<string> message = _GetDirectories(state).Select(path => $"Creating directory {path}");
            return string.Join(Environment.NewLine, message);
        }

        private static IEnumerable<string> _GetDirectories(TState state)
        {
            // Builds a fresh array on each call, so Consume and GetMessage each recompute the
            // paths.
            return new []
            {
                state.GetInstallDirPath(),
                // This is where we will download packages (nupkg files).
                state.GetInstallPkgDirPath(), 
                // This is the version specific directory where the app is installed (e.g. "app-1.2.0.5").
                state.GetAppVersionFolderPath()
            };
        }
    }
}
