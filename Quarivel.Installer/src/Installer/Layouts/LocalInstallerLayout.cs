/*
 * Per-user layout: installs under LocalApplicationData\company\product, keeps packages in its
 * packages subfolder and uses the user install type.
 */
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Layouts;
using Path = System.IO.Path;

namespace Quarivel.Installer.Layouts
{
    public class LocalInstallerLayout : InstallerLayout
    {
        public override IInstallType InstallType => Shared.Helpers.InstallType.User;

        /// <summary>
        /// Same root that CheckInstallationLayout.GetLocalInstallDirPath computes.
        /// </summary>
        public override string GetInstallDirPath(string company, string product) => Path.Combine(Constants.LocalAppDataDir, company, product);

        public override string GetInstallPkgDirPath(string company, string product) => Path.Combine(GetInstallDirPath(company, product), Constants.Packages);
    }
}
