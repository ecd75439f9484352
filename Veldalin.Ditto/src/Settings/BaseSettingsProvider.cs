/*
 * Builds a settings provider whose user file sits under the local application data folder, then
 * the company name, the application name and "user.config"; all reading and writing come from the
 * XML file provider it extends.
 */
using System;
using System.Configuration;

using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Settings
{
    public abstract class BaseSettingsProvider<TApplicationSettingsBase> : CustomXmlFileSettingsProvider<TApplicationSettingsBase>
        where TApplicationSettingsBase : ApplicationSettingsBase
    {
        private static string _LocalAppData => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

        /// <summary>
        /// The path is fixed when the provider is constructed, so every read and write goes to this
        /// one file.
        /// </summary>
        public BaseSettingsProvider(string companyName, string applicationName)
            : base(applicationName, Path2.Combine(_LocalAppData, companyName, applicationName, "user.config"))
        {
        }
    }
}
