/*
 * Gives DeveloperOptions its storage provider, built from the application's company and name.
 */
using Veldalin.Ditto.Helpers;

namespace Veldalin.Ditto.Settings {
    internal class DeveloperOptionsSettingsProvider : BaseSettingsProvider<DeveloperOptions> {
        public DeveloperOptionsSettingsProvider() : base(AppInfoHelper.Company, AppInfoHelper.Name) { }
    }
}
