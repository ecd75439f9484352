/*
 * Runs the built installer twice in a sandbox laid out like a setup folder. The first run must
 * install per user, and the second must find that install and leave it alone. The first run is
 * expected to unpack the app under the sandbox's data home, copy the helpers under
 * product-prefixed names, write the uninstall registry values and take the aware app through its
 * verbs.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Quarivel.Tests
{
    public class InstallerTests
    {
        [Fact]
        public void Installer_InstallsForTheUser_ThenDetectsTheExistingInstall()
        {
            using (var box = new Sandbox())
            {
                var setup = box.Dir("setup");
                Sandbox.CopyProgram("Quarivel.Installer.exe", setup, "Quarivel.Installer.exe");
                // CONFIG supplies company, product and app name; with these values the install
                // lands in data/Co/Prod and the helpers become ProdUninstaller.exe and
                // ProdUpdater.exe.
                File.WriteAllText(Path.Combine(setup, "CONFIG"), "{\"Company\":\"Co\",\"Product\":\"Prod\",\"AppName\":\"App\"}");
                box.BuildAppNupkg(setup, "1.0.0");
                Sandbox.CompileExe(Path.Combine(setup, "Uninstaller.exe"), "1.0.0.0", false);
                File.Copy(Path.Combine(Sandbox.BinDir, "Quarivel.Updater.exe"), Path.Combine(setup, "Updater.exe"));

                var first = box.Run(Path.Combine(setup, "Quarivel.Installer.exe"), "", setup);

                var install = Path.Combine(box.DataHome, "Co", "Prod");
                Assert.True(File.Exists(Path.Combine(install, "app-1.0.0", "App.exe")), first.Out);
                foreach (var file in new[] { "ProdUninstaller.exe", "ProdUpdater.exe", "CONFIG", "packages/App.1.0.0.nupkg" })
                    Assert.True(File.Exists(Path.Combine(install, file)), file);
                // Mono keeps the registry as files under HOME, so the uninstall key is read as
                // XML; its name is the company and product joined by a space.
                var values = box.UninstallValuesXml("Co Prod");
                Assert.Contains(Path.Combine(install, "ProdUninstaller.exe"), values);
                Assert.Matches(@"name=""NoModify""\s+type=""int"">1<", values);
                // The aware app is told "install" (and exits), then launched with "firstrun" (and runs).
                var appLog = Path.Combine(install, "app-1.0.0", "args.txt");
                // The app is started without waiting for it, so the test polls until "ran" appears
                // before comparing the whole log.
                Assert.True(Sandbox.WaitFor(() => File.Exists(appLog) && File.ReadAllText(appLog).EndsWith("ran\n")));
                Assert.Equal("install\nfirstrun\nran\n", File.ReadAllText(appLog));

                // A second run finds the install and goes to the error window (WPF, absent under Mono): nothing is reinstalled.
                var second = box.Run(Path.Combine(setup, "Quarivel.Installer.exe"), "", setup);
                // Under Mono the WPF assembly cannot load, so its name in the output shows that
                // the second run reached the error window instead of installing.
                Assert.Contains("PresentationFramework", second.Out);
                // An unchanged log shows the app was neither told "install" nor started again.
                Assert.Equal("install\nfirstrun\nran\n", File.ReadAllText(appLog));
                // The installer log under TMPDIR/quarivel/Co/Prod is expected to list the existing
                // install as "- <path>".
                Assert.Contains($"- {install}", File.ReadAllText(Path.Combine(box.Temp, "quarivel", "Co", "Prod", "quarivel.log.txt")));
            }
        }
    }
}
