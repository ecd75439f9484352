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
                // by another consumer first; DequeueAsync then waits, or throws once the queue is
                // completed and empty, which ends this consumer like an empty queue.
                try
                {
                    item = await queue.DequeueAsync(token);
                }
                catch (System.InvalidOperationException)
                {
                    return (false, item);
                }
            }

            return (itemAvailable, item);
        }
    }
}
