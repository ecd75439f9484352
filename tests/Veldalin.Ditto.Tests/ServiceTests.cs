/*
 * Runs Ditto's services against a FakePlatform through the same container the extract pipeline
 * uses. These tests cover the gatekeeper's rate-limit pause, its retries, and the bulk sending of
 * stored analytics. Two tests need no server. One checks the per-folder file-rename CSVs written
 * by ErrorLogger. The other checks that saved settings reach a new SettingsService through
 * user.config.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.DB.Repositories;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.Settings;
using Veldalin.Ditto.ViewModels;
using Xunit;

namespace Veldalin.Ditto.Tests
{
    public class ServiceTests
    {
        [Fact]
        public async Task RateLimit_FewCallsLeft_GatekeeperWaitsForTheResetAndShowsThePause()
        {
            using (var platform = new FakePlatform())
            {
                // The reset time is in Unix seconds, about two seconds ahead. The header object is
                // sent as X-Rate-Limit-Limit, X-Rate-Limit-Remaining and X-Rate-Limit-Reset.
                var reset = DateTimeOffset.UtcNow.AddSeconds(2).ToUnixTimeSeconds();
                platform.Json("GET /rest/v1.0/me", new { Id = 1 }, headers: new { X_Rate_Limit_Limit = 3600, X_Rate_Limit_Remaining = 5, X_Rate_Limit_Reset = reset });
                var container = TestHost.PipelineContainer(platform, new TestErrorLogger());
                var gatekeeper = container.GetInstance<IApiGatekeeper>();
                var client = container.GetInstance<IVeldalinClient>();
                var progress = container.GetInstance<ProgressVm>();
                // GlobalCancellation is static and shared by all tests, so it is reset before
                // these calls.
                GlobalCancellation.Reset();

                // The first call goes through and reports 5 remaining; the second call then waits
                // until the reset time.
                var first = await gatekeeper.ExecuteApiAsync(client.Me.ShowAsync);
                var watch = Stopwatch.StartNew();
                var second = gatekeeper.ExecuteApiAsync(client.Me.ShowAsync);
                // This pause gives the second call time to start waiting before the progress state
                // is read.
                await Task.Delay(200);
                Assert.Equal(ProcessingStatus.PausingForQuota, progress.ProcessingStatus);
                Assert.StartsWith("Waiting for the API rate limit to reset at", progress.Text);
                await second;

                Assert.Equal(5, first.RateLimitRemaining);
                // The reset has only whole-second precision, so besides reaching it the call must
                // also have taken over half a second.
                Assert.True(DateTimeOffset.UtcNow.ToUnixTimeSeconds() >= reset && watch.ElapsedMilliseconds > 500);
                // Once the wait ends, the status goes back to Running.
                Assert.Equal(ProcessingStatus.Running, progress.ProcessingStatus);
            }
        }

        [Fact]
        public async Task ApiCall_FailingTwice_IsRetriedByTheGatekeeper()
        {
            using (var platform = new FakePlatform())
            {
                var calls = 0;
                // Calls 1 and 2 answer 500 and call 3 answers 200, so success needs two retries.
                platform.On("GET /rest/v1.0/me", (r, b) => (++calls < 3 ? 500 : 200, "{\"id\":9,\"login\":\"a@b.example\"}", null));
                var container = TestHost.PipelineContainer(platform, new TestErrorLogger());

                var me = await container.GetInstance<IApiGatekeeper>().ExecuteApiAsync(container.GetInstance<IVeldalinClient>().Me.ShowAsync);

                Assert.Equal(9, me.ResponseObject.Id);
                Assert.Equal(3, calls);
            }
        }

        [Fact]
        public async Task Analytics_StoredEventsAreSentInBulkPerCompany_ThenDeleted()
        {
            using (var platform = new FakePlatform())
            {
                // The bulk endpoint simply answers {} with status 200.
                platform.Json("POST /rest/v1.0/analytics/bulk", new { });
                var container = TestHost.PipelineContainer(platform, new TestErrorLogger());
                var analytics = container.GetInstance<AnalyticsService>();
                var repository = container.GetInstance<IExtractAnalyticRepository>();
                // The analytics database lives in the shared app-data folder, so events left by
                // earlier tests are removed first.
                repository.Delete(repository.GetExtractAnalytics(1000).Select(a => a.Id).ToList());

                // Disposing the tracked event stores it, including the property added before
                // disposal; the count of 2 below depends on both disposals.
                using (var ev = analytics.TimeAndTrackEvent(7, 42, "ux.test.one", ("tool_name", "RFIs")))
                    ev.AddProperty("num_entities", 3);
                analytics.TimeAndTrackEvent(8, 43, "ux.test.two").Dispose();
                Assert.Equal(2, repository.GetExtractAnalytics(100).Count);

                analytics.SendBulkAnalytics();
                // Waits in 100 ms steps, up to about 10 seconds, until sending has emptied the
                // store.
                for (var i = 0; i < 100 && repository.GetExtractAnalytics(100).Count > 0; i++) await Task.Delay(100);

                Assert.Empty(repository.GetExtractAnalytics(100));
                var bodies = platform.Bodies.Where(b => b.Contains("analytic_events")).ToList();
                // Two companies give two request bodies, each carrying its company id and event in
                // snake_case fields.
                Assert.Equal(2, bodies.Count);
                Assert.Contains(bodies, b => b.Contains("\"company_id\":7") && b.Contains("ux.test.one") && b.Contains("\"num_entities\":3") && b.Contains("\"project_id\":42"));
                Assert.Contains(bodies, b => b.Contains("\"company_id\":8") && b.Contains("ux.test.two"));
            }
        }

        [Fact]
        public void FileMapping_SavedAfterEachRun_KeepsEachHeaderOnItsOwnLine_AndEachRowOnce()
        {
            var output = TestHost.NewDir("map");
            var logger = new ErrorLogger();
            // Mappings are kept per directory. The root file also receives the Docs rows, while
            // Docs gets a file of its own.
            logger.LogFileMapping(output, "a.txt,a_1.txt");
            logger.LogFileMapping(Path.Combine(output, "Docs"), "b.txt,b_1.txt");
            // Each save writes a header and then only the rows logged since the previous save. So
            // a and b appear once, and c follows a second header.
            logger.SaveFileMapping(output);
            logger.LogFileMapping(Path.Combine(output, "Docs"), "c.txt,c_1.txt");
            logger.SaveFileMapping(output);

            const string header = "Original File Name,Modified File Name";
            Assert.Equal(new[] { header, "a.txt,a_1.txt", "b.txt,b_1.txt", header, "c.txt,c_1.txt" },
                File.ReadAllLines(Path.Combine(output, "File Rename Information.csv")));
            Assert.Equal(new[] { header, "b.txt,b_1.txt", header, "c.txt,c_1.txt" },
                File.ReadAllLines(Path.Combine(output, "Docs", "File Rename Information.csv")));
        }

        [Fact]
        public void Settings_DeveloperOptionsAndExtractInfo_RoundTripThroughUserConfig()
        {
            var settings = TestHost.NewSettingsService();
            // The API uses port 8081 and OAuth uses port 8082, both over http on loopback.
            settings.SaveDeveloperOptions(new HostConfigurationOptions("http", "127.0.0.1", 8081), new HostConfigurationOptions("http", "127.0.0.1", 8082));
            settings.ExtractInfo.SelectedCompany = "Acme";
            settings.SaveExtractInfo();

            // These in-memory changes are never saved, so the new instance must show the saved
            // values.
            settings.DeveloperOptions.VeldalinApiHost = "changed.example";
            settings.ExtractInfo.SelectedCompany = "Other";
            var reread = TestHost.NewSettingsService();

            Assert.Equal("127.0.0.1", reread.DeveloperOptions.VeldalinApiHost);
            Assert.Equal(8081, reread.DeveloperOptions.VeldalinApiPort);
            Assert.Equal(8082, reread.DeveloperOptions.VeldalinOAuthPort);
            Assert.Equal("http", reread.DeveloperOptions.VeldalinOAuthProtocol);
            Assert.Equal("Acme", reread.ExtractInfo.SelectedCompany);
            // The values are persisted in user.config under the app-data folder.
            var file = File.ReadAllText(Path.Combine(TestHost.AppDataDir, "user.config"));
            Assert.Contains("8082", file);
            Assert.Contains("Acme", file);
        }
    }
}
