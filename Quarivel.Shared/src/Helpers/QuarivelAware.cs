using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quarivel.Shared.Helpers
{
    /// <summary>
    /// The aware executables are the exes of the latest app directory that reference the Quarivel app library
    /// (and so answer its verbs). Each is started with the verb.
    /// </summary>
    public static class QuarivelAware
    {
        private const string AwareAssemblyName = "Quarivel";

        public static void AlertAwareExecutablesBlocking(string installDirPath, string verb)
        {
            foreach (var process in _AlertAwareExecutables(installDirPath, verb))
            {
                using (process)
                {
                    process.WaitForExit();
                }
            }
        }

        public static void AlertAwareExecutablesNonBlocking(string installDirPath, string verb)
        {
            foreach (var process in _AlertAwareExecutables(installDirPath, verb))
            {
                process.Dispose();
            }
        }

        private static IEnumerable<string> _GetAwareExecutables(string installDirPath)
        {
            var latestAppDirPath = VersionHelper.GetAppDirs(installDirPath).OrderByDescending(VersionHelper.FromAppDir).FirstOrDefault();
            if (latestAppDirPath == null)
            {
                return new string[0];
            }

            return Directory.GetFiles(latestAppDirPath, "*.exe").Where(_IsAware).ToArray();
        }

        private static System.Diagnostics.Process[] _AlertAwareExecutables(string installDirPath, string verb) =>
            _GetAwareExecutables(installDirPath).Select(exe => ProcessHelper.StartWithNoWindow(exe, verb)).Where(process => process != null).ToArray();

        private static bool _IsAware(string exeFilePath)
        {
            try
            {
                // Loaded from bytes so the file is not locked; only its references are read.
                return Assembly.Load(File.ReadAllBytes(exeFilePath)).GetReferencedAssemblies()
                    .Any(reference => string.Equals(reference.Name, AwareAssemblyName, StringComparison.OrdinalIgnoreCase));
            }
            catch (BadImageFormatException)
            {
                return false;
            }
        }
    }
}
