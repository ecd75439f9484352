/*
 * Drives the Start pane of the publish flow, a status screen of text lines, an image, a spinner
 * and retry and copy-logs buttons. LoginFlow checks network, VDC service and API reachability in
 * order, then whether a token file exists. A logged-in user reaches ShowPublish, which needs a
 * saved document with a source GUID and then asks the BIM file helper for the file. The helper
 * answers through MessageGetBimFile, which either shows an error or checks permissions. If
 * permitted, it reloads models and view folders and switches to the Models pane. Deleting the
 * token file reruns the login flow, and a change of the document's file name re-enters
 * ShowPublish.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Models;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
	public class PublishStartViewModel : BaseViewModel, IMessageGetBimFile, ISubscriber, IRibbonButtonPressed
	{
		public RelayCommand RetryClick { get; }
		public RelayCommand HyperlinkClick { get; }
		public RelayCommand CopyLogsClick { get; }

		private readonly IBimFileHelper _bimFileHelper;
		private string _currentFileName;
		private Guid _currentGuid;
		/// <summary>
		/// Held in a field so the one-shot copy-logs timer stays referenced until its callback
		/// disposes it.
		/// </summary>
		private Timer _timer;

		private string _hyperlink;
		public string Hyperlink
		{
			get => _hyperlink;
			set => SetField(ref _hyperlink, value);
		}

		private bool _isCopyingLogs;
		public bool IsCopyingLogs
		{
			get => _isCopyingLogs;
			set => SetField(ref _isCopyingLogs, value);
		}

		private bool _showCopyLogsButton;
		public bool ShowCopyLogsButton
		{
			get => _showCopyLogsButton;
			set => SetField(ref _showCopyLogsButton, value);
		}

		private bool _showHeader;
		public bool ShowHeader
		{
			get => _showHeader;
			set => SetField(ref _showHeader, value);
		}

		private bool _showImage;
		public bool ShowImage
		{
			get => _showImage;
			set => SetField(ref _showImage, value);
		}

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

		private string _startViewImg;
		public string StartViewImg
		{
			get => _startViewImg;
			set => SetField(ref _startViewImg, value);
		}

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

		/// <summary>
		/// Captured on the creating thread. OnTokenChanged uses it to run pane changes on that
		/// context, because FileSystemWatcher raises events on another thread.
		/// </summary>
		private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
		public PublishStartViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IBimFileHelper bimFileHelper) : base(lazyLoader, logger)
		{
			_bimFileHelper = bimFileHelper;
			RetryClick = new RelayCommand(param => {
				OnRetryClick();
			});
			HyperlinkClick = new RelayCommand(url => {
				OnHyperlinkClick((string)url);
			});
			CopyLogsClick = new RelayCommand(_ => {
				OnCopyLogsClick();
			});
			// Shows a loading state until LoginFlow is called, which PublishMainViewModel does
			// right after construction.
			ResetUi();
			TextLine1 = Resources.Loading;
			ShowSpinner = true;
			// Removing before adding keeps this instance's handler attached at most once.
			Application.ActiveDocument.FileNameChanged -= FileNameChanged;
			Application.ActiveDocument.FileNameChanged += FileNameChanged;

			//Watch the directory for file changes - used here to detect OnLogout
			var currentDirWatcher = new FileSystemWatcher
			{
				Path = SettingsHelper.GetTempPath(),
				NotifyFilter = NotifyFilters.LastAccess | NotifyFilters.LastWrite | NotifyFilters.FileName | NotifyFilters.DirectoryName,
				Filter = "token",
				EnableRaisingEvents = true
			};
			// Only deletion is handled, and a deleted token file is treated as a logout.
			currentDirWatcher.Deleted += OnTokenChanged;
		}
		private void OnTokenChanged(object source, FileSystemEventArgs e)
		{
			if (e.ChangeType == WatcherChangeTypes.Deleted)
			{
				// Send blocks the watcher thread until the UI work finishes.
				_uiContext.Send(_ =>
				{
					PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
					LoginFlow();
				}, null);
			}
		}

		private void FileNameChanged(object obj, EventArgs e)
		{
			var doc = obj as Document;
			if (doc == null) return;
			var fileName = doc.FileName;
			if (Helpers.Constants.Bim360Regex.IsMatch(fileName))
			{
				var split = fileName.Split('/');
				// The path segment third from the end is kept. For example, "p/q/r/s" splits into
				// four parts and index 1 gives "q".
				fileName = split[split.Length - 3];
			}
			else if (Helpers.Constants.NwAccRegex.IsMatch(fileName) || Helpers.Constants.XyleneRegex.IsMatch(fileName))
			{
				var split = fileName.Split('/');
				fileName = split[split.Length - 1];
			}

			var guid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
			// && binds tighter than ||, so this publishes when the name differs, or when a GUID
			// appears where there was none. Both fields are updated either way.
			if (fileName != _currentFileName || _currentGuid.Equals(Guid.Empty) && !guid.Equals(Guid.Empty))
			{
				PubSub.Instance.Publish(Notification.FileNameChanged);
				ShowPublish(true);
			}
			_currentGuid = guid;
			_currentFileName = fileName;
		}

		public void LoginFlow()
		{
			// The checks run in order and stop at the first failure; later services are not tried.
			if (!ConnectivityChecks.Network())
			{
				DisplayErrorUi();
				TextLine1 = Resources.ErrorConnectingToInternet;
			}
			else if (!ConnectivityChecks.VdcService())
			{
				DisplayErrorUi();
				TextLine1 = Resources.ErrorConnectingToVDCService;
				StartViewImg = "Error";
			}
			else if (!ConnectivityChecks.VeldalinApi())
			{
				DisplayErrorUi();
				TextLine1 = Resources.ErrorConnectingToAPI;
			}
			else
			{
				ResetUi();
				TextLine1 = Resources.LoggingIn + "...";
				ShowSpinner = true;
				// Only the token file's presence counts as logged in; its content is not checked
				// here.
				var isLoggedIn = TokenFileHelper.TokenFileExists();
				SetupUi(isLoggedIn);
			}
		}

		public void SetupUi(bool isLoggedIn)
		{
			if (isLoggedIn)
			{
				ShowPublish(true);
			}
			else
			{
				ResetUi();
				TextLine1 = Resources.NotLoggedIn;
				TextLine2 = Resources.OpenAppToLogIn;
				ShowRetryButton = true;
			}
		}

		private void ShowPublish(bool getBimFile)
		{
			// URL-decoded leaf name of the active document, which is empty for an unsaved
			// document.
			var activeDocFileName = HttpUtility.UrlDecode(Path.GetFileName(Application.ActiveDocument.FileName));
			//if the Doc or Models aren't saved, show a screen telling the user to save
			if (string.IsNullOrEmpty(activeDocFileName) && Application.ActiveDocument.Models.Count > 0)
			{
				ResetUi();
				TextLine1 = Resources.SaveFile;
				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
				return;
			}
			//if the doc has an SourceGuid (meaning it's open from the cloud) make sure it's associated
			var sourceGuid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
			if (sourceGuid.Equals(Guid.Empty))
			{
				ResetUi();
				TextLine1 = Resources.OpenModelFile;
				ShowHeader = true;
				return;
			}

			// From the ribbon, getBimFile is false, so only the save and GUID prompts can change
			// the UI.
			if (getBimFile)
			{
				ResetUi();
				TextLine1 = Resources.Loading;
				ShowSpinner = true;
				_bimFileHelper.GetBimFile(sourceGuid, activeDocFileName);
			}
		}

		private void CheckPermissions()
		{
			ResetUi();
			// A disabled Models tool takes precedence over missing access.
			if (!PermissionsManager.Instance.IsModelsToolEnabled)
			{
				TextLine1 = Resources.ToolNotEnabled;
				TextLine2 = Resources.NoModelsTool;
				Hyperlink = Resources.ClickToLearnMore;
				ShowImage = true;
				ShowHeader = true;
				StartViewImg = "ModelsTool";

				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
			}
			else if (!PermissionsManager.Instance.IsModelsToolAccessGranted)
			{
				TextLine1 = Resources.YouDontHavePermission;
				TextLine2 = Resources.NoPublishPermissionLine2;
				ShowImage = true;

				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
			}
			else
			{
				ResetUi();
				TextLine1 = Resources.Loading;
				ShowSpinner = true;
				// Clearing first makes each lazy load fetch fresh models and view folders.
				lazyLoader.ClearBimModels();
				lazyLoader.LazyLoadBimModels();
				lazyLoader.ClearBimViewFolders();
				lazyLoader.LazyLoadBimViewFolders();
				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Models);
			}
		}

		private async void OnRetryClick()
		{
			ResetUi();
			TextLine1 = Resources.Retrying;
			ShowSpinner = true;
			await Task.Delay(500); //small delay to let the user see the "Retrying..." before they can retry again
			LoginFlow();
		}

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

		public void RibbonButtonPressed(string ribbonButton, bool isActive)
		{
			// Only the "Publish" button rechecks the document state; other buttons are ignored.
			if (ribbonButton == "Publish")
			{
				ShowPublish(false);
			}
		}

		private void OnHyperlinkClick(string url)
		{
			System.Diagnostics.Process.Start(url);
		}

		public void MessageGetBimFile(BimFileProcessResult viewModel)
		{
			// A BIM file with an empty GUID gets an association prompt rather than an error
			// screen.
			if (viewModel.ProcessResult == ProcessResult.BimFileWithEmptyGuid)
			{
				ResetUi();
				TextLine1 = Resources.AssociateModelToProject;
				ShowHeader = true;
				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
			}
			else if (viewModel.ProcessResult != ProcessResult.Success)
			{
				SetErrorMessages(viewModel.ProcessResult);
				PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
			}
			else
			{
				// Only a successful result reaches the permission checks.
				CheckPermissions();
			}
		}

		/// <summary>
		/// Like ResetUi, but shows the image and the retry and copy-logs buttons.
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
			// Results without a case here keep the cleared text, with only the image and buttons
			// showing.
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
				// Hides the button while the copy message shows, so it cannot be pressed again
				// during the three seconds.
				IsCopyingLogs = true;
				ShowCopyLogsButton = false;
				LogHelper.CopyLogsToClipboard();
				//Show "copying logs to clipboard" for 3 seconds then reset UI
				_timer = new Timer(OnCopyLogsTimerComplete, null, 3000, Timeout.Infinite);
			}
			catch (Exception ex)
			{
				IsCopyingLogs = false;
				_logger.Error($"Copy Logs Failed", ex);
			}
		}

		private void OnCopyLogsTimerComplete(object state)
		{
			// Runs on a thread-pool thread. It restores the button and disposes the one-shot
			// timer.
			IsCopyingLogs = false;
			ShowCopyLogsButton = true;
			_timer.Dispose();
		}
	}
}
