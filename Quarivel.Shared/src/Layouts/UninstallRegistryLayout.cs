namespace Quarivel.Shared.Layouts
{
    /// <summary>
    /// Uninstall entries go under the Windows uninstall key, one subkey per company and product.
    /// </summary>
    public class UninstallRegistryLayout : IRegistryLayout
    {
        private const string UninstallKeyPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\";

        public string GetUninstallRegistryPath(string company, string product) => UninstallKeyPath + company + " " + product;
    }
}
