/*
 * Holds one process-wide cancellation source; Cancel trips it at most once, and Reset disposes it
 * and creates a fresh one.
 */
using System.Threading;

namespace Veldalin.Ditto.Services
{
    public static class GlobalCancellation
    {
        private static CancellationTokenSource _source;

        static GlobalCancellation()
        {
            Reset();
        }

        /// <summary>
        /// Read from the current source on each access; tokens taken before Reset stay tied to the
        /// disposed source.
        /// </summary>
        public static CancellationToken Token => _source.Token;

        public static void Cancel()
        {
            if (!_source.IsCancellationRequested) _source.Cancel();
        }

        public static void Reset()
        {
            _source?.Dispose();
            _source = new CancellationTokenSource();
        }
    }
}
