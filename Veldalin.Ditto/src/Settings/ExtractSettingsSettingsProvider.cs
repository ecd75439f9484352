/*
 * Gives ExtractInfo its storage provider, built from the application's company and name.
 */
using Veldalin.Ditto.Helpers;

namespace Veldalin.Ditto.Settings {
    internal class ExtractSettingsSettingsProvider : BaseSettingsProvider<ExtractInfo> {
        public ExtractSettingsSettingsProvider() : base(AppInfoHelper.Company, AppInfoHelper.Name) { }
    }
}
