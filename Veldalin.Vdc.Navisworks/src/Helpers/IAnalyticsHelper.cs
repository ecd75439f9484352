/*
 * Subscriber contract that asynchronously tracks an event by key with a property dictionary; the
 * company id is nullable.
 */
using Veldalin.Vdc.Utilities;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.Helpers {
    public interface IAnalyticsHelper : ISubscriber {
        Task TrackEventAsync(long? companyId, string key, Dictionary<string, object> properties);
    }
}
