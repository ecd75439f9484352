/*
 * Refreshes the uninstall registry entry after an update so its display icon and version point at
 * the latest release.
 */
using System.Collections.Generic;
using System.Linq;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;

namespace Quarivel.Updater.Operations
{
    public class UpdateUninstallRegistryOperation : Operation<PerformUpdateAppState>
    {
        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            // SetValues receives both values in one call under UninstallRegistryPath.
            state.RegistryHelper.SetValues(state.UninstallRegistryPath, _UninstallRegistryValues(state));

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            const string descriptor = "Updating the following uninstall registry key values:";

            IEnumerable<string> items =
                _UninstallRegistryValues(state)
                    .Select(kvp => string.Format("Updating key: {0} with value: {1}", kvp.Key, kvp.Value));

            return StringsHelper.GetList(descriptor, items);
        }

        private static IDictionary<string, object> _UninstallRegistryValues(PerformUpdateAppState state)
        {
            // A new dictionary per call keeps the logged and written values identical while state
            // is unchanged. Releases.Latest must be set, or reading Version throws.
            return new Dictionary<string, object>()
            {
                {"DisplayIcon", state.LatestIconFilePath},
                {"DisplayVersion", state.Releases.Latest.Version}
            };
        }
    }
}
