/*
 * Holds the user-scoped protocol, host and port for the Veldalin API and for the OAuth server,
 * persisted through DeveloperOptionsSettingsProvider. Each property reads and writes the settings
 * store under its own name, and the default-value attribute supplies the value until a user value
 * exists; SettingsService writes these values and calls Save.
 */
namespace Veldalin.Ditto.Settings
{
    using Veldalin.Ditto.Helpers;

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.9.0.0")]
    [global::System.Configuration.SettingsProviderAttribute(typeof(DeveloperOptionsSettingsProvider))]
    public sealed partial class DeveloperOptions : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One shared instance for the process, wrapped by Synchronized so that access from several
        /// threads is serialized.
        /// </summary>
        private static DeveloperOptions defaultInstance = ((DeveloperOptions)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new DeveloperOptions())));

        /// <summary>
        /// Callers use this instance instead of creating their own, so every reader sees the same
        /// values.
        /// </summary>
        public static DeveloperOptions Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("api.veldalin.com")]
        public string VeldalinApiHost
        {
            get
            {
                // The string key must match the property name for the store lookup and the default
                // to line up.
                return ((string)(this["VeldalinApiHost"]));
            }

            set
            {
                this["VeldalinApiHost"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("login.veldalin.com")]
        public string VeldalinOAuthHost
        {
            get
            {
                return ((string)(this["VeldalinOAuthHost"]));
            }

            set
            {
                this["VeldalinOAuthHost"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("443")]
        public int VeldalinApiPort
        {
            get
            {
                // The cast unboxes the stored int; the default of 443 pairs with the https
                // protocol default.
                return ((int)(this["VeldalinApiPort"]));
            }

            set
            {
                this["VeldalinApiPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("443")]
        public int VeldalinOAuthPort
        {
            get
            {
                // Same key-and-cast rule as the API port, for the OAuth server.
                return ((int)(this["VeldalinOAuthPort"]));
            }

            set
            {
                this["VeldalinOAuthPort"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https")]
        public string VeldalinApiProtocol
        {
            get
            {
                return ((string)(this["VeldalinApiProtocol"]));
            }

            set
            {
                this["VeldalinApiProtocol"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https")]
        public string VeldalinOAuthProtocol
        {
            get
            {
                // Paired with the OAuth host and port to form that server's address.
                return ((string)(this["VeldalinOAuthProtocol"]));
            }

            set
            {
                this["VeldalinOAuthProtocol"] = value;
            }
        }
    }
}
