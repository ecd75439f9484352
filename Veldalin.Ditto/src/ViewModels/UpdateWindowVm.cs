using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Mvvm;
using System.Windows;
using System.Windows.Input;

namespace Veldalin.Ditto.ViewModels
{
    /// <summary>
    /// View model for the update prompt window.
    /// </summary>
    public class UpdateWindowVm : BaseVm
    {
        /// <summary>
        /// Creates an instance of the object
        /// </summary>
        public UpdateWindowVm()
        {
            UpdateCommand = new DelegateCommand(_UpdateAsync);
            CloseCommand = new DelegateCommand(_Close);
        }

        /// <summary>
        /// Gets the command to run when the update button is clicked
        /// </summary>
        public ICommand UpdateCommand { get; }

        /// <summary>
        /// Gets the command to run when the close button is clicked
        /// </summary>
        public ICommand CloseCommand { get; }

        private bool _isDownloading;
        public bool IsDownloading
        {
            get { return _isDownloading; }
            set { SetProperty(ref _isDownloading, value); }
        }

        /// <summary>
        /// Downloads and runs the installer.
        /// </summary>
        private async void _UpdateAsync()
        {
            // If the update throws, IsDownloading stays true, because there is no try/finally.
            IsDownloading = true;
            await ApplicationUpdateHelper.UpdateVersionAsync();
            IsDownloading = false;
        }

        /// <summary>
        /// Close the window and release the mutex
        /// </summary>
        private void _Close()
        {
            App.ReleaseMutexAndShutdown();
        }
    }
}
