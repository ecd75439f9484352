/*
 * After an app update, logs which directory will be searched, then alerts the Quarivel-aware
 * executables in the install directory with the update verb.
 */
using System;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Logging;
using Quarivel.Shared.Operations;

namespace Quarivel.Updater.Operations
{
    internal class NotifyQuarivelAwarePostUpdateOperation : QuarivelAwareOperation<PerformUpdateAppState>
    {
        public override String GetVerb()
        {
            // Same text as Constants.UpdateVerb.
            return "update";
        }

        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            // Writes the same message to both the per-install log and the system log before the
            // alert.
            AnytimeLogger.Log(new[] {state.LocalLogFilePath, state.SystemLogFilePath}, _GetAnytimeLoggerMessage(state));

            QuarivelAware.AlertAwareExecutablesNonBlocking(state.InstallDirectoryPath, GetVerb());

            return state;
        }

        private static string _GetAnytimeLoggerMessage(PerformUpdateAppState state)
        {
            return StringsHelper.GetList("Trying to find latest bobatcat aware executables from the following directories:", new[] {state.InstallDirectoryPath});
        }
    }
}
