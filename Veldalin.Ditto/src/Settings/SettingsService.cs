/*
 * Exposes the shared DeveloperOptions and ExtractInfo instances, reloads both from their stores
 * when constructed, and writes them back on request.
 */
using System.Configuration;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Settings
{
    internal class SettingsService : ISettingsService {
        public DeveloperOptions DeveloperOptions { get; } = DeveloperOptions.Default;
        public ExtractInfo ExtractInfo { get; } = ExtractInfo.Default;

        public SettingsService() {
            // Reload discards cached and unsaved values, so constructing another SettingsService
            // drops pending changes on both shared instances.
            foreach (ApplicationSettingsBase settings in new ApplicationSettingsBase[] {DeveloperOptions, ExtractInfo }) {
                settings.Reload();
            }
        }

        /// <summary>
        /// All six values are set before a single Save, so they are written together.
        /// </summary>
        public void SaveDeveloperOptions(HostConfigurationOptions veldalinApiConfig, HostConfigurationOptions veldalinOAuthConfig)
        {
            DeveloperOptions.VeldalinApiProtocol = veldalinApiConfig.Protocol;
            DeveloperOptions.VeldalinApiHost = veldalinApiConfig.Host;
            DeveloperOptions.VeldalinApiPort = veldalinApiConfig.Port;

            DeveloperOptions.VeldalinOAuthProtocol = veldalinOAuthConfig.Protocol;
            DeveloperOptions.VeldalinOAuthHost = veldalinOAuthConfig.Host;
            DeveloperOptions.VeldalinOAuthPort = veldalinOAuthConfig.Port;

            DeveloperOptions.Save();
        }

        public void SaveExtractInfo() {
            ExtractInfo.Save();
        }
    }
}
