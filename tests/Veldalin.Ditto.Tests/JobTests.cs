/*
 * Checks start-up housekeeping. From an empty app-data folder, the migration creates both database
 * files. Deleting runs older than 30 days then removes only the older extract request, together
 * with its attachment rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Veldalin.DB.Contexts;
using Veldalin.DB.Enums;
using Veldalin.DB.Models;
using Veldalin.DB.Repositories;
using Veldalin.Ditto.ViewModels;
using Xunit;

namespace Veldalin.Ditto.Tests
{
    public class JobTests
    {
        [Fact]
        public void Startup_MigratesBothDatabasesOnEmptyFolder_AndDeletesRunsOlderThan30Days()
        {
            // Removing the folder makes the migration start from nothing.
            if (Directory.Exists(TestHost.AppDataDir)) Directory.Delete(TestHost.AppDataDir, true);

            TestHost.MigrateLikeMainVm();
            var repository = new ExtractsRepository((Veldalin.DB.IDbContextResolver<ApplicationContext>)TestHost.NewDitto("Data.VeldalinApplicationContextResolver"));
            var old = repository.Insert(1, 2, "RFIs,1", "out", DateTimeOffset.UtcNow.AddDays(-31));
            var recent = repository.Insert(1, 2, "RFIs,1", "out", DateTimeOffset.UtcNow.AddDays(-29));
            repository.Insert(19, "RFIs", "rfi");
            // The attachment belongs to the 31-day-old request, so its count shows whether
            // deletion reached the dependent rows.
            repository.Insert(old.Id, 19, 1, 2, "http://127.0.0.1/a", "a.pdf", "out");

            // With a 30-day cutoff, the row dated -31 days goes and the row dated -29 days stays.
            repository.DeleteExtractRequests(30);

            Assert.True(File.Exists(Path.Combine(TestHost.AppDataDir, "Extracts.db")));
            Assert.True(File.Exists(Path.Combine(TestHost.AppDataDir, "ExtractAnalytics.db")));
            using (var context = new ApplicationContext())
                Assert.Equal(new[] { recent.Id }, context.ExtractRequests.Select(r => r.Id).ToArray());
            Assert.Equal(0, repository.GetAttachmentsCount(old.Id));
        }
    }
}
