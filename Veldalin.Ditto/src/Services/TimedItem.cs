/*
 * A named, bindable stopwatch that raises change notifications for its elapsed time once a second
 * while running. It can start child timers, and stopping it stops them all. Start must be called
 * before Stop, because Stop uses the dispatcher timer that Start creates.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Services
{
    public class TimedItem : BaseVm
    {
        private readonly Stopwatch _stopWatch = new Stopwatch();
        private readonly ObservableCollection<TimedItem> _timedItems = new ObservableCollection<TimedItem>();
        /// <summary>
        /// The hh part shows only the hours component, so 25 hours displays as 01:00:00.
        /// </summary>
        private string _elapsedTimeFormat = @"hh\:mm\:ss";
        private System.Windows.Threading.DispatcherTimer _timer;

        public TimedItem(string timerName)
        {
            TimerName = timerName;
        }

        public TimeSpan ElapsedTime => _stopWatch.Elapsed;

        public string ElapsedTimeString => _stopWatch.Elapsed.ToString(_elapsedTimeFormat);

        public string TimerName { get; }

        public bool IsRunning => _stopWatch.IsRunning;

        public void Start()
        {
            // Each Start makes a new DispatcherTimer, which ticks on the dispatcher of the thread
            // that called Start.
            _timer = new System.Windows.Threading.DispatcherTimer();
            _timer.Tick += DispatcherTimerTick;
            _timer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            _timer.Start();

            // Restart zeroes the elapsed time, so starting again discards earlier time.
            _stopWatch.Restart();
        }

        public void Stop()
        {
            _stopWatch.Stop();
            _timer.Stop();

            foreach (var subTimer in _timedItems) subTimer.Stop();

            // One last notification lets bindings show the exact stopped time instead of the value
            // from the last tick.
            UpdateElapsedTime();
        }

        public TimedItem StartSubTimer(string timerName)
        {
            var subTimer = new TimedItem(timerName);
            _timedItems.Add(subTimer);

            subTimer.Start();

            return subTimer;
        }

        private void UpdateElapsedTime()
        {
            OnPropertyChanged(nameof(ElapsedTime));
            OnPropertyChanged(nameof(ElapsedTimeString));
        }

        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            UpdateElapsedTime();
        }
    }
}
