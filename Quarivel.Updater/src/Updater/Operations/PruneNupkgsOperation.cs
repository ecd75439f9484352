/*
 * Deletes the package files in the packages directory that PruningHelper judges prunable, and
 * describes them by asking PruningHelper for the same set.
 */
using System.Collections.Generic;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Updates.Helpers;

namespace Quarivel.Updater.Operations
{
    internal class PruneNupkgsOperation : Operation<PerformUpdateAppState>
    {
        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            PruningHelper.PruneNupkgs(state.PackagesDirectoryPath);

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            const string descriptor = "Deleting the following files:";
            // Computed separately from Consume, so the list reflects the disk at the moment the
            // message is built.
            IEnumerable<string> prunableNupkgFiles = PruningHelper.GetPruneableNupkgFiles(state.PackagesDirectoryPath);
            return StringsHelper.GetList(descriptor, prunableNupkgFiles);
        }
    }
}
