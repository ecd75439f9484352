/*
 * Counts retry attempts against a fixed limit of three.
 */
namespace Veldalin.Ditto.Services
{
    public class RetryService : IRetryService
    {
        private const int MaxRetryAttempts = 3;

        public bool IsLastAttempt
        {
            get { return RetryAttempts >= MaxRetryAttempts; }
        }

        private int RetryAttempts { get; set; }

        /// <summary>
        /// The compare uses the count before the increment, so it returns true three times, then
        /// false; IsLastAttempt becomes true after the third call.
        /// </summary>
        public bool ShouldAttemptAgain()
        {
            return RetryAttempts++ < MaxRetryAttempts;
        }
    }
}
