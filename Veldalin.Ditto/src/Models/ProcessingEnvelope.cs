/*
 * Wraps an item with a count of how many times processing has been tried.
 */
namespace Veldalin.Ditto.Models
{
    public class ProcessingEnvelope<T>
    {
        public const int MaxProcessingAttempts = 3;

        public ProcessingEnvelope(T item)
        {
            Item = item;
        }

        public T Item { get; }

        public int ProcessingAttempts { get; private set; }

        /// <summary>
        /// The count rises before the compare, so the first two calls return true and the third
        /// returns false.
        /// </summary>
        public bool ShouldAttemptAgain()
        {
            ProcessingAttempts++;

            return ProcessingAttempts < MaxProcessingAttempts;
        }
    }
}
