/*
 * A dialog whose header, message and two button texts are bindable properties raising
 * PropertyChanged. YesClick sets Result to Yes and CancelClick to Cancel, each then closing;
 * Result starts as Cancel, so any close that skips YesClick reports Cancel.
 */
using System.Windows;
using System.ComponentModel;
using System.Windows.Controls;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Utilities.Templates
{
    /// <summary>
    /// Presupposes initial view.  This is denoted by CustomDialog.xaml.
    /// </summary>
    public partial class CustomDialog : INotifyPropertyChanged
    {
        private string _messageText = string.Empty;
        private string _headerText = string.Empty;
        /// <summary>
        /// Defaults come from the resource strings and stay unless the four-argument constructor or
        /// a setter replaces them.
        /// </summary>
        private string _firstButtonText = Properties.Resources.YesContinue; // First button default text
        private string _secondButtonText = Properties.Resources.Cancel; // Second button default text

        public MessageBoxResult Result { get; set; } = MessageBoxResult.Cancel;
        public CustomDialog()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Values are assigned after InitializeComponent, through the setters, so each raises
        /// PropertyChanged; passing null replaces the default button texts with null.
        /// </summary>
        public CustomDialog(string headerText, string messageText, string firstButtonText, string secondButtonText)
        {
            this.InitializeComponent();

            this.HeaderText = headerText;
            this.MessageText = messageText;
            this.FirstButtonText = firstButtonText;
            this.SecondButtonText = secondButtonText;
        }

        public string MessageText
        {
            get { return this._messageText; }
            set
            {
                // Setters notify on every assignment, even when the value is unchanged.
                this._messageText = value;
                this.OnPropertyChanged("MessageText");
            }
        }

        public string HeaderText
        {
            get { return this._headerText; }
            set
            {
                this._headerText = value;
                this.OnPropertyChanged("HeaderText");
            }
        }
        public string FirstButtonText
        {
            get { return this._firstButtonText; }
            set
            {
                this._firstButtonText = value;
                this.OnPropertyChanged("FirstButtonText");
            }
        }
        public string SecondButtonText
        {
            get { return this._secondButtonText; }
            set
            {
                this._secondButtonText = value;
                this.OnPropertyChanged("SecondButtonText");
            }
        }

        /// <summary>
        /// Occurs when any property value was changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notify interface about property changed
        /// </summary>
        /// <param name="propertyName">Any property name</param>
        public void OnPropertyChanged(string propertyName)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void YesClick(object sender, RoutedEventArgs e)
        {
            this.SetResultAndClose(MessageBoxResult.Yes);
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            this.SetResultAndClose(MessageBoxResult.Cancel);
        }

        /// <summary>
        /// Result is stored before Close, so the caller can read it as soon as Close returns.
        /// </summary>
        private void SetResultAndClose(MessageBoxResult selection)
        {
            this.Result = selection;
            this.Close();
        }
    }
}
