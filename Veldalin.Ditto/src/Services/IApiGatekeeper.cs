/*
 * Contract for gating API calls. ExecuteApiAsync runs a call that returns an IVeldalinResponse,
 * WaitForApiAccess awaits permission to call, and StoreCurrentRateLimit records the remaining
 * request count and its reset time.
 */
using System;
using System.Threading.Tasks;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Exceptions;
using Polly;
using Serilog;

namespace Veldalin.Ditto.Services
{
    public interface IApiGatekeeper
    {
        Task<IVeldalinResponse<T>> ExecuteApiAsync<T>(Func<Task<IVeldalinResponse<T>>> func) where T : class;

        Task WaitForApiAccess();

        void StoreCurrentRateLimit(int rateLimitRemaining, DateTimeOffset rateLimitResetTime);
    }
}
