/*
 * A view model that drives the start pane of the settings panel. It runs connectivity and login
 * checks, shows status text, a spinner, and retry and copy-logs controls, and switches panes
 * through PubSub notifications. The constructor sets a loading state, subscribes to the active
 * document's FileNameChanged event and watches the temp folder for deletion of a file named
 * "token"; either event re-enters the flow. LoginFlow leads through SetupUI to ShowSettings, which
 * requests the BIM file, and the result that arrives in MessageGetBimFile picks the next pane or
 * the error text. A cached file name and source Guid limit re-prompting to real document changes.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.Properties;
using Application = Autodesk.Navisworks.Api.Application;
using Document = Autodesk.Navisworks.Api.Document;

namespace Veldalin.Vdc.Navisworks.ViewModelsSettings
{
  /// <summary>
  /// SettingsView's behavior is implemented by this class.
  /// This class is responsible for
  ///  * IntroText - text lines that are shown.
  ///  * Buttons - retry, hyperlink & copy logs button click events are handled by this class.
  /// </summary>
  public class SettingsStartViewModel : BaseViewModel, IMessageGetBimFile, IRibbonButtonPressed
  {
    #region Fields

    /// <summary>
    /// ShowSettings uses this to request the BIM file for the active document's source Guid and
    /// decoded file name.
    /// </summary>
    private readonly IBimFileHelper bimFileHelper;

    /// <summary>
    /// Used to cache the current open document is to prompt user to save/reload model
    /// </summary>
    private string _currentFileName;

    /// <summary>
    /// Used to cache the current open document's Guid from <see cref="DocumentInfo.SourceGuid"/>
    /// </summary>
    private Guid _currentGuid;

    /// <summary>
    /// Created anew on each copy-logs click as a one-shot timer, and disposed by its own callback.
    /// </summary>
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

    #endregion Fields

    #region Properties

    public RelayCommand RetryClick { get; }
    public RelayCommand HyperlinkClick { get; }
    public RelayCommand CopyLogsClick { get; }

    public string TextLine1
    {
      get => _textLine1;
      set => SetField(ref _textLine1, value, nameof(TextLine1));
    }

    public string TextLine2
    {
      get => _textLine2;
      set => SetField(ref _textLine2, value, nameof(TextLine2));
    }

    public string Hyperlink
    {
      get => _hyperlink;
      set => SetField(ref _hyperlink, value, nameof(Hyperlink));
    }

    public bool ShowRetryButton
    {
      get => _showRetryButton;
      set => SetField(ref _showRetryButton, value, nameof(ShowRetryButton));
    }

    public bool ShowSpinner
    {
      get => _showSpinner;
      set => SetField(ref _showSpinner, value, nameof(ShowSpinner));
    }

    public bool ShowImage
    {
      get => _showImage;
      set => SetField(ref _showImage, value, nameof(ShowImage));
    }

    public bool ShowHeader
    {
      get => _showHeader;
      set => SetField(ref _showHeader, value, nameof(ShowHeader));
    }

    public string StartViewImg
    {
      get => _startViewImg;
      set => SetField(ref _startViewImg, value, nameof(StartViewImg));
    }

    public bool ShowCopyLogsButton
    {
      get => _showCopyLogsButton;
      set => SetField(ref _showCopyLogsButton, value, nameof(ShowCopyLogsButton));
    }

    public bool IsCopyingLogs
    {
      get => _isCopyingLogs;
      set => SetField(ref _isCopyingLogs, value, nameof(IsCopyingLogs));
    }

    #endregion Properties

    /// <summary>
    /// Captured at construction, so the view model must be created on the UI thread; OnTokenChanged
    /// uses it to move the file-watcher callback, which runs on a worker thread, onto that thread.
    /// </summary>
    private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;

    #region Constructor

    public SettingsStartViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IBimFileHelper bimFileHelper)
        : base(lazyLoader, logger)
    {
      this.bimFileHelper = bimFileHelper;

      RetryClick = new RelayCommand(_ => OnRetryClick());
      HyperlinkClick = new RelayCommand(url => OnHyperlinkClick((string)url));
      CopyLogsClick = new RelayCommand(_ => OnCopyLogsClick());

      ResetUi();
      TextLine1 = Resources.Loading;
      ShowSpinner = true;

      // Removing before adding keeps the handler from being attached twice; only the document that
      // is active at construction time is subscribed.
      Application.ActiveDocument.FileNameChanged -= FileNameChanged;
      Application.ActiveDocument.FileNameChanged += FileNameChanged;

      // Only the Deleted event is wired, so creating or rewriting the token file triggers nothing
      // here.
      new FileSystemWatcher
      {
        Path = SettingsHelper.GetTempPath(),
        NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite | NotifyFilters.LastAccess,
        Filter = "token",
        EnableRaisingEvents = true
      }.Deleted += OnTokenChanged;
    }


    private void OnTokenChanged(object source, FileSystemEventArgs e)
    {
      if (e.ChangeType == WatcherChangeTypes.Deleted)
      {
        // Send blocks until the UI thread has run the delegate, so the pane is back on Start
        // before the login checks run again.
        _uiContext.Send(_ =>
        {
          PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Start);
          LoginFlow();
        }, null);
      }
    }

    private void FileNameChanged(object obj, EventArgs e)
    {
      // Senders that are not a Navisworks Document are ignored.
      if (!(obj is Document document))
        return;

      // For cloud URLs that match the known patterns, only one path segment is kept, so only that
      // segment counts when comparing against the cached name.
      var fileName = document.FileName;

      // if file is from any Autodesk source get just the file name
      if (Helpers.Constants.Bim360Regex.IsMatch(fileName))
      {
        // Autodesk BIM 360 URL format: https://docs.b360.autodesk.com/projects/<projectId>/folders/<folderId>;/detail/fs/<fileId>/<version>/<filename>
        var linkParts = fileName.Split('/');
        fileName = linkParts[linkParts.Length - 3]; // Third from the end is <filename>.
      }
      else if (Helpers.Constants.NwAccRegex.IsMatch(fileName) || Helpers.Constants.XyleneRegex.IsMatch(fileName))
      {
        // ACC/Xylene URL format: https://acc.autodesk.com/docs/files/projects/<projectId>?folderUrn=<folderId>&entityId=<fileId>
        var linkParts = fileName.Split('/');
        fileName = linkParts[linkParts.Length - 1]; // Last is <filename>.
      }

      // The Guid is read from the active document, not from the sender.
      var sourceGuid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;

      // If the source is different OR
      // the source was empty before and it is no longer empty then prompt the user
      // for a opened model to either save or reload.
      if (fileName != _currentFileName ||
          _currentGuid.Equals(Guid.Empty) && !sourceGuid.Equals(Guid.Empty))
      {
        // Prompts when the name differs, for example on the first event when the cached name is
        // still null, or when the name is unchanged but the Guid goes from empty to set, for
        // example after a local file is replaced by a model with a source.
        PubSub.Instance.Publish(Notification.FileNameChanged);
        ShowSettings(true);
      }

      // Always update the cached changes
      _currentGuid = sourceGuid;
      // Caches are updated even when no prompt fired, so repeated events with the same name and
      // Guid stay silent.
      _currentFileName = fileName;
    }

    #endregion Constructor

    #region Public Methods

    /// <summary>
    /// Network, VDC service and API are checked in that order; the first failure shows the error
    /// controls with its own message and stops. Only the service failure also switches the image to
    /// "Error". An exception from the token check or SetupUI is logged only, which leaves the
    /// spinner and "Logging in..." text on screen.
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
      TextLine1 = $"{Resources.LoggingIn}...";
      ShowSpinner = true;

      try
      {
        // Whether the token file exists is taken as the login state.
        var isLoggedIn = TokenFileHelper.TokenFileExists();
        SetupUI(isLoggedIn);

      }
      catch (Exception e)
      {
        _logger.Error(e.Message, e);
      }
    }



    /// <summary>
    /// A logged-in user goes straight to ShowSettings with a BIM file fetch; otherwise the pane
    /// asks the user to log in through the app and offers a retry.
    /// </summary>
    public void SetupUI(bool isLoggedIn)
    {
      if (isLoggedIn)
      {
        ShowSettings(true);
      }
      else
      {
        ResetUi();
        TextLine1 = Resources.NotLoggedIn;
        TextLine2 = Resources.OpenAppToLogIn;
        ShowRetryButton = true;
      }
    }

    /// <summary>
    /// There are three outcomes: a saved-file prompt, an open-model prompt, or a fetch when
    /// getBimFile is true. With getBimFile false and a document that has a source, the UI is left
    /// as it was. UrlDecode turns a name such as "My%20Model.nwd" into "My Model.nwd".
    /// </summary>
    private void ShowSettings(bool getBimFile)
    {
      var fileName = HttpUtility.UrlDecode(Path.GetFileName(Application.ActiveDocument.FileName));
      // An unsaved document with no models skips this prompt and falls through to the Guid check.
      if (string.IsNullOrEmpty(fileName) && Application.ActiveDocument.Models.Count > 0) // Don't check unsaved empty doc
      {
        ResetUi();
        TextLine1 = Resources.SaveFile;
        PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Start);
        return;
      }

      var sourceGuid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
      if (sourceGuid.Equals(Guid.Empty))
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
        bimFileHelper.GetBimFile(sourceGuid, fileName);
      }
    }

    #endregion Public Methods

    #region Private Methods

    /// <summary>
    /// Async void because it runs as a command handler; the 500 ms delay keeps the "Retrying" state
    /// visible before the checks run again.
    /// </summary>
    private async void OnRetryClick()
    {
      ResetUi();
      TextLine1 = Resources.Retrying;
      ShowSpinner = true;
      await Task.Delay(500);
      LoginFlow();
    }

    /// <summary>
    /// Baseline state before each status change: all text cleared, all controls hidden and the
    /// "Info" image selected. Callers then set only what they need.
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
    /// Reacts only to the "Settings" button. A document that has a source but no project
    /// association goes to the Projects pane; otherwise ShowSettings(false) refreshes the prompts
    /// without starting a fetch.
    /// </summary>
    public void RibbonButtonPressed(string ribbonButton, bool isActive)
    {
      if (ribbonButton != "Settings")
        return;

      if (!Application.ActiveDocument.DocumentInfo.Value.SourceGuid.Equals(Guid.Empty) && lazyLoader.BimFileNotAssociatedToProject)
      {
        PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Projects);
      }
      else
      {
        ShowSettings(false);
      }
    }

    private void OnHyperlinkClick(string url)
    {
      Process.Start(url);
    }

    /// <summary>
    /// BimFileWithEmptyGuid leads to the Projects pane and BimFileWithProject to the Settings pane;
    /// any other result shows error text and keeps the Start pane.
    /// </summary>
    public void MessageGetBimFile(BimFileProcessResult viewModel)
    {
      if (viewModel.ProcessResult == ProcessResult.BimFileWithEmptyGuid)
      {
        PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Projects);
        return;
      }

      if (viewModel.ProcessResult != ProcessResult.BimFileWithProject)
      {
        SetErrorMessages(viewModel.ProcessResult);
        PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Start);
        return;
      }

      PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Settings);
    }

    /// <summary>
    /// DisplayErrorUi clears the text first, so a result with no case here leaves both lines empty
    /// but still shows the error controls. Only FailedToGetBimFile switches the image to "Error".
    /// </summary>
    private void SetErrorMessages(ProcessResult error)
    {
      DisplayErrorUi();

      switch (error)
      {
        case ProcessResult.BimFileWithNoProject:
          TextLine1 = Resources.ErrorProjectAccess;
          TextLine2 = Resources.ContactCiAdmin;
          break;

        case ProcessResult.FailedToGetUser:
          TextLine1 = Resources.ErrorLoadingUser;
          TextLine2 = Resources.ContactVeldalinSupport;
          break;

        case ProcessResult.FailedToGetPermissions:
          TextLine1 = Resources.ErrorLoadingPermissions;
          TextLine2 = Resources.ContactVeldalinSupport;
          break;

        case ProcessResult.FailedToGetBimFile:
          TextLine1 = Resources.ErrorAssociatingProject;
          TextLine2 = Resources.ContactVeldalinSupport;
          StartViewImg = "Error";
          break;

        case ProcessResult.FailedToGetProject:
          TextLine1 = Resources.ErrorProjectAccess;
          TextLine2 = Resources.ContactCiAdmin;
          break;
      }
    }

    /// <summary>
    /// Unlike ResetUi, this shows the retry button, the image and the copy-logs button; callers set
    /// TextLine1 afterwards.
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

    #region - Dump Logs -
    /// <summary>
    /// Hides the button and raises IsCopyingLogs for three seconds after the copy; a due time of
    /// 3000 ms and a period of 0 make the timer fire once.
    /// </summary>
    private void OnCopyLogsClick()
    {
      try
      {
        IsCopyingLogs = true;
        ShowCopyLogsButton = false;
        LogHelper.CopyLogsToClipboard();
        _timer = new Timer(OnCopyLogsTimerComplete, null, 3000, 0);
      }
      catch (Exception e)
      {
        IsCopyingLogs = false;
        _logger.Error(e.Message, e);
      }
    }

    /// <summary>
    /// Runs once on a thread-pool thread; it restores the copy-logs button and disposes the timer
    /// held in _timer.
    /// </summary>
    private void OnCopyLogsTimerComplete(object state)
    {
      IsCopyingLogs = false;
      ShowCopyLogsButton = true;
      _timer.Dispose();
    }
    #endregion - Dump Logs -

    #endregion Private Methods
  }
}
