/*
 * A ComboBox with text filtering, a clear command and an OnChange command that runs whenever the
 * drop-down closes. Setting SearchTerm stores the term, installs OnItemsFilter as the Items view
 * filter and raises PropertyChanged; the filter matches items by case-insensitive substring on
 * their DisplayMemberPath property or on ToString. Closing the drop-down, or running
 * ClearSelection, resets SearchTerm to empty and then executes OnChange with OnChangeParameter.
 * The remaining dependency properties only carry flags, texts and images for a template.
 */
namespace Veldalin.Vdc.Utilities.Templates
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Modelo para ComboBox o Select con buscador
    /// </summary>
    public class ComboBoxSearchableModel : ComboBox, INotifyPropertyChanged
    {
        /// <summary>
        /// Clears SelectedItem and then runs the same close handler, so OnChange also fires after a
        /// clear.
        /// </summary>
        public RelayCommand ClearSelection { get; }
        /// <summary>
        /// Shared between SearchTerm and OnItemsFilter; an empty term matches any item whose text
        /// can be read.
        /// </summary>
        private string _searchTerm = string.Empty;

        public static readonly DependencyProperty CanClearProperty =
            DependencyProperty.RegisterAttached("CanClear", typeof(bool), typeof(ComboBoxSearchableModel),
                new PropertyMetadata(false));

        public static readonly DependencyProperty CanSearchProperty =
            DependencyProperty.RegisterAttached("CanSearch", typeof(bool), typeof(ComboBoxSearchableModel),
                new PropertyMetadata(false));

        public static readonly DependencyProperty HoverBordersProperty =
            DependencyProperty.RegisterAttached("HoverBorders", typeof(bool), typeof(ComboBoxSearchableModel),
                new PropertyMetadata(false));

        /// <summary>
        /// No metadata, so IsLoading reads false until set.
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty = DependencyProperty.RegisterAttached("IsLoading",
            typeof(bool), typeof(ComboBoxSearchableModel));

        public static readonly DependencyProperty EmptyMessageLine1Property =
            DependencyProperty.RegisterAttached("EmptyMessageLine1", typeof(string),
                typeof(ComboBoxSearchableModel));

        public static readonly DependencyProperty EmptyMessageLine2Property =
            DependencyProperty.RegisterAttached("EmptyMessageLine2", typeof(string),
                typeof(ComboBoxSearchableModel));

        public static DependencyProperty OnChangeProperty =
            DependencyProperty.RegisterAttached("OnChange", typeof(ICommand), typeof(ComboBoxSearchableModel));

        public static DependencyProperty OnChangeParameterProperty =
            DependencyProperty.RegisterAttached("OnChangeParameter", typeof(object), typeof(ComboBoxSearchableModel));

        public static readonly DependencyProperty PathSpinnerProperty =
            DependencyProperty.RegisterAttached("PathSpinner", typeof(DrawingImage), typeof(ComboBoxSearchableModel));

        public static readonly DependencyProperty PlaceholderProperty =
            DependencyProperty.RegisterAttached("Placeholder", typeof(string), typeof(ComboBoxSearchableModel));

        /// <summary>
        /// The only flag here that defaults to true.
        /// </summary>
        public static readonly DependencyProperty IsValidProperty =
            DependencyProperty.RegisterAttached("IsValid", typeof(bool), typeof(ComboBoxSearchableModel),
                new PropertyMetadata(true));

        public ComboBoxSearchableModel()
        {
            this.ClearSelection = new RelayCommand(_ =>
            {
                this.SelectedItem = null;
                this.OnPreviewDropDownClosed(this, null);
            });

            // Subscribed once per instance; the handler runs after the drop-down has closed.
            this.DropDownClosed += this.OnPreviewDropDownClosed;
        }

        /// <summary>
        /// These CLR wrappers only forward to GetValue and SetValue.
        /// </summary>
        public bool CanClear
        {
            get { return (bool)this.GetValue(CanClearProperty); }
            set { this.SetValue(CanClearProperty, value); }
        }

        public bool CanSearch
        {
            get { return (bool)this.GetValue(CanSearchProperty); }
            set { this.SetValue(CanSearchProperty, value); }
        }

        public bool HoverBorders
        {
            get { return (bool)this.GetValue(HoverBordersProperty); }
            set { this.SetValue(HoverBordersProperty, value); }
        }

        public bool IsLoading
        {
            get { return (bool)this.GetValue(IsLoadingProperty); }
            set { this.SetValue(IsLoadingProperty, value); }
        }

        public bool IsValid
        {
            get { return (bool)this.GetValue(IsValidProperty); }
            set { this.SetValue(IsValidProperty, value); }
        }

        public DrawingImage PathSpinner
        {
            get { return (DrawingImage)this.GetValue(PathSpinnerProperty); }
            set { this.SetValue(PathSpinnerProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)this.GetValue(PlaceholderProperty); }
            set { this.SetValue(PlaceholderProperty, value); }
        }

        public string EmptyMessageLine1
        {
            get { return (string)this.GetValue(EmptyMessageLine1Property); }
            set { this.SetValue(EmptyMessageLine1Property, value); }
        }

        public string EmptyMessageLine2
        {
            get { return (string)this.GetValue(EmptyMessageLine2Property); }
            set { this.SetValue(EmptyMessageLine2Property, value); }
        }

        public ICommand OnChange
        {
            get { return (ICommand)this.GetValue(OnChangeProperty); }
            set { this.SetValue(OnChangeProperty, value); }
        }

        public object OnChangeParameter
        {
            get { return this.GetValue(OnChangeParameterProperty); }
            set { this.SetValue(OnChangeParameterProperty, value); }
        }

        private void OnPreviewDropDownClosed(object sender, EventArgs e)
        {
            // Reads OnChange from the sender; from DropDownClosed and from ClearSelection the
            // sender is this control.
            var command = (ICommand)((DependencyObject)sender).GetValue(OnChangeProperty);
            // Resetting the term re-filters with an empty pattern, but only when it was not empty
            // already, before OnChange runs.
            this.SearchTerm = string.Empty;

            if (command == null)
            {
                return;
            }

            // OnChangeParameter is read from this control; CanExecute is not consulted.
            command.Execute(this.OnChangeParameter);
        }

        public string SearchTerm
        {
            get { return this._searchTerm; }
            set
            {
                // Ordinal comparison; setting the same value does nothing, so the filter and
                // notification are skipped.
                if (this._searchTerm != value)
                {
                    this._searchTerm = value;
                    // Assigning the filter makes the view re-run OnItemsFilter over all items.
                    this.Items.Filter = this.OnItemsFilter;
                    this.OnPropertyChanged(propertyName: nameof(this.SearchTerm));
                }
            }
        }

        private bool OnItemsFilter(object item)
        {
            // Both term and value are lowered with the current culture, so "ab" matches "xABy".
            var pattern = this._searchTerm.ToLower();
            string value;

            // Looked up by plain name on the item's runtime type; a path naming no such property,
            // including a nested path like "A.B", hides the item.
            var property = item.GetType().GetProperty(this.DisplayMemberPath);

            if (string.IsNullOrEmpty(this.DisplayMemberPath))
            {
                // With no DisplayMemberPath the item's ToString text is matched.
                value = item.ToString();
            }
            else if (property != null)
            {
                // A null property value is read as an empty string.
                value = property.GetMethod.Invoke(item, null)?.ToString() ?? string.Empty;
            }
            else
            {
                return false;
            }

            return value.ToLower().Contains(pattern);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
