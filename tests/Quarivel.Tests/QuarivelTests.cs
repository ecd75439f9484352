/*
 * Exercises the app-side library in process. EventManager maps the first command-line argument to
 * an event. UpdateManager compares the installed app-* folders with a release manifest served by
 * Feed, and it starts the installed updater. VersionManager and PruningHelper are checked against
 * folders named by version, where ordering must be numeric so that 1.10.0 ranks above 1.9.0 and
 * 1.2.0.
 */
using System;
using System.IO;
using System.Linq;
using Quarivel.Events;
using Quarivel.Shared.Helpers;
using Quarivel.Updates;
using Xunit;

namespace Quarivel.Tests
{
    /// <summary>The app-side library: verbs answered, release checks, latest app dir, starting the updater.</summary>
    public class QuarivelTests
    {
        /// <summary>
        /// One instance of each event, in the order an aware app passes them; FindEvent chooses
        /// among these.
        /// </summary>
        static readonly QuarivelEvent[] Events = { new InstallEvent(), new FirstRunEvent(), new UpdateEvent(), new UninstallEvent() };

        [Fact]
        public void Events_AnswerTheirVerbs_OnlyFirstRunLetsTheAppRun()
        {
            // Every verb except firstrun must make the app exit after handling.
            foreach (var verb in new[] { "install", "update", "uninstall" })
                Assert.True(EventManager.FindEvent(new[] { verb }, Events).ExitsAfterHandling, verb);
            // Only the first argument selects the event; trailing arguments such as "-c 1" don't
            // prevent a match.
            Assert.IsType<FirstRunEvent>(EventManager.FindEvent(new[] { "firstrun", "-c", "1" }, Events));
            Assert.False(EventManager.FindEvent(new[] { "firstrun" }, Events).ExitsAfterHandling);
            // With no recognised verb, or no arguments at all, no event is found.
            Assert.Null(EventManager.FindEvent(new[] { "-c", "1" }, Events));
            Assert.Null(EventManager.FindEvent(new string[0], Events));
        }

        [Fact]
        public void TryGetNextReleaseVersion_FindsANewerRelease_OrNone()
        {
            // A unique company name gives this test its own folder under the real temp path, which
            // the manager uses whatever the sandbox is; the finally block deletes that folder.
            var company = "qt" + Guid.NewGuid().ToString("N");
            using (var box = new Sandbox())
            {
                // Dir creates install/app-1.9.0 and returns it; its parent is the install folder,
                // so 1.9.0 is the installed version.
                var install = Path.GetDirectoryName(box.Dir("install", "app-1.9.0"));
                var feedDir = box.Dir("feed");
                // Of the two feed releases only 1.10.0 is newer than 1.9.0; a plain string
                // comparison would rank 1.9.0 above it.
                box.BuildAppNupkg(feedDir, "1.10.0");
                box.BuildAppNupkg(feedDir, "1.2.0");
                try
                {
                    using (var feed = new Feed(feedDir))
                    {
                        // 528040 is written into every manifest entry, and the test checks it is
                        // read back unchanged.
                        feed.WriteManifest(requiredDotNetFramework: 528040);
                        var manager = new UpdateManager(feed.Url + "RELEASES", "App", install, company, "Prod", string.Empty);

                        Assert.True(manager.TryGetNextReleaseVersion(out var next));
                        Assert.Equal("1.10.0", next.Version);
                        Assert.Equal(528040, next.RequiredDotNetFramework);

                        // Once app-1.10.0 exists the newest release counts as installed, so there
                        // is no next release and the out value is null.
                        Directory.CreateDirectory(Path.Combine(install, "app-1.10.0"));
                        Assert.False(manager.TryGetNextReleaseVersion(out next));
                        Assert.Null(next);
                    }
                    // Checking for releases must leave no working folder behind under the
                    // company's temp folder.
                    Assert.Empty(Directory.GetDirectories(Path.Combine(Path.GetTempPath(), "quarivel", company, "Prod")));
                }
                finally
                {
                    Directory.Delete(Path.Combine(Path.GetTempPath(), "quarivel", company), true);
                }
            }
        }

