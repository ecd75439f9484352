using Veldalin.Ditto.Properties;
using System;
using System.Runtime.CompilerServices;

namespace Veldalin.Ditto.ViewModels
{
    /// <summary>
    /// One line of progress, shown as "text - Progress current/max".
    /// </summary>
    public class ProgressItemVm : BaseVm
    {
        #region Constructor

        /// <summary>
        /// Initializes an instance of the view model
        /// </summary>
        public ProgressItemVm()
        {
            Reset();
        }

        #endregion

        #region Backing Properties

        private string _text;
        private int _current;
        private int _max;

        #endregion

        #region Properties

        /// <summary>
        /// Gets/sets the description text.
        /// </summary>
        public string Text
        {
            get { return _text; }
            // ProgressText is derived from Text, Current and Max, so each of their setters raises
            // it as well.
            set { if (SetProperty(ref _text, value)) OnPropertyChanged(nameof(ProgressText)); }
        }

        /// <summary>
        /// Gets the combined text and progress text for databinding
        /// </summary>
        public string ProgressText => $"{Text} - {Resources.Progress} {Current}/{Max}";

        /// <summary>
        /// Gets/sets the current progress value.
        /// </summary>
        public int Current
        {
            get { return _current; }
            set { if (SetProperty(ref _current, value)) OnPropertyChanged(nameof(ProgressText)); }
        }

        /// <summary>
        /// Gets/sets the maximum progress value.
        /// </summary>
        public int Max
        {
            get { return _max; }
            set
            {
                // A Max of 0 means no known total, and HasProgress turns false.
                if (SetProperty(ref _max, value))
                {
                    OnPropertyChanged(nameof(HasProgress));
                    OnPropertyChanged(nameof(ProgressText));
                }
            }
        }

        /// <summary>
        /// Gets whether there's progress - max > 0
        /// </summary>
        public bool HasProgress => Max > 0;

        #endregion

        #region Public methods

        /// <summary>
        /// Resets the vm
        /// </summary>
        public void Reset()
        {
            Text = "";
            Current = 0;
            Max = 0;
        }

        #endregion
    }
}
