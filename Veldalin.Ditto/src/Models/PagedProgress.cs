/*
 * An immutable progress snapshot for paged work: records handled so far, the total record count,
 * and an estimated time remaining, all set once in the constructor.
 */
using System;

namespace Veldalin.Ditto.Models
{
    public class PagedProgress
    {
        public PagedProgress(int currentRecordCount, int totalRecords, TimeSpan timeRemaining)
        {
            CurrentRecordCount = currentRecordCount;
            TotalRecords = totalRecords;
            TimeRemaining = timeRemaining;
        }

        public int CurrentRecordCount { get; }
        public int TotalRecords { get; }
        public TimeSpan TimeRemaining { get; }
    }
}
