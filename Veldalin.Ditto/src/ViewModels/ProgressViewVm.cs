/*
 * Runs one extract on the progress screen. Initialize stores the tools, folder, company and
 * project chosen on the selection screen and starts _ProcessExtract, which keeps the system awake,
 * times the run and awaits ExtractsCoordinator.ProcessExtract, then sends analytics and writes the
 * error log and file mapping whatever the outcome. Cancelling asks for confirmation, resets the
 * coordinator's progress and signals GlobalCancellation; restart navigates back and close shuts
 * the main window.
 */
using Bugsnag;
using Veldalin.Api.Models;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Mvvm;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Serilog;
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static Veldalin.Ditto.Properties.Resources;

namespace Veldalin.Ditto.ViewModels
{
    public class ProgressViewVm : BaseVm , IRequestCancellation
    {
        #region Constructor
        private readonly NavigationService _navService;
        private readonly IErrorLogger _errorLogger;
        private readonly DirectoryHelper _directoryHelper;
        /// <summary>
        /// Created by _StartTimerAsync when the run begins; CanCancel and ProcessTimer read it, and
        /// it is null before then.
        /// </summary>
        private TimedItem _processTimer;
        private Company _selectedCompany;
        private readonly AnalyticsService _analyticsService;

        public ProgressViewVm(
            NavigationService navigationService, 
            ExtractsCoordinator processor, 
            AnalyticsService analyticsService, 
            IErrorLogger errorLogger,
            DirectoryHelper directoryHelper)
        {
            _navService = navigationService;
            _coordinator = processor;
            _analyticsService = analyticsService;
            _errorLogger = errorLogger;
            _directoryHelper = directoryHelper;

            CancelExecutionCommand = new DelegateCommand(_CancelExecution);
            RestartCommand = new DelegateCommand(_Restart);
            CloseCommand = new DelegateCommand(_Close);
            OpenDirectoryCommand = new DelegateCommand(_OpenDirectory);
        }

        #endregion

        #region Bindings

        public ICommand CancelExecutionCommand { get; }
        public ICommand CloseCommand { get; }
        public ICommand OpenDirectoryCommand { get; }
        public ICommand RestartCommand { get; }

        private Nito.Mvvm.NotifyTask _executionTask;
        private ObservableCollection<BaseToolVm> _tools;
        private Project _selectedProject;
        private ExtractsCoordinator _coordinator;
        private HeaderControlVm _headerViewModel;
        private string _outputDirectory;
        /// <summary>
        /// Starts as the Cancel caption; IsCancelEnabled compares against it, so replacing it
        /// disables cancelling.
        /// </summary>
        private string _cancelContent = Resources.Cancel;

        #endregion

        #region Properties

        public HeaderControlVm HeaderViewModel
        {
            get { return _headerViewModel; }
            set { SetProperty(ref _headerViewModel, value); }
        }

        /// <summary>
        /// Gets the spreadsheet destination directory
        /// </summary>
        public string OutputDirectory
        {
            get { return _outputDirectory; }
            private set { SetProperty(ref _outputDirectory, value); }
        }

        /// <summary>
        /// Gets the task that is executing
        /// </summary>
        public Nito.Mvvm.NotifyTask ExecutionTask
        {
            get { return _executionTask; }
            private set { SetProperty(ref _executionTask, value); }
        }


        /// <summary>
        /// Gets/sets the bound coordinator
        /// </summary>
        public ExtractsCoordinator Coordinator
        {
            get { return _coordinator; }
            set { SetProperty(ref _coordinator, value); }
        }

        public string CancelContent
        {
            get { return _cancelContent; }
            set
            {
                SetProperty(ref _cancelContent, value);
            }
        }

