/*
 * Implements a SettingsProvider over a single XML user file. Initialize creates the file when it
 * is absent. GetPropertyValues reads every stored name/value pair and falls back to each
 * property's default. SetPropertyValues rewrites the file with the given values. All file access
 * goes through one XmlConfigFileHelper instance tied to the settings type.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;

namespace Veldalin.Ditto.Settings
{
    public class CustomXmlFileSettingsProvider<TApplicationSettingsBase> : SettingsProvider where TApplicationSettingsBase : ApplicationSettingsBase
    {
        private readonly string _applicationName;
        private readonly string _userConfigFilePath;
        private readonly XmlConfigFileHelper<TApplicationSettingsBase> _xmlConfigFileHelper = new XmlConfigFileHelper<TApplicationSettingsBase>();

        /// <summary>
        /// The setter ignores assignments, so the name given to the constructor is the one reported
        /// and also the one passed to the base Initialize.
        /// </summary>
        public override string ApplicationName { get => _applicationName; set { } }

        public override void Initialize(string name, NameValueCollection config)
        {
            // The file must exist before the first read. Initialize ignores its name argument and
            // registers under the constructor's application name.
            _xmlConfigFileHelper.EnsureCreated(_userConfigFilePath);
            base.Initialize(_applicationName, config);
        }

        public CustomXmlFileSettingsProvider(string applicationName, string userConfigFilePath)
        {
            _applicationName = applicationName;
            _userConfigFilePath = userConfigFilePath;
        }

        public override SettingsPropertyValueCollection GetPropertyValues(SettingsContext context, SettingsPropertyCollection collection)
        {
            var settings = _xmlConfigFileHelper.ReadFromFile(_userConfigFilePath);
            var returnValue = new SettingsPropertyValueCollection();
            foreach (SettingsProperty setting in collection)
            {
                // Resolves the property's runtime type so Convert.ChangeType can turn the stored
                // string into it; for example, "800" becomes the int 800.
                var sType = Type.GetType(setting.PropertyType.FullName); // needed to convert the value to its proper type
                var settingPropertyValue = new SettingsPropertyValue(setting) { IsDirty = false };
                // A value stored in the file wins, and only names absent from the file use the
                // property's declared default. IsDirty stays false, so freshly loaded values count
                // as unchanged.
                if (settings.ContainsKey(setting.Name))
                {
                    settingPropertyValue.SerializedValue = settings[setting.Name].Value;
                    settingPropertyValue.PropertyValue = Convert.ChangeType(settings[setting.Name].Value, sType);
                }
                else
                {
                    settingPropertyValue.SerializedValue = setting.DefaultValue;
                    settingPropertyValue.PropertyValue = Convert.ChangeType(setting.DefaultValue, sType);
                }
                returnValue.Add(settingPropertyValue);
            }

            return returnValue;
        }

        public override void SetPropertyValues(SettingsContext context, SettingsPropertyValueCollection collection)
        {
            var settingsToWriteToFile = new Dictionary<string, SettingStruct>();

            foreach (SettingsPropertyValue settingsPropertyValue in collection)
            {
                settingsToWriteToFile.Add(settingsPropertyValue.Name, new SettingStruct(settingsPropertyValue));
            }

            _xmlConfigFileHelper.WriteToFile(_userConfigFilePath, settingsToWriteToFile);
        }
    }
}
