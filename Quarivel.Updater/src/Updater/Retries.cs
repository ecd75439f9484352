/*
 * Retry policy for file operations: an IOException is retried up to ten times, 500 ms apart.
 */
namespace Quarivel.Updater
{
    using System;
    using System.IO;
    using Polly;

    internal static class Retries
    {
        internal static Policy IO { get; } = Policy
            .Handle<IOException>()
            .WaitAndRetry(10, _ => TimeSpan.FromMilliseconds(500));
    }
}
