/*
 * Sends one analytics event through a pipe opened for that call and closed after the reply. It
 * returns the service's boolean result, or logs the exception and returns false when anything
 * throws.
 */
using Veldalin.Vdc.Navisworks.AnalyticsService;
using Veldalin.Vdc.Navisworks.Helpers;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class AnalyticsMediator : MediatorBase, IAnalyticsMediator
    {
        public async Task<bool> TrackEventAsync(long? companyId, string key, Dictionary<string, object> properties)
        {
            try
            {
                var client = PipeFactory.CreateAnalyticsPipe();
                // ConfigureAwait(false) lets the close and the return run off the caller's
                // synchronization context.
                var result = await client.TrackEventAsync(companyId, key, properties).ConfigureAwait(false);
                PipeFactory.EnsureClose(client);
                return result;
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                return false;
            }
        }
    }
}
