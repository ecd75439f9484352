/*
 * Writes the product's uninstall entry to the registry path the state supplies: seven string
 * values built from the state plus three fixed numbers. Consume and GetMessage build the same map,
 * so the logged text lists what is written, except that InstallDate is read again at each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Quarivel.Installer.States;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Helpers;

namespace Quarivel.Installer.Operations
{
    public class AddUninstallRegistryOperation<TState> : Operation<TState> where TState : InstallerState
    {
        /// <summary>
        /// Order matters: _MapUninstallKeyValues pairs these with _GetUninstallStrings by position,
        /// so both lists must be edited together.
        /// </summary>
        private readonly string[] _uninstallKeys = new []
        {
            "DisplayName",
            "InstallDate",
            "InstallLocation",
            "Publisher",
            "UninstallString",
            "DisplayIcon",
            "DisplayVersion"
        };

        /// <summary>
        /// Merged after the string values; a name repeated in both would make the second
        /// ToDictionary throw.
        /// </summary>
        private readonly IDictionary<string, object> _uninstallDWords = new Dictionary<string, object>() {
            {"NoModify", 1},
            {"NoRepair", 1},
            {"Language", 1033}
        };

        public override TState Consume(TState state)
        {
            state.RegistryHelper.SetValues(state.GetUninstallRegistryPath(), _MapUninstallKeyValues(_GetUninstallStrings(state)));
            return state;
        }

        public override string GetMessage(TState state)
        {
            IEnumerable<string> message = _MapUninstallKeyValues(_GetUninstallStrings(state))
                .Select(kvp => $"Writing key: {kvp.Key} with value: {kvp.Value}");
            return string.Join(Environment.NewLine, message);
        }

        private IEnumerable<string> _GetUninstallStrings(TState state)
        {
            string uninstallFileName = $"{state.GetProduct()}{Quarivel.Shared.Constants.UninstallerExe}";
            string uninstallerPath = System.IO.Path.Combine(state.GetInstallDirPath(), uninstallFileName);

            return new[] {
                state.GetProduct(),
                DateTime.Now.ToString("MM/dd/yyyy"),
                state.GetInstallDirPath(),
                state.GetCompany(),
                uninstallerPath,
                state.GetLatestIconFilePath(),
                state.GetVersion()
            };
        }

        private IDictionary<string, object> _MapUninstallKeyValues(IEnumerable<string> values)
        {
            return _uninstallKeys
                .Zip(values, (key, val) => new { key, value = val })
                .ToDictionary(
                    pair => pair.key,
                    pair => (object)pair.value
                )
                .Concat(_uninstallDWords)
                .ToDictionary(
                    kvp => kvp.Key,
                    kvp => kvp.Value
                );
        }
    }
}
