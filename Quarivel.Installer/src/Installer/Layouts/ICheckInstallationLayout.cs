namespace Quarivel.Installer.Layouts
{
    /// <summary>
    /// Where the install check reads the config, writes its log and looks for an existing installation.
    /// </summary>
    public interface ICheckInstallationLayout
    {
        string GetConfigFilePath();

        string GetSystemLogFilePath(string company, string product);

        string GetLocalInstallDirPath(string company, string product);

        string GetMachineInstallDirPath(string company, string product);
    }
}
