/*
 * Drives the start pane shown before the issue activity feed: it picks the status text, image,
 * spinner and buttons, and switches the pane to the feed once login, the BIM file lookup and the
 * permissions allow it. Control arrives from the constructor, from the active document's
 * FileNameChanged event, from deletion of the "token" file in the temp folder, from ribbon
 * presses, and from lookup results passed to MessageGetBimFile. LoginFlow runs the connectivity
 * and token checks, then SetupUI and ShowActivity either request the BIM file through the helper
 * or check permissions. The shared _isLoading and _isErrored flags gate ShowActivity. Each view
 * state starts from ResetUi or DisplayErrorUi so values from the previous state are cleared.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Autodesk.Navisworks.Api;

using Veldalin.Vdc.Navisworks.Helpers;

using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;
using Constants = Veldalin.Vdc.Navisworks.Helpers.Constants;

namespace Veldalin.Vdc.Navisworks.ViewModelsIssueActivity
{
    public class ActivityStartViewModel : ViewModels.BaseViewModel, IOnDeleteBimFile, IMessageGetBimFile, IRibbonButtonPressed
    {
        /// <summary>
        /// ShowActivity asks this helper for the BIM file matching the open document's source GUID
        /// and decoded file name.
        /// </summary>
        private readonly IBimFileHelper _bimFileHelper;

        /// <summary>
        /// Set true when a file change, login attempt or lookup result starts work, and false when
        /// no token is found. ShowActivity does nothing while it is false.
        /// </summary>
        private bool _isLoading;
        /// <summary>
        /// Set by SetErrorMessages. It is cleared by a file change, a retry or a successful lookup
        /// result. While it is true, ShowActivity returns at once so the error message stays on
        /// screen.
        /// </summary>
        private bool _isErrored;

        /// <summary>
        /// Last BIM file received. MessageGetBimFile compares its Id with the incoming one to
        /// decide whether to look the file up again.
        /// </summary>
        private Utilities.VeldalinApiObjects.BimFile _bimFile;

#region Public View Variables

        public RelayCommand RetryClick { get; }
        public RelayCommand HyperlinkClick { get; }
        public RelayCommand CopyLogsClick { get; }

        /// <summary>
        /// Last normalized file name and source GUID. FileNameChanged compares against them so that
        /// a repeated event for the same file does not reload.
        /// </summary>
        private string _currentFileName;
        private Guid _currentGuid;

        /// <summary>
        /// One-shot timer that brings the copy-logs button back. It is kept in a field so its own
        /// callback can dispose it.
        /// </summary>
        private Timer _timer;

#region 2 line text

        private string _textLine1;
        public string TextLine1
        {
            get => _textLine1;
            set => SetField(ref _textLine1, value);
        }

        private string _textLine2;
        public string TextLine2
        {
            get => _textLine2;
            set => SetField(ref _textLine2, value);
        }

        private string _hyperlink;
        public string Hyperlink {
            get => _hyperlink;
            set => SetField(ref _hyperlink, value);
        }

#endregion

        private bool _showRetryButton;
        public bool ShowRetryButton
        {
            get => _showRetryButton;
            set => SetField(ref _showRetryButton, value);
        }

        private bool _showSpinner;
        public bool ShowSpinner
        {
            get => _showSpinner;
            set => SetField(ref _showSpinner, value);
        }

        private bool _showImage;
        public bool ShowImage
        {
            get => _showImage;
            set => SetField(ref _showImage, value);
        }
        private bool _showHeader;
        public bool ShowHeader
        {
            get => _showHeader;
            set => SetField(ref _showHeader, value);
        }

        private string _startViewImg;

        public string StartViewImg
        {
            get => _startViewImg;
            set => SetField(ref _startViewImg, value);
        }

        private bool _showCopyLogsButton;

        public bool ShowCopyLogsButton
        {
            get => _showCopyLogsButton;
            set => SetField(ref _showCopyLogsButton, value);
        }

        private bool _isCopyingLogs;

        public bool IsCopyingLogs
        {
            get => _isCopyingLogs;
            set => SetField(ref _isCopyingLogs, value);
        }

#endregion

        /// <summary>
        /// Captures the context of the thread that builds the view model. OnTokenChanged uses it to
        /// run watcher events in that context.
        /// </summary>
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        /// <summary>
        /// Wires the commands, shows the loading state, and starts listening for document file-name
        /// changes and for deletion of the token file.
        /// </summary>
        public ActivityStartViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IBimFileHelper bimFileHelper) : base(lazyLoader, logger)
        {

            _bimFileHelper = bimFileHelper;
            RetryClick = new RelayCommand(p => OnRetryClick());
            HyperlinkClick = new RelayCommand(url => OnHyperlinkClick((string)url));
            CopyLogsClick = new RelayCommand(_ => OnCopyLogsClick());
            ResetUi();


            TextLine1 = Resources.Loading;
            ShowSpinner = true;

            // Removing the handler before adding it keeps this instance subscribed only once to
            // the active document's event.
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged -= FileNameChanged;
            Autodesk.Navisworks.Api.Application.ActiveDocument.FileNameChanged += FileNameChanged;

            var watcher = new FileSystemWatcher
            {
                Path = SettingsHelper.GetTempPath(),
                NotifyFilter = NotifyFilters.LastAccess
                               | NotifyFilters.LastWrite
                               | NotifyFilters.FileName
                               | NotifyFilters.DirectoryName,
                Filter = "token"
            };

            // Only deletions are subscribed, so creating or rewriting the token file does not
            // restart anything.
            watcher.Deleted += OnTokenChanged;
            watcher.EnableRaisingEvents = true;
        }

        private void OnTokenChanged(object source, FileSystemEventArgs e)
        {
            if (e.ChangeType != WatcherChangeTypes.Deleted)
            {
                return;
            }

            // Send runs the delegate synchronously in the captured context, so the pane switch and
            // LoginFlow finish before the watcher callback returns.
            _uiContext.Send(
                _ =>
                {
                    PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
                    LoginFlow();
                },
                null
            );
        }

        /// <summary>
        /// The sender must be a Document. Cloud paths are reduced to one segment. A Bim360Regex
        /// match such as "a/b/c/d/e" keeps split[5-3], which is "c". The other two patterns keep
        /// the last segment, "e".
        /// </summary>
        private void FileNameChanged(Object _, EventArgs obj)
        {
            if (!(_ is Document doc))
            {
                return;
            }

            string fileName = doc.FileName;
            if (Constants.Bim360Regex.IsMatch(fileName))
            {
                var split = fileName.Split('/');
                fileName = split[split.Length - 3];
            }
            else if (Constants.NwAccRegex.IsMatch(fileName) || Constants.XyleneRegex.IsMatch(fileName))
            {
                var split = fileName.Split('/');
                fileName = split[split.Length - 1];
            }

            var sourceGuid = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // Reloads when the name differs, or when the same file had an empty source GUID and
            // now has one. The name and GUID are stored either way.
            if (fileName != _currentFileName
                || (_currentGuid.Equals(System.Guid.Empty) && !sourceGuid.Equals(System.Guid.Empty)))
            {
                _isLoading = true;
                _isErrored = false;
                PubSub.Instance.Publish(Notification.FileNameChanged);
                ShowActivity(true);
            }
            _currentGuid = sourceGuid;
            _currentFileName = fileName;
        }

        /// <summary>
        /// Checks run in order: network, VDC service, then API. The first failure shows the error
        /// UI and stops. Only the VDC service failure switches to the "Error" image. These paths do
        /// not set _isErrored.
        /// </summary>
        public void LoginFlow()
        {
            if (!ConnectivityChecks.Network())
            {
                DisplayErrorUi();
                TextLine1 = Resources.ErrorConnectingToInternet;
                return;
            }

            if (!ConnectivityChecks.VdcService())
            {
                DisplayErrorUi();
                TextLine1 = Resources.ErrorConnectingToVDCService;
                StartViewImg = "Error";
                return;
            }

            if (!ConnectivityChecks.VeldalinApi())
            {
                DisplayErrorUi();
                TextLine1 = Resources.ErrorConnectingToAPI;
                return;
            }

            ResetUi();
            _isLoading = true;

            TextLine1 = $"{Resources.LoggingIn}...";
            ShowSpinner = true;

            // Whether a token file exists is treated as the logged-in state.
            var loggedIn = TokenFileHelper.TokenFileExists();

            SetupUI(loggedIn);
        }

        /// <summary>
        /// When logged in, the BIM file is requested only if the lazy loader holds none; otherwise
        /// permissions are checked. When not logged in, loading is cleared so that ribbon presses
        /// do nothing until a retry or a file change.
        /// </summary>
        public void SetupUI(bool isLoggedIn)
        {
            if (isLoggedIn)
            {
                ShowActivity(lazyLoader.BimFile == null);
                return;
            }

            _isLoading = false;
            ResetUi();

            TextLine1 = Resources.NotLoggedIn;
            TextLine2 = Resources.OpenAppToLogIn;
            ShowRetryButton = true;
        }

        /// <summary>
        /// The cache is cleared only on success. This makes the next lookup result count as a new
        /// file.
        /// </summary>
        public void OnDeleteBimFile(bool success)
        {
            if (success)
            {
                _bimFile = null;
            }
        }

        /// <summary>
        /// Checks run in order: an unsaved document that has models gets a save prompt, and an
        /// empty source GUID gets an open-model prompt. After that, it either requests the BIM file
        /// or checks permissions.
        /// </summary>
        private void ShowActivity(bool getBimFile = false)
        {
            if (!_isLoading || _isErrored)
            {
                return;
            }

            // The file name is taken from the path and then URL-decoded, so "My%20Model.nwd"
            // becomes "My Model.nwd".
            var fileName = HttpUtility.UrlDecode(Path.GetFileName(Autodesk.Navisworks.Api.Application.ActiveDocument.FileName));

            // An empty name with no models falls through to the source GUID check.
            if (string.IsNullOrEmpty(fileName) && Autodesk.Navisworks.Api.Application.ActiveDocument.Models.Count > 0)
            {
                ResetUi();
                TextLine1 = Resources.SaveFile;
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
                return;
            }

            var sourceGuid = Autodesk.Navisworks.Api.Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            if (sourceGuid.Equals(System.Guid.Empty))
            {
                ResetUi();
                TextLine1 = Resources.OpenModelFile;
                ShowHeader = true;
                return;
            }

            if (getBimFile)
            {
                ResetUi();
                TextLine1 = Resources.Loading;
                ShowSpinner = true;
                _bimFileHelper.GetBimFile(sourceGuid, fileName);
            }
            else
            {
                CheckPermissions();
            }
        }

        /// <summary>
        /// Switches the pane to the activity feed only when the coordination tool is both enabled
        /// and accessible. Otherwise it stays on the start pane with an explanation, and the
        /// learn-more hyperlink appears only for the disabled-tool case.
        /// </summary>
        private void CheckPermissions()
        {
            if (!PermissionsManager.Instance.IsCoordinationToolEnabled)
            {
                ResetUi();
                TextLine1 = Resources.ToolNotEnabled;
                TextLine2 = Resources.NoCoordinationIssuesTool;
                Hyperlink = Resources.ClickToLearnMore;
                ShowImage = true;
                ShowHeader = true;
                StartViewImg = "CIsTool";
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
                return;
            }

            if (!PermissionsManager.Instance.IsCoordinationToolAccessGranted)
            {
                ResetUi();
                TextLine1 = Resources.YouDontHavePermission;
                TextLine2 = Resources.NoIssuesPermissionLine2;
                ShowImage = true;
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
                return;
            }

            PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.ActivityFeed);
        }

        /// <summary>
        /// Clears _isErrored so that ShowActivity can act again. The 500 ms delay keeps the
        /// retrying state visible before LoginFlow replaces it.
        /// </summary>
        private async void OnRetryClick()
        {
            ResetUi();
            _isErrored = false;
            TextLine1 = Resources.Retrying;
            ShowSpinner = true;
            await Task.Delay(500);
            LoginFlow();
        }

        /// <summary>
        /// Neutral state: no text, no buttons, no spinner, and the "Info" image. Callers set only
        /// the fields they need after this.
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

        /// <summary>
        /// Presses of any other ribbon button are ignored.
        /// </summary>
        public void RibbonButtonPressed(string ribbonButton, bool isActive)
        {
            if (ribbonButton != "Issue Activity")
            {
                return;
            }

            ShowActivity(lazyLoader.BimFile == null);
        }

        /// <summary>
        /// Starts a process for the URL passed as the command parameter.
        /// </summary>
        private void OnHyperlinkClick(string url)
        {
            Process.Start(url);
        }

        /// <summary>
        /// The Ids are compared with null propagation. A cached Id of 5 and an incoming Id of 7
        /// give true, so the cache is replaced and ShowActivity requests the file again. Equal Ids,
        /// or both null, give false, which leads to the permission check.
        /// </summary>
        public void MessageGetBimFile(BimFileProcessResult viewModel)
        {
            var getBimFile = _bimFile?.Id != viewModel?.BimFile?.Id;
            if (getBimFile)
            {
                _bimFile = viewModel.BimFile;
            }

            // Forces loading on, so the result is acted on even after an earlier not-logged-in
            // state.
            _isLoading = true;

            if (viewModel.ProcessResult == ProcessResult.BimFileWithEmptyGuid)
            {
                ResetUi();
                TextLine1 = Resources.AssociateModelToProject;
                ShowHeader = true;
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
            }
            else if (viewModel.ProcessResult != ProcessResult.Success)
            {
                SetErrorMessages(viewModel.ProcessResult);
                PubSub.Instance.Publish(Notification.ViewChangeActivityPane, ActivityPaneView.Start);
            }
            else
            {
                _isErrored = false;
                // if there's no bimFile then we need to make an api call get the bimFile
                // else show the checked permission view
                ShowActivity(getBimFile);
            }
        }

        /// <summary>
        /// Unlike ResetUi, this shows the retry button, the image and the copy-logs button. It
        /// leaves _isErrored unchanged.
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

        /// <summary>
        /// Marks the view as errored so that later ShowActivity calls keep the message until a
        /// retry or a file change. Results not listed here keep the blank text set by
        /// DisplayErrorUi.
        /// </summary>
        private void SetErrorMessages(ProcessResult error)
        {
            DisplayErrorUi();
            _isErrored = true;
            switch (error)
            {
                case ProcessResult.BimFileWithNoProject:
                    TextLine1 = Resources.ErrorProjectAccess;
                    TextLine2 = Resources.ContactCiAdmin;
                    break;
                case ProcessResult.FailedToGetBimFile:
                    TextLine1 = Resources.ErrorAssociatingProject;
                    TextLine2 = Resources.ContactVeldalinSupport;
                    StartViewImg = "Error";
                    break;
                case ProcessResult.FailedToGetPermissions:
                    TextLine1 = Resources.ErrorLoadingPermissions;
                    TextLine2 = Resources.ContactVeldalinSupport;
                    break;
                case ProcessResult.FailedToGetProject:
                    TextLine1 = Resources.ErrorProjectAccess;
                    TextLine2 = Resources.ContactCiAdmin;
                    break;
                case ProcessResult.FailedToGetUser:
                    TextLine1 = Resources.ErrorLoadingUser;
                    TextLine2 = Resources.ContactVeldalinSupport;
                    break;
            }
        }

        private void OnCopyLogsClick()
        {
            try
            {
                IsCopyingLogs = true;
                ShowCopyLogsButton = false;
                LogHelper.CopyLogsToClipboard();
                // A due time of 3000 ms with a period of 0 fires the callback once, three seconds
                // after the copy.
                _timer = new Timer(
                    OnCopyLogsTimerComplete,
                    null,
                    3000,
                    0
                );
            }
            catch (Exception e)
            {
                IsCopyingLogs = false;
                _logger.Error("Copy Logs Failed", e);
            }
        }

        /// <summary>
        /// Shows the copy-logs button again and disposes this timer. The next click creates a new
        /// one.
        /// </summary>
        private void OnCopyLogsTimerComplete(object state)
        {
            IsCopyingLogs = false;
            ShowCopyLogsButton = true;
            _timer.Dispose();
        }
    }
}