        public bool IsCancelEnabled
        {
            // Derived from CancelContent rather than stored; _CancelExecution raises its change
            // itself because CancelContent's setter does not.
            get { return _cancelContent.Equals(Resources.Cancel); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the object
        /// </summary>
        public void Initialize(
            ObservableCollection<BaseToolVm> tools,
            string outputDirectory,
            Company selectedCompany,
            Project selectedProject)
        {
            _tools = tools;
            OutputDirectory = outputDirectory;
            _selectedCompany = selectedCompany;
            _selectedProject = selectedProject;

            // _ProcessExtract starts at once; NotifyTask lets the view bind to its completion,
            // while the method already catches its own exceptions.
            ExecutionTask = Nito.Mvvm.NotifyTask.Create(_ProcessExtract());
        }

        /// <summary>
        /// Returns true if the extracts has finished
        /// </summary>
        /// <returns></returns>
        public bool CanCancel()
        {
            // True once the timer has stopped, after the finally block in _ProcessExtract;
            // requires Initialize to have run first.
            return !_processTimer.IsRunning;
        }

        #endregion

        #region Command handlers

        private void _CancelExecution()
        {
            // The dialog defaults to No, so pressing Enter keeps the extract running.
            if (MessageBox.Show(
                CancelConfirmation,
                CancelExtractTitle,
                MessageBoxButton.YesNo, 
                MessageBoxImage.Question,
                MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // Progress is cleared and the caption switched before cancelling, so the screen
                // shows cancellation in progress and the cancel button disables while the run
                // winds down.
                _coordinator.Progress.Reset();
                CancelContent = CancelInProgress;
                OnPropertyChanged(nameof(IsCancelEnabled));
                GlobalCancellation.Cancel();
            }
        }

        private void _Restart()
        {
            _coordinator.Progress.Reset();
            // Clears accumulated errors so the next run's log starts empty, then navigates back
            // with false as the navigation flag.
            _errorLogger.ErrorLog.Clear();
            _navService.NavigateAfterLogin(false);
        }

        private void _Close()
        {
            if (MessageBox.Show(
                ExitConfirmation,
                Closing,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Exclamation) == MessageBoxResult.OK                 )
            {
                // Null-conditional, so nothing happens if there is no main window.
                Application.Current.MainWindow?.Close();
            }
        }     

        /// <summary>
        /// Gets the tools and extract the files
        /// </summary>
        private async Task _ProcessExtract()
        {
            try
            {
                _StartTimerAsync();
                try
                {
                    // Win32 SetThreadExecutionState with ES_CONTINUOUS keeps the system and away
                    // mode from sleeping until the state is changed again, so long extracts are
                    // not interrupted.
                    KernelNativeMethods.SetThreadExecutionState(
                        ExecutionState.ES_AWAYMODE_REQUIRED |
                        ExecutionState.ES_CONTINUOUS |
                        ExecutionState.ES_SYSTEM_REQUIRED);

                    Log.Information(new string('*', 50));
                    // Expects Initialize to have received a non-null company and project.
                    Log.Information("Company: {CompanyName}, Company Id: {Id} Project: {ProjectName} Project Id: {ProjectId}",
                                     _selectedCompany.Name, _selectedCompany.Id, _selectedProject.Name, _selectedProject.Id);

                    await _coordinator.ProcessExtract(_tools, OutputDirectory,
                                    _selectedCompany, _selectedProject);
                }
                finally
                {
                    // These steps run whether the extract completes, throws or is cancelled; an
                    // exception among them skips the rest and reaches the outer catch.
                    _StopTimerAsync();
                    HeaderViewModel.IsCommandIconEnabled = true;
                    _analyticsService.SendBulkAnalytics();
                    _errorLogger.SaveErrorsToLogFile();
                    // Uses the coordinator's ProjectOutputDirectory, which _OpenDirectory also
                    // opens, rather than the OutputDirectory passed in.
                    _errorLogger.SaveFileMapping(_coordinator.ProjectOutputDirectory);

                    // Passing ES_CONTINUOUS alone clears the earlier system-required and away-mode
                    // requests, letting the machine sleep normally again.
                    KernelNativeMethods.SetThreadExecutionState(
                            ExecutionState.ES_CONTINUOUS);
                }
            }
            catch(OperationCanceledException){ }
            catch(Exception ex)
            {
                // Cancellation ends the run silently through the empty catch above; any other
                // exception is reported to Bugsnag with this method's name and not rethrown.
                BugsnagHelper.Error(ex, ("Method", $"{nameof(ProgressViewVm)}.{nameof(_ProcessExtract)}"));
            }
        }

        public TimedItem ProcessTimer => _processTimer;

        private async void _OpenDirectory()
        {
            await _directoryHelper.OpenDirectory(_coordinator.ProjectOutputDirectory, _selectedCompany, _selectedProject);
        }

        private void _StartTimerAsync()
        {
            try
            {
                // A new timer per run; a failure here or in stopping it is reported but does not
                // stop the extract.
                _processTimer = new TimedItem("Main");
                _processTimer.Start();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex, ("Method", nameof(_StartTimerAsync)));
            }
        }

        private void _StopTimerAsync()
        {
            try
            {
                _processTimer.Stop();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex, ("Method", nameof(_StopTimerAsync)));
            }
        }

        #endregion

    }
}
