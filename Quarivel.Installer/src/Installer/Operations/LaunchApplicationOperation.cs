/*
 * Starts the installed app once with the firstrun argument, after its validator confirms the exe
 * exists. The path joins the install directory, the app version folder and the app name plus .exe,
 * and Process.Start returns without waiting for the app.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;

namespace Quarivel.Installer.Operations
{
    public class LaunchApplicationOperation<TState> : Operation<TState> where TState : InstallerState
    {
        /// <summary>
        /// Validates the same path that Consume launches.
        /// </summary>
        private static readonly IStateValidator<TState>[] _validators = new IStateValidator<TState>[] { new FilesExistStateValidator<TState>(st => _GetProductExeFilePath(st)) };

        protected override IEnumerable<IStateValidator<TState>> Validators { get { return _validators; } }

        public override TState Consume(TState state)
        {
            // The literal matches Constants.FirstRunVerb.
            Process.Start(_GetProductExeFilePath(state), "firstrun");
            return state;
        }
        
        public override string GetMessage(TState state) => $"Starting {_GetProductExeFilePath(state)}";

        private static string _GetProductExeFilePath(TState state)
        {
            return Path.Combine(state.GetInstallDirPath(), state.GetAppVersionFolderPath(), state.GetAppName() + ".exe");
        }
    }
}
