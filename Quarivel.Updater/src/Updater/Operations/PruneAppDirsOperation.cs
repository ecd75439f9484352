/*
 * Deletes the app directories under the install directory that PruningHelper judges prunable, and
 * describes them by asking PruningHelper for the same set.
 */
using System.Collections.Generic;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Updates.Helpers;

namespace Quarivel.Updater.Operations
{
    internal class PruneAppDirsOperation : Operation<PerformUpdateAppState>
    {
        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            PruningHelper.PruneAppDirs(state.InstallDirectoryPath);

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            const string descriptor = "Deleting the following directories:";
            // Computed separately from Consume, so the list reflects the disk at the moment the
            // message is built.
            IEnumerable<string> prunableDirs = PruningHelper.GetPruneableAppDirs(state.InstallDirectoryPath);
            return StringsHelper.GetList(descriptor, prunableDirs);
        }
    }
}
