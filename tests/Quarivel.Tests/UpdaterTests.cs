/*
 * Drives the built Quarivel updater end to end under mono in a sandbox. updateApp runs against a
 * Feed. It is expected to verify the SHA1, unpack a newer release, prune old versions, update the
 * uninstall entry, tell the aware app "update", and start the updater copied into a temp folder
 * with updateQuarivel. updateQuarivel then replaces the helper exes by version and starts the
 * installed updater with clean, which removes the temp folder. Option validation and one update
 * operation are also checked in process.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Quarivel.Shared;
using Quarivel.Updater;
using Quarivel.Updater.Operations;
using Xunit;

namespace Quarivel.Tests
{
    public class UpdaterTests
    {
        /// <summary>
        /// The freshly built updater; it is either copied into an install or run directly from the
        /// bin folder.
        /// </summary>
        static readonly string Updater = Path.Combine(Sandbox.BinDir, "Quarivel.Updater.exe");

        /// <summary>The built updater exe alone in the install folder, as the installer lays it out.</summary>
        static string InstallUpdater(string installDir)
        {
            // Copied under the product-prefixed name the installer gives it.
            var updater = Path.Combine(installDir, "ProdUpdater.exe");
            File.Copy(Updater, updater);
            return updater;
        }

        /// <summary>
        /// Builds the updateApp command line; only the install path is quoted, so the other values
        /// must not contain spaces.
        /// </summary>
        static string UpdateAppArgs(string installDir, string manifestUrl) =>
            $"updateApp --installDirectoryPath \"{installDir}\" --company Co --product Prod --releaseManifestUrl {manifestUrl} --appName App";

        /// <summary>
        /// Each update run is expected to work in its own folder under TMPDIR/quarivel/Co/Prod, so
        /// counting these folders shows what is left behind.
        /// </summary>
        static string[] UpdateTempDirs(Sandbox box) =>
            Directory.GetDirectories(Path.Combine(box.Temp, "quarivel", "Co", "Prod"));

        [Fact]
        public void UpdateApp_InstallsNewerRelease_PrunesAndHandsOnToUpdateQuarivel()
        {
            using (var box = new Sandbox())
            {
                var install = box.Dir("install");
                var oldPkgs = box.Dir("old");
                // Three installed versions, each with its nupkg built in a side folder and copied
                // into packages, so packages holds exactly these three.
                foreach (var version in new[] { "0.8.0", "0.9.0", "1.0.0" })
                {
                    box.Dir("install", "app-" + version);
                    File.Copy(box.BuildAppNupkg(oldPkgs, version), Path.Combine(box.Dir("install", "packages"), $"App.{version}.nupkg"));
                }
                var tempUpdater = Path.Combine(box.Root, "ProdUpdater.exe");
                Sandbox.CompileExe(tempUpdater, "2.0.0.0", false);
                var feedDir = box.Dir("feed");
                box.BuildAppNupkg(feedDir, "2.0.0", new Dictionary<string, string> { ["ProdUpdater.exe"] = tempUpdater, ["ProdService.exe"] = tempUpdater });

                using (var feed = new Feed(feedDir))
                {
                    feed.WriteManifest();
                    // Run returns once the updater exits, but the processes it starts may still be
                    // running, so later checks poll.
                    box.Run(InstallUpdater(install), UpdateAppArgs(install, feed.Url + "RELEASES"));
                }

                Assert.True(File.Exists(Path.Combine(install, "app-2.0.0", "App.exe")));
                // Of the three old app folders only 1.0.0 remains beside 2.0.0, while packages
                // keeps only the new nupkg.
                Assert.Equal(new[] { "app-1.0.0", "app-2.0.0" }, Directory.GetDirectories(install, "app-*").Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { "App.2.0.0.nupkg" }, Directory.GetFiles(Path.Combine(install, "packages")).Select(Path.GetFileName));
                var values = box.UninstallValuesXml("Co Prod");
                // The uninstall entry is expected to carry the new version and the icon path
                // inside the new app folder.
                Assert.Contains(">2.0.0<", values);
                Assert.Contains(Path.Combine(install, "app-2.0.0", "icon.ico"), values);
                // The aware app is told "update"; the updater in the temp copy is started with updateQuarivel.
                var awareLog = Path.Combine(install, "app-2.0.0", "args.txt");
                Assert.True(Sandbox.WaitFor(() => File.Exists(awareLog) && File.ReadAllText(awareLog) == "update\n"));
                // Exactly one update temp folder must remain, because the temp updater runs from
                // it.
                var temp = UpdateTempDirs(box).Single();
                var tempLog = Path.Combine(temp, "quarivel", "args.txt");
                Assert.True(Sandbox.WaitFor(() => File.Exists(tempLog)));
                // The temp updater receives the install folder, company, product and its own temp
                // folder, with flags again in alphabetical order after the verb.
                Assert.Equal($"updateQuarivel|--company|Co|--installDirectoryPath|{install}|--product|Prod|--tempDirectoryPath|{temp}\n", File.ReadAllText(tempLog));
                Assert.False(File.Exists(Path.Combine(temp, "quarivel", "ProdService.exe")), "the service is extracted for machine installs only");
            }
        }

        [Fact]
        public void UpdateApp_AlreadyLatest_ChangesNothingAndRemovesTemp()
        {
            using (var box = new Sandbox())
            {
                // Dir returns install/app-2.0.0 and the next line takes its parent, so 2.0.0, the
                // feed's only release, is already installed.
                var install = box.Dir("install", "app-2.0.0");
                install = Path.GetDirectoryName(install);
                var feedDir = box.Dir("feed");
                box.BuildAppNupkg(feedDir, "2.0.0");
                using (var feed = new Feed(feedDir))
                {
                    feed.WriteManifest();
                    box.Run(InstallUpdater(install), UpdateAppArgs(install, feed.Url + "RELEASES"));
                }

                // After a run with nothing to do, the install holds only the app folder, the
                // updater and the logs folder it writes, so nothing was downloaded, unpacked or
                // pruned.
                Assert.Equal(new[] { "app-2.0.0", "logs", "ProdUpdater.exe" }, Directory.GetFileSystemEntries(install).Select(Path.GetFileName).OrderBy(n => n));
                // The temp folder used for the check is expected to be deleted.
                Assert.Empty(UpdateTempDirs(box));
            }
        }

        [Fact]
        public void UpdateApp_ChecksumMismatch_StopsTheUpdateAndLogsIt()
        {
            using (var box = new Sandbox())
            {
                var install = Path.GetDirectoryName(box.Dir("install", "app-1.0.0"));
                var feedDir = box.Dir("feed");
                box.BuildAppNupkg(feedDir, "2.0.0");
                using (var feed = new Feed(feedDir))
                {
                    // A SHA1 of forty zeros will not match the package, so the download must be
                    // rejected.
                    feed.WriteManifest(sha1: new string('0', 40));
                    // Here the updater runs from the bin folder, not from a copy inside the
                    // install.
                    box.Run(Updater, UpdateAppArgs(install, feed.Url + "RELEASES"));
                }

                Assert.False(Directory.Exists(Path.Combine(install, "app-2.0.0")));
                // The failure is expected in the install's own log under logs/.
                Assert.Contains("Unable to complete update, invalid checksum", File.ReadAllText(Path.Combine(install, "logs", "quarivel.log.txt")));
            }
        }

        [Fact]
        public void UpdateQuarivel_ReplacesHelpersByVersion_ThenCleanRemovesTemp()
        {
            using (var box = new Sandbox())
            {
                var install = box.Dir("install");
                Sandbox.CompileExe(Path.Combine(install, "ProdUpdater.exe"), "0.5.0.0", false);
                Sandbox.CompileExe(Path.Combine(install, "ProdUninstaller.exe"), "1.0.0.0", false);
                var temp = box.Dir("update");
                Sandbox.CompileExe(Path.Combine(temp, "quarivel", "ProdUninstaller.exe"), "2.0.0.0", false);
                File.Copy(Updater, Path.Combine(temp, "quarivel", "ProdUpdater.exe"));

                // Runs the temp copy, as updateApp would start it; these paths contain no spaces,
                // so they are left unquoted.
                var result = box.Run(Path.Combine(temp, "quarivel", "ProdUpdater.exe"), $"updateQuarivel --installDirectoryPath {install} --company Co --product Prod --tempDirectoryPath {temp}");

                // Both helpers are expected to be replaced by the higher temp versions.
                Assert.Equal("2.0.0.0", AssemblyName.GetAssemblyName(Path.Combine(install, "ProdUninstaller.exe")).Version.ToString());
                Assert.Equal(AssemblyName.GetAssemblyName(Updater).Version, AssemblyName.GetAssemblyName(Path.Combine(install, "ProdUpdater.exe")).Version);
                // The installed (now new) updater is started with clean, which deletes the temp folder.
                Assert.True(Sandbox.WaitFor(() => !Directory.Exists(temp)), result.Out);
            }
        }

        [Fact]
        public void CompareAndUpdate_CopiesSameOrNewerVersions_KeepsNewerInstalled()
        {
            using (var box = new Sandbox())
            {
                var install = box.Dir("install");
                var temp = box.Dir("update");
                Sandbox.CompileExe(Path.Combine(install, "ProdUninstaller.exe"), "3.0.0.0", false);
                Sandbox.CompileExe(Path.Combine(temp, "quarivel", "ProdUninstaller.exe"), "2.0.0.0", false);
                Sandbox.CompileExe(Path.Combine(install, "ProdUpdater.exe"), "2.0.0.0", false);
                Sandbox.CompileExe(Path.Combine(temp, "quarivel", "ProdUpdater.exe"), "2.0.0.0", true);
                // The operation runs in process on a state built from the same options that
                // updateQuarivel takes.
                var state = new PerformUpdateQuarivelState(new UpdateQuarivelOptions { InstallDirectoryPath = install, Company = "Co", Product = "Prod", TempDirectoryPath = temp });

                new CompareAndUpdateUninstallerAndUpdaterOperation().Consume(state);

                Assert.Equal("3.0.0.0", AssemblyName.GetAssemblyName(Path.Combine(install, "ProdUninstaller.exe")).Version.ToString());
                Assert.Equal(File.ReadAllBytes(Path.Combine(temp, "quarivel", "ProdUpdater.exe")), File.ReadAllBytes(Path.Combine(install, "ProdUpdater.exe")));
            }
        }

        [Fact]
        public void BadOptions_PrintValidatorMessages_UnknownVerbIsLogged()
        {
            using (var box = new Sandbox())
            {
                var missing = Path.Combine(box.Root, "missing");
                // Three bad options in one run: an empty company, a relative manifest URL and a
                // missing install folder; all three validator messages must appear together in the
                // output.
                var output = box.Run(Updater, $"updateApp --installDirectoryPath {missing} --company \"\" --product Prod --releaseManifestUrl releases/RELEASES --appName App").Out;
                Assert.Contains("'Company' must not be empty.", output);
                Assert.Contains("Invalid url: `releases/RELEASES`", output);
                Assert.Contains($"Required path does not exist on disk: `{missing}`", output);

                // For an unknown verb the output isn't checked; the test expects the error in the
                // log under TMPDIR/quarivel.
                box.Run(Updater, "upgradeEverything");
                Assert.Contains("BadVerbSelectedError", File.ReadAllText(Path.Combine(box.Temp, "quarivel", "quarivel.log.txt")));
            }
        }

        [Fact]
        public void UpdateQuarivelOptionsValidator_RequiresExistingTempDirectory()
        {
            // Every other option is valid, so the missing temp folder must be the only error.
            var errors = new UpdateQuarivelOptionsValidator().Validate(new UpdateQuarivelOptions
            {
                InstallDirectoryPath = Path.GetTempPath(), Company = "Co", Product = "Prod", TempDirectoryPath = "/no/such/dir",
            }).Errors;
            Assert.Equal("Required path does not exist on disk: `/no/such/dir`", Assert.Single(errors).ErrorMessage);
        }
    }
}
