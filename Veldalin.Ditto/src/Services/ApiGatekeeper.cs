/*
 * Guards calls to the Veldalin API against rate limiting. Before each call it checks the limits
 * stored from the previous response, and if fewer than ten requests remain it waits until the
 * reset time while the progress view model shows a pause state. The call then runs under a retry
 * policy, and the limits in its response are stored for the next call.
 */
using System;
using System.Threading.Tasks;
using Polly;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Services
{
    public interface IApiGatekeeper
    {
        Task<IVeldalinResponse<T>> ExecuteApiAsync<T>(Func<Task<IVeldalinResponse<T>>> func) where T : class;

        void StoreCurrentRateLimit(
            int rateLimitRemaining,
            DateTimeOffset rateLimitResetTime);

        Task WaitForApiAccess();
    }

    public class ApiGatekeeper : IApiGatekeeper
    {
        private const int MinimumRateLimitRemaining = 10;

        private readonly ProgressVm _progressVm;

        /// <summary>
        /// Both fields start at their defaults, so the first call sees 0 remaining but a reset time
        /// far in the past, and therefore does not wait.
        /// </summary>
        private DateTimeOffset _rateLimitResetTime;
        private int _rateLimitRemaining;

        public ApiGatekeeper(ProgressVm progressVm) => _progressVm = progressVm;

        public async Task<IVeldalinResponse<T>> ExecuteApiAsync<T>(Func<Task<IVeldalinResponse<T>>> func) where T : class
        {
            await WaitForApiAccess().ConfigureAwait(false);

            // Three retries one second apart: a call that keeps throwing runs four times with
            // about three seconds of waiting, then the last exception propagates and the stored
            // limits stay unchanged.
            IVeldalinResponse<T> response = await RetryPolicy
                .ExecuteAsync(func)
                .ConfigureAwait(false);

            StoreCurrentRateLimit(response);

            return response;
        }

        public void StoreCurrentRateLimit(int rateLimitRemaining, DateTimeOffset rateLimitResetTime)
        {
            _rateLimitResetTime = rateLimitResetTime;
            _rateLimitRemaining = rateLimitRemaining;
        }

        public async Task WaitForApiAccess()
        {
            if (_rateLimitRemaining < MinimumRateLimitRemaining)
            {
                // Example: 5 remaining with the reset 30 s ahead waits 30 s; a reset time already
                // past gives a non-positive span and no wait.
                TimeSpan timeUntilAccess = _rateLimitResetTime - DateTimeOffset.UtcNow;

                if (timeUntilAccess.Ticks > 0)
                {
                    _progressVm.PushPauseState(_rateLimitResetTime);

                    try
                    {
                        await Task.Delay(timeUntilAccess, GlobalCancellation.Token).ConfigureAwait(false);
                    }
                    finally
                    {
                        // Popped in finally so the pause state is cleared even when the global
                        // token cancels the delay and the cancellation exception propagates.
                        _progressVm.PopPauseState();
                    }
                }
            }
        }

        private void StoreCurrentRateLimit(IVeldalinResponse result)
        {
            StoreCurrentRateLimit(result.RateLimitRemaining, result.RateLimitResetTime);
        }
        
        private static readonly TimeSpan RetryDelay = TimeSpan.FromSeconds(1);
        /// <summary>
        /// Handles every exception type, and only thrown errors cause a retry; a returned response
        /// is never retried.
        /// </summary>
        private static readonly IAsyncPolicy RetryPolicy = Policy
            .Handle<Exception>()
            .WaitAndRetryAsync(
                retryCount: 3,
                sleepDurationProvider: retryAttempt => RetryDelay);
    }
}
