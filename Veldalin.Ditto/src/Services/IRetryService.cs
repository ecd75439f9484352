/*
 * Contract for retry decisions: whether to try again, and whether the current attempt is the last.
 */
using Polly;

namespace Veldalin.Ditto.Services
{
    public interface IRetryService
    {
        bool IsLastAttempt { get; }

        bool ShouldAttemptAgain();
    }
}
