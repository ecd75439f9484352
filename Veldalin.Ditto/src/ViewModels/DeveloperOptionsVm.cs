/*
 * Backs a developer settings screen that edits two endpoints, one for the API and one for OAuth,
 * each held as a protocol, host and port. The constructor copies the current values from the
 * settings service into two bindable HostConfigurationOptions objects. The preset commands
 * overwrite those objects' properties in place, so bound fields update through the objects' own
 * change notifications. Nothing is persisted until the save command hands both objects back to the
 * settings service.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using Veldalin.Ditto.Mvvm;
using Veldalin.Ditto.Settings;

namespace Veldalin.Ditto.ViewModels
{
    public class DeveloperOptionsVm : BaseVm
    {
        /// <summary>
        /// Used both as the source of the initial values and as the place where the edited values
        /// are saved.
        /// </summary>
        private readonly ISettingsService _settingsService;

        public DeveloperOptionsVm(ISettingsService settingsService)
        {
            _settingsService = settingsService;

            // Seeded once here; later changes to the service's DeveloperOptions do not reach these
            // objects.
            VeldalinApiConfiguration = new HostConfigurationOptions(settingsService.DeveloperOptions.VeldalinApiProtocol,
                settingsService.DeveloperOptions.VeldalinApiHost, settingsService.DeveloperOptions.VeldalinApiPort);

            VeldalinOAuthConfiguration = new HostConfigurationOptions(settingsService.DeveloperOptions.VeldalinOAuthProtocol,
                settingsService.DeveloperOptions.VeldalinOAuthHost, settingsService.DeveloperOptions.VeldalinOAuthPort);

            SetSandboxMonthlySettingsCommand =
                new DelegateCommand(_SetSandboxMonthlySettings);
            SaveDeveloperSettingsCommand =
                new DelegateCommand(_SaveDeveloperSettings);
            RestoreDefaultsCommand =
                new DelegateCommand(_RestoreDefaults);
        }

        public HostConfigurationOptions VeldalinApiConfiguration { get; }
        
        public HostConfigurationOptions VeldalinOAuthConfiguration { get; }

        /// <summary>
        /// Values offered for the protocol fields, with "https" listed first.
        /// </summary>
        public ObservableCollection<string> Protocols { get; } =
            new ObservableCollection<string>() { "https", "http" };

        public ICommand SetSandboxMonthlySettingsCommand { get; }

        public ICommand SaveDeveloperSettingsCommand { get; }

        public ICommand RestoreDefaultsCommand { get; }

        /// <summary>
        /// Points both endpoints at the same sandbox host over https on port 443. This changes only
        /// the in-memory values; the save command must still be run to keep them.
        /// </summary>
        private void _SetSandboxMonthlySettings()
        {
            VeldalinApiConfiguration.Protocol = "https";
            VeldalinApiConfiguration.Host = "api-sandbox-monthly.veldalin.com";
            VeldalinApiConfiguration.Port = 443;
            VeldalinOAuthConfiguration.Protocol = "https";
            VeldalinOAuthConfiguration.Host = "api-sandbox-monthly.veldalin.com";
            VeldalinOAuthConfiguration.Port = 443;
        }

        /// <summary>
        /// Saves whatever both objects hold now, including values set by a preset that was never
        /// edited by hand.
        /// </summary>
        private void _SaveDeveloperSettings()
        {
            _settingsService.SaveDeveloperOptions(
                VeldalinApiConfiguration,
                VeldalinOAuthConfiguration);
        }

        /// <summary>
        /// Resets to the default hosts in memory only. Unlike the sandbox preset, the API and OAuth
        /// endpoints get different hosts here.
        /// </summary>
        private void _RestoreDefaults()
        {
            VeldalinApiConfiguration.Protocol = "https";
            VeldalinApiConfiguration.Host = "api.veldalin.com";
            VeldalinApiConfiguration.Port = 443;
            VeldalinOAuthConfiguration.Protocol = "https";
            VeldalinOAuthConfiguration.Host = "login.veldalin.com";
            VeldalinOAuthConfiguration.Port = 443;
        }
    }
}