        [Fact]
        public void VersionManager_LatestAppDirByVersion_LocalUpdateWhenNewerThanRunning()
        {
            using (var box = new Sandbox())
            {
                var install = box.Dir("install");
                // With no app-* folders, the install folder itself is returned.
                Assert.Equal(install, new VersionManager(install).GetLatestAppDirPath());
                // app-x and packages are not versioned app folders and must be ignored.
                foreach (var dir in new[] { "app-1.2.0", "app-1.10.0", "app-1.9.0", "app-x", "packages" }) box.Dir("install", dir);

                Assert.Equal(Path.Combine(install, "app-1.10.0"), new VersionManager(install).GetLatestAppDirPath());
                var manager = new UpdateManager("http://127.0.0.1/RELEASES", "App", install, "Co", "Prod", string.Empty);
                // A trailing slash on the running folder is tolerated; 1.9.0 is older than the
                // latest 1.10.0, so a local update is available.
                Assert.True(manager.IsLocalUpdateAvailable(Path.Combine(install, "app-1.9.0") + "/"));
                Assert.False(manager.IsLocalUpdateAvailable(Path.Combine(install, "app-1.10.0")));
                // A folder outside the install, here the sandbox root, gives false.
                Assert.False(manager.IsLocalUpdateAvailable(box.Root));
            }
        }

        [Fact]
        public void Update_StartsTheInstalledUpdaterWithUpdateApp()
        {
            using (var box = new Sandbox())
            {
                // The space in "install dir" checks that the path reaches the updater as a single
                // argument.
                var install = box.Dir("install dir");
                // A non-aware compiled exe sits where the updater is looked for, so its args.txt
                // records how it was started.
                Sandbox.CompileExe(Path.Combine(install, "ProdUpdater.exe"), "1.0.0.0", false);

                new UpdateManager("http://127.0.0.1:1/RELEASES", "App", install, "Co", "Prod", string.Empty).Update();

                var log = Path.Combine(install, "args.txt");
                Assert.True(Sandbox.WaitFor(() => File.Exists(log)));
                // The log shows the argument order: the verb first, then each option flag followed
                // by its value, with flags in alphabetical order.
                Assert.Equal($"updateApp|--appName|App|--company|Co|--installDirectoryPath|{install}|--product|Prod|--releaseManifestUrl|http://127.0.0.1:1/RELEASES\n", File.ReadAllText(log));
            }
        }

        [Fact]
        public void Pruning_KeepsTheTwoNewestAppDirsAndTheNewestNupkg()
        {
            using (var box = new Sandbox())
            {
                var install = box.Dir("install");
                // Versions are created out of order, so pruning must sort them numerically: app
                // 1.10.0 and 1.9.0 stay, 1.2.0 goes, and only the 1.10.0 nupkg remains.
                foreach (var version in new[] { "1.9.0", "1.10.0", "1.2.0" })
                {
                    box.Dir("install", "app-" + version);
                    box.BuildAppNupkg(box.Dir("install", "packages"), version);
                }

                PruningHelper.PruneAppDirs(install);
                PruningHelper.PruneNupkgs(Path.Combine(install, "packages"));

                // OrderBy is only there to make the comparison stable; in ordinal order app-1.10.0
                // comes before app-1.9.0.
                Assert.Equal(new[] { "app-1.10.0", "app-1.9.0" }, VersionHelper.GetAppDirs(install).Select(Path.GetFileName).OrderBy(n => n));
                Assert.Equal(new[] { "App.1.10.0.nupkg" }, Directory.GetFiles(Path.Combine(install, "packages")).Select(Path.GetFileName));
            }
        }
    }
}
