using System.IO;

namespace Quarivel.Shared.PathProviders
{
    /// <summary>
    /// The per-company/product folder under the user temp path that holds the system log and update temp folders.
    /// </summary>
    public static class SystemPathProvider
    {
        public static string GetSystemTempDirPath(string company, string product) =>
            Path.Combine(Path.GetTempPath(), Constants.QuarivelDirName, company, product);

        public static string GetSystemLogFilePath(string company, string product) =>
            Path.Combine(GetSystemTempDirPath(company, product), Constants.SystemLogFileName);
    }
}
