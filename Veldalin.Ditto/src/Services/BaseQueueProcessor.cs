using Nito.AsyncEx;

using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;
using Veldalin.Ditto.Models;

using System;
using System.Reactive.Disposables;
using System.Threading;
using System.Threading.Tasks;

namespace Veldalin.Ditto.Services
{
    /// <summary>
    /// Base for a queue worker: items are wrapped in envelopes, queued, and consumed one at a time
    /// by ProcessAsync until CompleteAdding is called and the queue drains.
    /// </summary>
    public abstract class BaseQueueProcessor<T>
    {
        protected readonly IErrorLogger _logger;
        protected readonly IRetryService _retryService;

        private AsyncProducerConsumerQueue<ProcessingEnvelope<T>> _queue
            = new AsyncProducerConsumerQueue<ProcessingEnvelope<T>>();
        private int _total;

        public BaseQueueProcessor(IErrorLogger errorLogger, IRetryService retryService)
        {
            _logger = errorLogger;
            _retryService = retryService;
        }

        public async Task EnqueueAsync(T item)
        {
            await _queue.EnqueueAsync(new ProcessingEnvelope<T>(item));
            // The count goes up only after the enqueue completes, so Total never includes an item
            // that failed to queue. It is a plain increment, so it assumes callers do not enqueue
            // concurrently.
            _total++;
        }

        /// <summary>
        /// Instructs this queue processor to stop processing items in the queue when all items have been
        /// consumed.
        /// </summary>
        public void CompleteAdding() => _queue.CompleteAdding();

        /// <summary>
        /// The total number of items that <see cref="EnqueueAsync"/> has been called with.
        /// </summary>
        public int Total => _total;

        public virtual async Task ProcessAsync(IProgress<bool> taskDoneProgress, IProgress<bool> taskItemDoneProgress)
        {
            try
            {
                while (true)
                {
                    // Returns false once adding is complete and the queue is empty. Global
                    // cancellation during the wait throws out of the loop instead.
                    var (success, result) = await _queue.TryDequeueAsync(GlobalCancellation.Token);
                    if (!success)
                    {
                        // the queue is complete, and we're done processing
                        return;
                    }

                    // if available, process that item
                    try
                    {
                        // Checked before each item so that a cancellation raised between dequeues
                        // stops work before the next item starts.
                        GlobalCancellation.Token.ThrowIfCancellationRequested();
                        await ProcessQueueItem(result, taskDoneProgress, taskItemDoneProgress, GlobalCancellation.Token);
                    }
                    catch (OperationCanceledException)
                    {
                        // if the cancellation is actually for global cancellation, throw it up to the caller
                        if(GlobalCancellation.Token.IsCancellationRequested)
                            throw;
                    }
                    catch (System.IO.IOException ex)
                    {
                        // IO failures end the whole loop rather than being reported and skipped.
                        // Note that "throw ex" resets the stack trace.
                        throw ex;
                    }
                    catch (Exception ex)
                    {
                        // Any other failure is reported and the loop moves on, so one bad item
                        // does not stop the rest of the queue.
                        BugsnagHelper.Error(ex, ("Method", "BaseQueueProcessor.ProcessAsync.Inner"), ("Message", ex.Message));
                    }
                }
            }
            catch(Exception ex)
            {
                BugsnagHelper.Error(ex, ("Method", "BaseQueueProcessor.ProcessAsync"), ("Message", ex.Message));
                throw;
            }
        }

        protected abstract Task ProcessQueueItem(ProcessingEnvelope<T> item, IProgress<bool> taskDoneProgress, IProgress<bool> taskItemProgress, CancellationToken cancellationToken);
    }
}
