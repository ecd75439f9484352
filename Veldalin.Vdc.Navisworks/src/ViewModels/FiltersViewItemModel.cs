#region using

using Veldalin.Vdc.Utilities;

#endregion

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    /// <summary>
    /// This is a filter list row that pairs any data item with its label and its checked and
    /// visible flags.
    /// </summary>
    public class FiltersViewItemModel<T> : BindableBase
    {
        /// <summary>
        /// Whether or not a filter item should be displayed
        /// </summary>
        private bool _isVisible = true;

        /// <summary>
        /// Whether or not a filter item is checked
        /// </summary>
        private bool _isChecked;

        /// <summary>
        /// The generic data associated with a filter item
        /// </summary>
        public T Data { get; internal set; }

        /// <summary>
        /// The display name of a filter item
        /// </summary>
        public string Text { get; internal set; }

        /// <summary>
        /// Whether or not a filter item should be displayed
        /// </summary>
        public bool IsVisible
        {
            get => _isVisible;

            set => SetField(ref _isVisible, value);
        }

        /// <summary>
        /// Whether or not a filter item is checked
        /// </summary>
        public bool IsChecked
        {
            get => _isChecked;

            set => SetField(ref _isChecked, value);
        }
    }
}
