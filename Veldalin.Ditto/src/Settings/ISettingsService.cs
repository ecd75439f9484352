/*
 * Contract that exposes developer options and extract info. It saves developer options from API
 * and OAuth host configurations, and saves extract info.
 */
using Veldalin.Ditto.IO;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Settings
{
    public interface ISettingsService
    {
        DeveloperOptions DeveloperOptions { get; }

        ExtractInfo ExtractInfo { get; }

        void SaveDeveloperOptions(HostConfigurationOptions veldalinApiConfig, HostConfigurationOptions veldalinOAuthConfig);

        void SaveExtractInfo();
    }
}
