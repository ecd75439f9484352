/*
 * Stores the user's extracts directory and selected company and project as user-scoped strings
 * through ExtractSettingsSettingsProvider, exposed as one synchronized shared instance.
 * SettingsService reloads it when constructed and saves it when asked.
 */
namespace Veldalin.Ditto.Settings
{
    using Veldalin.Ditto.Helpers;

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(ExtractSettingsSettingsProvider))]
    public sealed class ExtractInfo : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// A shared, synchronized instance, so every caller reads and writes the same values.
        /// </summary>
        private static ExtractInfo defaultInstance = ((ExtractInfo)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new ExtractInfo())));

        public static ExtractInfo Default
        {
            get
            {
                return defaultInstance;
            }
        }

        /// <summary>
        /// Empty until a value is set and saved.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ExtractsDirectory
        {
            get
            {
                return ((string)(this["ExtractsDirectory"]));
            }

            set
            {
                this["ExtractsDirectory"] = value;
            }
        }

        /// <summary>
        /// Kept as a string, so callers that need a number must parse it and handle the empty
        /// default.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedCompany
        {
            get
            {
                return ((string)(this["SelectedCompany"]));
            }

            set
            {
                this["SelectedCompany"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string SelectedProject
        {
            get
            {
                return ((string)(this["SelectedProject"]));
            }

            set
            {
                this["SelectedProject"] = value;
            }
        }
    }
}
