using Humanizer;
using Humanizer.Localisation;
using Veldalin.Ditto.Properties;
using Resources = Veldalin.Ditto.Properties.Resources;
using System;

namespace Veldalin.Ditto.ViewModels
{
    /// <summary>
    /// Overall progress: count, percentage, time remaining and the rate-limit pause state.
    /// </summary>
    public class ProgressVm : BaseVm
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of the view model
        /// </summary>
        public ProgressVm() { Reset(); }

        #endregion

        #region Backing Properties

        private string _text;
        private ProcessingStatus _processingStatus;
        private int _current;
        private int _max;
        private TimeSpan _timeRemaining;
        private TimeSpan _pausedTimeRemaining;
        private string _pausedText;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the description text.
        /// </summary>
        public string Text { get => _text; set => SetProperty(ref _text, value); }

        public ProcessingStatus ProcessingStatus { get => _processingStatus; set => SetProperty(ref _processingStatus, value); }

        /// <summary>
        /// Gets the current progress percentage as a double from 0-1 or 0-100 depending on the
        /// observer.
        /// </summary>
        public double PercentValue => Max == 0 ? 0 : (double)Current / Max;

        /// <summary>
        /// Gets/sets the current progress value.
        /// </summary>
        public int Current
        {
            get => _current;
            // Max does not raise PercentValue, so changing only Max leaves bound percentages
            // stale.
            set { if (SetProperty(ref _current, value)) OnPropertyChanged(nameof(PercentValue)); }
        }

        /// <summary>
        /// Gets/sets the maximum progress value.
        /// </summary>
        public int Max
        {
            get => _max;
            set { if(SetProperty(ref _max, value)) OnPropertyChanged(nameof(HasProgress)); }
        }

        /// <summary>
        /// Gets whether there is progress - max > 0
        /// </summary>
        public bool HasProgress => Max > 0;

        /// <summary>
        /// Gets/sets the time remaining to completion of the task
        /// </summary>
        public TimeSpan TimeRemaining
        {
            get => _timeRemaining;
            set
            {
                if (SetProperty(ref _timeRemaining, value))
                {
                    OnPropertyChanged(nameof(HasTimeRemaining));
                    OnPropertyChanged(nameof(TimeRemainingString));
                }
            }
        }

        /// <summary>
        /// Gets whether there is time remaining
        /// </summary>
        public bool HasTimeRemaining { get => TimeRemaining != TimeSpan.Zero; }

        /// <summary>
        /// Gets a human-friendly string that represents the time remaining to completion.
        /// </summary>
        public string TimeRemainingString
        {
            get
            {
                // Under a minute shows a fixed text; otherwise it shows up to two units with
                // minutes as the smallest, for example 1h 5m 30s shows as "1 hour, 5 minutes".
                if(TimeRemaining.TotalSeconds < 60)
                {
                    return Resources.LessThanMinute;
                }
                return TimeRemaining.Humanize(2, true, minUnit: TimeUnit.Minute);
            }
        }

        /// <summary>
        /// Pushes the current remaining time and text onto a stack then displays a message about
        /// being paused for quota until the time specified.  This is used to remember the value
        /// and reset it when the quota state is over and normal processing is resumed.
        /// </summary>
        /// <param name="rateLimitReset"></param>
        public void PushPauseState(DateTimeOffset rateLimitReset)
        {
            // Only one level is saved, so a second push before a pop overwrites the first saved
            // state.
            _pausedTimeRemaining = TimeRemaining;
            TimeRemaining = TimeSpan.Zero;
            _pausedText = Text;
            // The ":t" format gives the reset moment as a local short time.
            Text = $"{Resources.WaitingForRateLimitExpiry} {rateLimitReset.ToLocalTime():t}";
            ProcessingStatus = ProcessingStatus.PausingForQuota;
        }

        /// <summary>
        /// Pops a previously saved processing state to resume normal processing
        /// </summary>
        public void PopPauseState()
        {
            TimeRemaining = _pausedTimeRemaining;
            Text = _pausedText;
            ProcessingStatus = ProcessingStatus.Running;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Resets the progress bar without resetting the text
        /// </summary>
        public void ResetProgress()
        {
            Current = 0;
            Max = 0;
            TimeRemaining = TimeSpan.Zero;
        }

        /// <summary>
        /// Resets the vm
        /// </summary>
        public void Reset()
        {
            ProcessingStatus = ProcessingStatus.Running;
            Text = "";
            ResetProgress();            
        }

        #endregion
    }
}
