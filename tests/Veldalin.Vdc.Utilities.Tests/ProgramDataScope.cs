using System;
using System.Collections.Generic;
using System.IO;
using Veldalin.Vdc.Utilities.Helpers;

namespace Veldalin.Vdc.Utilities.Tests
{
    /// <summary>
    /// The helpers keep their files in CommonApplicationData, which Mono fixes at /usr/share: this
    /// saves the files a test touches there and puts them back afterwards.
    /// </summary>
    public sealed class ProgramDataScope : IDisposable
    {
        private readonly Dictionary<string, byte[]> _saved = new Dictionary<string, byte[]>();

        public ProgramDataScope(params string[] paths)
        {
            foreach (var path in paths)
            {
                _saved[path] = File.Exists(path) ? File.ReadAllBytes(path) : null;
            }
        }

        public static string InFolder(string name) => Path.Combine(SettingsHelper.GetTempPath(), name);

        public void Dispose()
        {
            foreach (var saved in _saved)
            {
                if (saved.Value == null) File.Delete(saved.Key);
                else File.WriteAllBytes(saved.Key, saved.Value);
            }
        }
    }
}
