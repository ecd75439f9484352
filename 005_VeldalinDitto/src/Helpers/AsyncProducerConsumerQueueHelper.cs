namespace Veldalin.Ditto.Helpers
{
    using System.Threading;
    using System.Threading.Tasks;

    using Nito.AsyncEx;

    internal static class AsyncProducerConsumerQueueHelper
    {
        /// <summary>
        /// Returns (false, default) once the queue is completed and empty instead of throwing;
        /// cancellation still throws.
        /// </summary>
        public static async Task<(bool ItemAvailable, T Item)> TryDequeueAsync<T>(
            this AsyncProducerConsumerQueue<T> queue,
            CancellationToken token)
        {
            var itemAvailable = await queue.OutputAvailableAsync(token);
            var item = default(T);
            if (itemAvailable)
            {
                // When several consumers share the queue, an item seen as available can be taken
                // by another consumer first, and DequeueAsync then waits or throws.
                item = await queue.DequeueAsync(token);
            }

            return (itemAvailable, item);
        }
    }
}
