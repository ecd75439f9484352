/*
 * Drives the plugin's start panel, choosing the text, image, spinner and buttons to show while it
 * checks connectivity, login, the open model, its BIM file and permissions before switching to the
 * issue list. The path runs LoginFlow to SetupUI to ShowIssues, which asks IBimFileHelper for the
 * model's BIM file. MessageGetBimFile then takes the BIM file result and calls CheckPermissions,
 * which starts an IssuesMediator request. OnGetIssues takes that request's result and publishes
 * the List view. The _isLoading and _isErrored flags keep CheckPermissions idle until a BIM file
 * result has arrived, and also while an error is shown. Deleting the token file restarts the login
 * flow, and a change of document file name restarts the BIM file lookup.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class StartViewModel : BaseViewModel, IMessageGetBimFile, ISubscriber, IOnDeleteBimFile, IOnGetIssues,
        IRibbonButtonPressed
    {
        public StartViewModel(IBimFileHelper bimFileHelper, ILazyLoader lazyLoader, IVeldalinLogger logger) : base(
            lazyLoader, logger)
        {
            this.bimFileHelper = bimFileHelper;

            RetryClick = new RelayCommand(param => { OnRetryClick(); });

            HyperlinkClick = new RelayCommand(url => { OnHyperlinkClick((string)url); });

            CopyLogsClick = new RelayCommand(_ => { OnCopyLogsClick(); });

            // Starts from a blank panel showing only the loading text and spinner until LoginFlow
            // or a document event replaces them.
            ResetUi();

            TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.Loading;
            ShowSpinner = true;

            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged -= FileNameChanged;
            // The handler is attached to whichever document is active when this view model is
            // built.
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged += FileNameChanged;

            // Watches the temp folder for a file named "token"; only its deletion is acted on, in
            // OnTokenChanged.
            var tokenDeletedWatcher = new FileSystemWatcher
            {
                Path = SettingsHelper.GetTempPath(),
                NotifyFilter = NotifyFilters.LastWrite
                               | NotifyFilters.LastAccess
                               | NotifyFilters.FileName
                               | NotifyFilters.DirectoryName,
                Filter = "token",
                EnableRaisingEvents = true
            };
            tokenDeletedWatcher.Deleted += OnTokenChanged;
        }

        public RelayCommand RetryClick { get; }

        public RelayCommand HyperlinkClick { get; }

        public RelayCommand CopyLogsClick { get; }

        public string TextLine1
        {
            get => _textLine1;
            set => SetField(ref _textLine1, value);
        }

        public string TextLine2
        {
            get => _textLine2;
            set => SetField(ref _textLine2, value);
        }

        public string Hyperlink
        {
            get => _hyperlink;
            set => SetField(ref _hyperlink, value);
        }

        /// <summary>
        /// flags to show specific UI elements
        /// </summary>
        public bool ShowRetryButton
        {
            get => _showRetryButton;
            set => SetField(ref _showRetryButton, value);
        }

        public bool ShowSpinner
        {
            get => _showSpinner;
            set => SetField(ref _showSpinner, value);
        }

        public bool ShowImage
        {
            get => _showImage;
            set => SetField(ref _showImage, value);
        }

        public bool ShowHeader
        {
            get => _showHeader;
            set => SetField(ref _showHeader, value);
        }

        /// <summary>
        /// The image to display
        /// </summary>
        public string StartViewImg
        {
            get => _startViewImg;
            set => SetField(ref _startViewImg, value);
        }

        public bool ShowCopyLogsButton
        {
            get => _showCopyLogsButton;
            set => SetField(ref _showCopyLogsButton, value);
        }

        public bool IsCopyingLogs
        {
            get => _isCopyingLogs;
            set => SetField(ref _isCopyingLogs, value);
        }

        private readonly IBimFileHelper bimFileHelper;
        /// <summary>
        /// Set true once a BIM file result has been processed and cleared by ResetLoadingFlags or a
        /// logged-out SetupUI; CheckPermissions does nothing while it is false.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set by SetErrorMessages and cleared on retry, on a successful BIM file result or on file
        /// change; while true, CheckPermissions returns early.
        /// </summary>
        private bool _isErrored;
        /// <summary>
        /// Last BIM file received; MessageGetBimFile compares its Id with the new result to decide
        /// whether issues must be fetched again, so clearing it forces a refresh.
        /// </summary>
        private BimFile _bimFile;
        private string _currentFileName;
        private Guid _currentGuid; // flag to store current document guid for FileNameChanged event
        private Timer _timer;
        private string _textLine1;
        private string _textLine2;
        private string _hyperlink;
        private bool _showRetryButton;
        private bool _showSpinner;
        private bool _showImage;
        private bool _showHeader;
        private string _startViewImg;
        private bool _showCopyLogsButton;
        private bool _isCopyingLogs;
        /// <summary>
        /// Captured on the thread that builds the view model, so that file watcher callbacks, which
        /// arrive on a thread-pool thread, can be marshalled back to it.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

        /// <summary>
        /// Flow based on the FileWatcher event.
        /// </summary>
        private void OnTokenChanged(object source, FileSystemEventArgs e)
        {
            if (e.ChangeType == WatcherChangeTypes.Deleted)
            {
                // Send blocks the watcher thread only until the async lambda reaches its first
                // await; the rest of LoginFlow continues through the captured context.
                _uiContext.Send(
                    async _ =>
                    {
                        PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
                        // With the stored file cleared, the next BIM file result has a different
                        // Id and so triggers a fresh issue request.
                        _bimFile = null;
                        await LoginFlow();
                    },
                    null);
            }
        }

        /// <summary>
        /// Event handler
        /// </summary>
        private void FileNameChanged(object obj, EventArgs e)
        {
            var document = obj as Document;
            // Events from a sender that is not a Document are ignored.
            if (document == null) return;

            var filename = document.FileName;
            // For cloud-hosted models the full URL is reduced to one path segment, which becomes
            // the key compared with _currentFileName.
            if (Helpers.Constants.Bim360Regex.IsMatch(filename))
            {
                // url convention:
                // https://{region}.autodesk.com/docs/files/projects/{projectGuid}?folderUrn={folderGuid}&entityId={modelGuid}
                var split = filename.Split('/');
                filename = split[split.Length - 3];
            }
            else if (Helpers.Constants.NwAccRegex.IsMatch(filename) || Helpers.Constants.XyleneRegex.IsMatch(filename))
            {
                // https://acc.autodesk.com/{hubGuid}/projects/{projectGuid}/modelderivative/{osGuid}
                var split = filename.Split('/');
                filename = split[split.Length - 1];
            }

            // sometimes the sourceGuid will get set without calling new on the FileName, so have to check this too
            var guid = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // Reloads when the key changes, or when the stored guid was empty and the document now
            // has one. Going from an empty guid to another empty guid under the same name does
            // nothing.
            if (filename != _currentFileName || (_currentGuid.Equals(Guid.Empty) && !guid.Equals(Guid.Empty)))
            {
                // Clearing the flags first keeps CheckPermissions idle until the new file's BIM
                // file result arrives.
                ResetLoadingFlags();
                PubSub.Instance.Publish(Notification.FileNameChanged);
                ShowIssues(true);
            }

            // Stored after the comparison so that the next event is compared with this one.
            _currentGuid = guid;
            _currentFileName = filename;
        }

        #region Event Responses

        /// <summary>
        /// Initial loading point. Determined what's happening with the user and nwf, then configures the UI.
        /// API requests should be planned from here only if everything else is validated.
        /// </summary>
        public async Task LoginFlow()
        {
            // The checks run in order (network, VDC service, API) and the first one that fails
            // shows the error UI with its own message; only the VDC service failure switches to
            // the Error image.
            if (!ConnectivityChecks.Network())
            {
                DisplayErrorUi();
                TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.ErrorConnectingToInternet;
            }
            else if (!ConnectivityChecks.VdcService())
            {
                DisplayErrorUi();
                TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.ErrorConnectingToVDCService;
                StartViewImg = "Error";
            }
            else if (!ConnectivityChecks.VeldalinApi())
            {
                DisplayErrorUi();
                TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.ErrorConnectingToAPI;
            }
            else
            {
                ResetUi();
                TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.LoggingIn + "...";
                ShowSpinner = true;

                try
                {
                    // Login state is judged only by whether the token file exists. An exception is
                    // logged and nothing else, so the panel keeps whatever was last set.
                    var isLoggedIn = TokenFileHelper.TokenFileExists();
                    await SetupUI(isLoggedIn);
                }
                catch (Exception exception)
                {
                    _logger.Error("Login Flow Failed", exception);
                }
            }
        }

        public async Task SetupUI(bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                ShowIssues(true);
            }
            else
            {
                // Clearing the flag stops a later BIM file result from moving on to the permission
                // check while logged out.
                _isLoading = false;

                ResetUi();
                TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.NotLoggedIn;
                TextLine2 = Veldalin.Vdc.Utilities.Properties.Resources.OpenAppToLogIn;
                ShowRetryButton = true;
            }
        }

        private void ShowIssues(bool getBimFile)
        {
            // The file name is taken from the last path part and URL-decoded, so "Tower%20A.nwd"
            // becomes "Tower A.nwd".
            var fileName = HttpUtility.UrlDecode(Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName));
            // A document with models but no file name has not been saved, so the user is asked to
            // save before any lookup.
            if (string.IsNullOrEmpty(fileName) && Autodesk.Navisworks.Api.Application.ActiveDocument.Models.Count > 0)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.SaveFile;

                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
                return;
            }

            var guid = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // An empty SourceGuid means there is no model to associate, so no lookup is started.
            if (guid.Equals(Guid.Empty))
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.OpenModelFile;
                ShowHeader = true;
                return;
            }

            // show loading and request the issues
            if (getBimFile)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.Loading;
                ShowSpinner = true;
                _bimFile = null;
                bimFileHelper.GetBimFile(guid, fileName);
            }
        }
        
        /// <summary>
        /// Check all the user's permissions.
        /// </summary>
        private void CheckPermissions(bool allowRefreshIssues)
        {
            // Runs only after a BIM file result has been processed and while no error is shown.
            if (!_isLoading || _isErrored)
            {
                return;
            }

            // Combine all the permissions into two buckets:
            // 1. User isn't permitted => show status messages
            // 2. Proceed to get issues, ignoring if it's enabled or have access
            if (!PermissionsManager.Instance.IsCoordinationToolEnabled)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.ToolNotEnabled;
                TextLine2 = Utilities.Properties.Resources.NoCoordinationIssuesTool;
                Hyperlink = Utilities.Properties.Resources.ClickToLearnMore;
                ShowImage = true;
                ShowHeader = true;
                StartViewImg = "CIsTool";
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
            }
            else if (!PermissionsManager.Instance.IsCoordinationToolAccessGranted)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.YouDontHavePermission;
                TextLine2 = Utilities.Properties.Resources.NoIssuesPermissionLine2;
                ShowImage = true;
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
            }
            else if (allowRefreshIssues)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.Loading;
                ShowSpinner = true;
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);

                // Reads the BIM file from lazyLoader rather than _bimFile; its Id and Name become
                // the only filter item for the request.
                var project = lazyLoader.BimFile;

                // retrieve issues
                var filters = new System.Collections.Generic.List<CoordinationIssueFilterItem>
                {
                    new CoordinationIssueFilterItem
                    {
                        Id = project.Id,
                        Key = project.Id.ToString(),
                        Value = project.Name
                    }
                };
                new IssuesMediator().GetIssues(project.CompanyId, project.ProjectId, filters);
            }
        }

        /// <summary>
        /// Handle interface
        /// </summary>
        public void OnDeleteBimFile(bool success)
        {
            // After a successful delete, the next BIM file result counts as new and refreshes the
            // issues.
            if (success) _bimFile = null;
        }

        /// <summary>
        /// Handle interface
        /// </summary>
        public void OnGetIssues(CoordinationIssue[] issues, bool success)
        {
            // A failure shows the error UI with retry and copy-logs buttons; a success switches
            // the panel to the List view.
            if (!success)
            {
                DisplayErrorUi();
                TextLine1 = Utilities.Properties.Resources.ErrorLoadingIssues;
                TextLine2 = Utilities.Properties.Resources.ContactVeldalinSupport;
            }
            else
            {
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.List);
            }
        }

        /// <summary>
        /// Clearing _isErrored lets CheckPermissions run again. The 500 ms delay keeps "Retrying"
        /// visible before LoginFlow replaces it.
        /// </summary>
        private async void OnRetryClick()
        {
            // Show loading indicator for a bit
            ResetUi();
            _isErrored = false;
            TextLine1 = Veldalin.Vdc.Utilities.Properties.Resources.Retrying;
            ShowSpinner = true;
            await Task.Delay(500);
            await LoginFlow();
        }

        /// <summary>
        /// Baseline state: all text empty, every optional element hidden and the Info image.
        /// Callers set only what they need after calling this; IsCopyingLogs is not touched.
        /// </summary>
        private void ResetUi()
        {
            TextLine1 = string.Empty;
            TextLine2 = string.Empty;
            Hyperlink = string.Empty;
            ShowCopyLogsButton = false;
            ShowRetryButton = false;
            ShowSpinner = false;
            ShowImage = false;
            ShowHeader = false;
            StartViewImg = "Info";
        }

        private void ResetLoadingFlags()
        {
            _isLoading = false;
            _isErrored = false;
        }

        /// <summary>
        /// Handle Interface
        /// </summary>
        public void RibbonButtonPressed(string ribbonButton, bool isActive)
        {
            // Only the "Issues" button rechecks the document, and it does so without starting a
            // BIM file request.
            if (ribbonButton == "Issues")
            {
                ShowIssues(false);
            }
        }

        private void OnHyperlinkClick(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// Process the model results.
        /// </summary>
        public void MessageGetBimFile(BimFileProcessResult viewModel)
        {
            // stored the file so we don't need to make another request
            var forceRefresh = _bimFile?.Id != viewModel?.BimFile?.Id;
            if (forceRefresh)
            {
                _bimFile = viewModel.BimFile;
            }

            // Set even for error results; for those, SetErrorMessages also sets _isErrored, which
            // keeps CheckPermissions idle.
            _isLoading = true;

            if (viewModel.ProcessResult == ProcessResult.BimFileWithEmptyGuid)
            {
                ResetUi();
                TextLine1 = Utilities.Properties.Resources.AssociateModelToProject;
                ShowHeader = true;

                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
            }
            else if (viewModel.ProcessResult != ProcessResult.Success)
            {
                SetErrorMessages(viewModel.ProcessResult);
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
            }
            else
            {
                // Success clears any earlier error, and the permission check is told whether the
                // file is new so it can skip a redundant issue request.
                _isErrored = false;
                CheckPermissions(forceRefresh);
            }
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Unlike ResetUi, this shows the retry button, image and copy-logs button. Callers write
        /// their own message lines afterwards.
        /// </summary>
        private void DisplayErrorUi()
        {
            TextLine1 = string.Empty;
            TextLine2 = string.Empty;
            Hyperlink = string.Empty;
            ShowSpinner = false;
            ShowHeader = false;
            StartViewImg = "Info";
            ShowRetryButton = true;
            ShowImage = true;
            ShowCopyLogsButton = true;
        }

        private void SetErrorMessages(ProcessResult error)
        {
            DisplayErrorUi();
            _isErrored = true;
            // BimFileWithEmptyGuid and Success never reach here. A result not listed below leaves
            // both message lines empty under the error UI.
            switch (error)
            {
                case ProcessResult.BimFileWithNoProject:
                    TextLine1 = Utilities.Properties.Resources.ErrorProjectAccess;
                    TextLine2 = Utilities.Properties.Resources.ContactCiAdmin;
                    break;
                case ProcessResult.FailedToGetBimFile:
                    TextLine1 = Utilities.Properties.Resources.ErrorAssociatingProject;
                    TextLine2 = Utilities.Properties.Resources.ContactVeldalinSupport;
                    StartViewImg = "Error";
                    break;
                case ProcessResult.FailedToGetPermissions:
                    TextLine1 = Utilities.Properties.Resources.ErrorLoadingPermissions;
                    TextLine2 = Utilities.Properties.Resources.ContactVeldalinSupport;
                    break;
                case ProcessResult.FailedToGetProject:
                    TextLine1 = Utilities.Properties.Resources.ErrorProjectAccess;
                    TextLine2 = Utilities.Properties.Resources.ContactCiAdmin;
                    break;
                case ProcessResult.FailedToGetUser:
                    TextLine1 = Utilities.Properties.Resources.ErrorLoadingUser;
                    TextLine2 = Utilities.Properties.Resources.ContactVeldalinSupport;
                    break;
            }
        }
        

        /// <summary>
        /// The copy-logs button is hidden while copying. On failure only IsCopyingLogs is reset and
        /// the error is logged.
        /// </summary>
        private void OnCopyLogsClick()
        {
            try
            {
                IsCopyingLogs = true;
                ShowCopyLogsButton = false;
                LogHelper.CopyLogsToClipboard();
                // The due time is 3000 ms and the period is 0, so the timer fires once after three
                // seconds on a thread-pool thread.
                _timer = new Timer(OnCopyLogsTimerComplete, null, 3000, 0);
            }
            catch (Exception exception)
            {
                IsCopyingLogs = false;
                _logger.Error("Copy Logs Failed", exception);
            }
        }

        /// <summary>
        /// Restores the copy-logs button three seconds after a successful copy and disposes the
        /// one-shot timer that called it.
        /// </summary>
        private void OnCopyLogsTimerComplete(object state)
        {
            IsCopyingLogs = false;
            ShowCopyLogsButton = true;
            _timer.Dispose();
        }

        #endregion
    }
}
