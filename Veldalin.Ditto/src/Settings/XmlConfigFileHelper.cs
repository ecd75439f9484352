/*
 * Reads and writes user settings as setting elements under configuration/userSettings/<settings
 * type full name>. EnsureCreated writes an empty skeleton when the file is missing. ReadFromFile
 * returns the elements as SettingStruct values keyed by name, and deletes and recreates a file it
 * cannot parse. WriteToFile replaces the whole section with the given dictionary. SettingStruct
 * carries the name, the string value and the serializeAs text between the provider and this
 * helper.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Xml.Linq;

using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Settings
{
    public class XmlConfigFileHelper<TApplicationSettingsBase> where TApplicationSettingsBase : ApplicationSettingsBase
    {
        public void EnsureCreated(string configFilePath)
        {
            // An existing file is left untouched even if its content is invalid; ReadFromFile
            // deals with that case.
            if (File2.Exists(configFilePath)) return;

            Directory2.CreateDirectory(Path2.GetDirectoryName(configFilePath));

            var doc = new XDocument(
                new XDeclaration("1.0", "utf-8", true.ToString()),
                new XElement(XmlStrings.Configuration,
                    new XElement(XmlStrings.UserSettings,
                        new XElement(XmlStrings.SettingsSectionName))));
            doc.Save(configFilePath);
        }

        public IDictionary<string, SettingStruct> ReadFromFile(string configFilePath)
        {
            // Any missing level yields null instead of an exception, so a well-formed file without
            // the section reads as no settings.
            XElement loadSettings(string filePath) => XDocument.Load(filePath)?
                                                         .Element(XmlStrings.Configuration)?
                                                         .Element(XmlStrings.UserSettings)?
                                                         .Element(XmlStrings.SettingsSectionName);

            var settingsToReturn = new Dictionary<string, SettingStruct>();

            // A missing file gives an empty dictionary, so every property falls back to its
            // default.
            if (File2.Exists(configFilePath) == false)
                return settingsToReturn;

            XElement settingsXmlElement;

            // There are a few conditions that can throw off the parsing the settings Xml file.
            try
            {
                settingsXmlElement = loadSettings(configFilePath);
            }
            catch
            {
                // Recreate the settings file if it is not valid Xml.
                try
                {
                    // Remove the old config file because it seems to be corrupted.
                    var configFile = new System.IO.FileInfo(configFilePath);
                    // Clearing the attributes lets a read-only file be deleted. A failed delete is
                    // swallowed, and the skeleton write is still attempted.
                    configFile.Attributes = System.IO.FileAttributes.Normal;
                    configFile.Delete();
                }
                catch { }

                // And recreate
                EnsureCreated(configFilePath);
                // A recreated file has an empty section, so in this case the result is an empty
                // dictionary and every previously stored value is lost.
                settingsXmlElement = loadSettings(configFilePath);
            }

            foreach (var xmlElement in settingsXmlElement?.Elements(XmlStrings.Setting) ?? Enumerable.Empty<XElement>())
            {
                // A missing name or serializeAs attribute becomes an empty string rather than
                // null.
                var nameAttribute = xmlElement.Attribute(XmlStrings.Name)?.Value ?? "";
                var value = xmlElement.Value ?? "";
                var serializeAs = xmlElement.Attribute(XmlStrings.SerializeAs)?.Value ?? "";

                var settingStruct = new SettingStruct(nameAttribute, value, serializeAs);

                // Dictionary.Add throws on a repeated key, so each setting name must appear only
                // once in the section.
                settingsToReturn.Add(nameAttribute, settingStruct);
            }

            return settingsToReturn;
        }

        public  void WriteToFile(
            string configFilePath,
            IDictionary<string, SettingStruct> settings)
        {
            EnsureCreated(configFilePath);

            var doc = XDocument.Load(configFilePath);
            var settingsSectionElement = doc?.Element(XmlStrings.Configuration)?.Element(XmlStrings.UserSettings)?.Element(XmlStrings.SettingsSectionName);

            // When the file's skeleton lacks the section element, a new empty one is created and
            // added under userSettings.
            if (settingsSectionElement == null)
            {
                settingsSectionElement = new XElement(XmlStrings.SettingsSectionName);
                doc?.Element(XmlStrings.Configuration)?.Element(XmlStrings.UserSettings)?.Add(settingsSectionElement);
            }

            // Old entries are cleared first, so afterwards the file holds exactly the settings
            // passed in and nothing else.
            settingsSectionElement.RemoveNodes();
            foreach (var setting in settings)
            {
                settingsSectionElement.Add(new XElement(XmlStrings.Setting,
                    new XAttribute(XmlStrings.Name, setting.Value.Name),
                    new XAttribute(XmlStrings.SerializeAs, setting.Value.SerializeAs),
                    setting.Value.Value ?? ""));
            }

            doc.Save(configFilePath);
        }

        private static class XmlStrings
        {
            /// <summary>
            /// The section is named after the settings class, so different settings types keep
            /// separate sections within one file.
            /// </summary>
            internal static string SettingsSectionName => typeof(TApplicationSettingsBase).FullName; // CompanyName.ProductName.Properties.Settings
            internal static string Configuration => "configuration";
            internal static string UserSettings => "userSettings";
            internal static string Setting => "setting";
            internal static string SerializeAs => "serializeAs";
            internal static string Name => "name";
        }
    }

    public struct SettingStruct
    {
        public string Name { get; }
        public string Value { get; }
        public string SerializeAs { get; }

        public SettingStruct(string name, string value, string serializeAs)
        {
            Name = name;
            Value = value;
            SerializeAs = serializeAs;
        }

        public SettingStruct(SettingsPropertyValue settingsPropertyValue)
        {
            Name = settingsPropertyValue.Name;
            // A null value is written as an empty string; any other value uses ToString, which
            // GetPropertyValues later converts back with Convert.ChangeType.
            Value = settingsPropertyValue.PropertyValue?.ToString() ?? "";
            SerializeAs = settingsPropertyValue.Property.SerializeAs.ToString();
        }

    }
}
