/*
 * Keeps the most recent work-item durations in a fixed-size circular buffer and averages them to
 * estimate how long the remaining items will take.
 */
using System;

namespace Veldalin.Ditto.Models
{
    public class TimeEstimate
    {
        private readonly int _bufferSize;
        private readonly long[] _buffer;
        private int _numFilled;
        private int _position;

        public TimeEstimate(int bufferSize)
        {
            if (bufferSize <= 0) throw new ArgumentOutOfRangeException(nameof(bufferSize), bufferSize, "Value must be greater than 0");

            _bufferSize = bufferSize;
            _buffer = new long[_bufferSize];
        }

        public void AddTime(TimeSpan workItemElapsed)
        {
            // Wrapping happens before the write, so once the buffer is full each new time
            // overwrites the oldest.
            if (_position >= _bufferSize) _position = 0;

            _buffer[_position] = workItemElapsed.Ticks;

            _position++;

            // Until the buffer fills, only the first _numFilled slots hold data, and only those
            // are averaged.
            if (_numFilled < _bufferSize) _numFilled++;
        }

        private long GetAverageTimeTicks()
        {
            if (_numFilled == 0) return 0;

            long totalTicks = 0;
            for (var i = 0; i < _numFilled; i++) totalTicks += _buffer[i];
            // Integer division truncates: times of 3 and 4 ticks average to 3.
            return totalTicks / _numFilled;
        }

        public TimeSpan GetAverageTime()
        {
            return TimeSpan.FromTicks(GetAverageTimeTicks());
        }

        public TimeSpan GetEstimate(int remainingWorkItems)
        {
            // Example: an average of 2 seconds with 5 items left gives 10 seconds; zero or
            // negative counts give zero.
            if (remainingWorkItems > 0) return TimeSpan.FromTicks(GetAverageTimeTicks() * remainingWorkItems);

            return TimeSpan.Zero;
        }
    }
}
