/*
 * Reads, adds and removes analytic event rows in the ExtractAnalytic context. Each event carries a
 * key, a property map, company and project ids, app and OS versions and a timestamp. Every
 * operation is one delegate run through the injected context resolver.
 */
using Veldalin.DB.Contexts;
using Veldalin.DB.Extensions;
using Veldalin.DB.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.DB.Repositories
{
    public class ExtractAnalyticRepository : IExtractAnalyticRepository
    {
        private readonly IDbContextResolver<ExtractAnalyticContext> _dbContextResolver;

        public ExtractAnalyticRepository(IDbContextResolver<ExtractAnalyticContext> dbContextResolver)
        {
            _dbContextResolver = dbContextResolver;
        }

        public IReadOnlyList<ExtractAnalytic> GetExtractAnalytics(int count)
        {
            // Take with no OrderBy returns up to count rows in whatever order the database yields
            // them; count 0 gives an empty list.
            return _dbContextResolver.Read(context => context.ExtractAnalytics.Take(count).ToList());
        }

        public void Insert(string key, IReadOnlyDictionary<string, object> properties, long companyId, long projectId, string appVersion, string osVersion, DateTimeOffset timestamp)
        {
            var record = new ExtractAnalytic(key, properties, companyId, projectId, appVersion, osVersion, timestamp);
            _dbContextResolver.DoAndSave(context =>
            {
                context.ExtractAnalytics.Add(record);
                context.SaveChanges();
            });
        }

        public void Delete(List<long> ids)
        {
            _dbContextResolver.DoAndSave(context =>
            {
                // The query is deferred: Any runs it once to test for matches and RemoveRange
                // enumerates it again to load the rows.
                var extractAnalytics = context.ExtractAnalytics.Where(analytic => ids.Contains(analytic.Id));

                // An empty id list, or ids that match nothing, returns without calling
                // SaveChanges.
                if (!extractAnalytics.Any()) return;

                context.ExtractAnalytics.RemoveRange(extractAnalytics);
                context.SaveChanges();
            });
        }
    }
}
