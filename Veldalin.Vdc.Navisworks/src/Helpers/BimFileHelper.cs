/*
 * Fetches the server record for the open BIM file, then the user, project and permissions that go
 * with it, and reports the outcome as a MessageGetBimFile notification carrying a
 * BimFileProcessResult. GetBimFile starts the request, and OnGetBimFile either publishes a failure
 * at once or stores the file and starts the follow-up requests. OnGetUser, OnGetProject and the
 * permissions handler each set one loaded flag, and PublishCommonData publishes once all three are
 * set. A failed follow-up still sets its flag, and its failure is recorded in ProcessResult, where
 * the last failure to arrive wins.
 */
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using System;
using System.IO;
using VeldalinApiObjects = Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Payload of each MessageGetBimFile notification. BimFile is null when the file failed to load
    /// or was rejected, and ProcessResult says why.
    /// </summary>
    public class BimFileProcessResult
    {
        public VeldalinApiObjects.BimFile BimFile { get; set; }
        public ProcessResult ProcessResult { get; set; }
    }

    public sealed class BimFileHelper : IBimFileHelper, ISubscriber, IOnGetBimFile, IOnGetProject, IOnGetUser, IOnPostBimFile
    {
        private readonly IConfigurableFieldSetsManager _configurableFieldSetsManager;
        private readonly ILazyLoader _lazyLoader;
        private readonly IVeldalinLogger _logger;
        private readonly IPermissionsMediator _permissionsMediator;
        private VeldalinApiObjects.BimFile _bimFile;
        private ProcessResult _processResult;
        private bool _isLoadingInProgress = false;
        /// <summary>
        /// Guid and extension-less file name of the request in flight, or (Guid.Empty, empty
        /// string) when none is awaited. It is used both to drop duplicate calls and to drop
        /// responses for another file.
        /// </summary>
        private (Guid, string) _isLoadingFileDetails = (Guid.Empty, string.Empty);
        private bool _loadedUser = false;
        private bool _loadedPermissions = false;
        private bool _loadedProject = false;

        public void GetBimFile(Guid fileGuid, string fileName)
        {
            // A repeat call for the same file while loading is ignored. Names compare without
            // extension, so "Tower.nwd" and "Tower.nwf" with the same guid count as one file,
            // while a different file replaces the pending one.
            if (_isLoadingInProgress && _isLoadingFileDetails == (fileGuid, Path.GetFileNameWithoutExtension(fileName)))
            {
                return;
            }

            _isLoadingInProgress = true;
            _isLoadingFileDetails = (fileGuid, Path.GetFileNameWithoutExtension(fileName));
            _processResult = ProcessResult.None;
            new BimFilesMediator().GetBimFile(fileGuid, fileName);
        }

        public void OnGetBimFile(VeldalinApiObjects.BimFile bimFile, bool success)
        {
            // Only successful responses with a non-empty guid are checked against the pending
            // request. Failures and empty-guid records are always handled, even when they answer
            // an older request.
            if (success && bimFile != null && bimFile.Guid != Guid.Empty
                && _isLoadingFileDetails != (bimFile.Guid, Path.GetFileNameWithoutExtension(bimFile.Name)))
            {
                return;
            }

            _isLoadingFileDetails = (Guid.Empty, string.Empty);
            _bimFile = null;
            if (bimFile == null || !success)
            {
                _isLoadingInProgress = false;
                _processResult = ProcessResult.FailedToGetBimFile;
                PubSub.Instance.Publish(Notification.MessageGetBimFile, CreateCommonDataViewModel(), null);
                return;
            }

            // A ProjectId of -1 is reported as BimFileWithNoProject, and no follow-up data is
            // requested.
            if (bimFile.ProjectId == -1)
            {
                _isLoadingInProgress = false;
                _processResult = ProcessResult.BimFileWithNoProject;
                PubSub.Instance.Publish(Notification.MessageGetBimFile, CreateCommonDataViewModel(), null);
                return;
            }

            if (bimFile.Guid == Guid.Empty)
            {
                _isLoadingInProgress = false;
                _processResult = ProcessResult.BimFileWithEmptyGuid;
                PubSub.Instance.Publish(Notification.MessageGetBimFile, CreateCommonDataViewModel(), null);
                // Besides reporting, this branch runs the Settings ribbon command.
                PluginRibbonCommandHandler.ExecuteCommand(RibbonButton.Settings);
                return;
            }

            _bimFile = bimFile;
            
            // Flags are cleared before the requests start, so answers counted for an earlier file
            // cannot complete this one.
            ResetLoadingFlags();
            RetrieveInitialData();
        }

        /// <summary>
        /// Publishes at once with ProcessResult.None, before the user, project and permissions
        /// requests answer. PublishCommonData publishes again once all three flags are set. A
        /// failed post changes nothing.
        /// </summary>
        public void OnPostBimFile(VeldalinApiObjects.BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
                _processResult = ProcessResult.None;
                RetrieveInitialData();
                PubSub.Instance.Publish(Notification.MessageGetBimFile, CreateCommonDataViewModel(), null);
            }
        }

        private void RetrieveInitialData()
        {
            // Only the user, project and permissions answers feed the loaded flags. Company,
            // project configuration, mentionable users and field sets are started here, but this
            // class does not wait on them, and the two async calls are not awaited.
            new UsersMediator().GetUser(_bimFile.CompanyId);
            new ProjectsMediator().GetProject(_bimFile.CompanyId, _bimFile.ProjectId);
            new ProjectsMediator().GetProjectConfiguration(_bimFile.CompanyId, _bimFile.ProjectId);
            new CompaniesMediator().GetCompany(_bimFile.CompanyId);
            _permissionsMediator.GetPermissionsAsync(_bimFile.CompanyId, _bimFile.ProjectId).IgnoreExceptions();
            _lazyLoader.LazyLoadMentionableUsers();
            _configurableFieldSetsManager.LoadConfigurableFieldSetsAsync(_bimFile.CompanyId, _bimFile.ProjectId).IgnoreExceptions();
        }

        private void ResetLoadingFlags()
        {
            _loadedUser = false;
            _loadedPermissions = false;
            _loadedProject = false;
        }

        public void OnGetProject(VeldalinApiObjects.VeldalinProject project, bool success)
        {
            if (!success)
            {
                _processResult = ProcessResult.FailedToGetProject;
            }

            _logger.Debug("Start: Project retrieved.");
            _loadedProject = true;
            PublishCommonData();
        }

        /// <summary>
        /// Handler for PermissionsManager.PermissionsRetrieved, attached in the constructor. It is
        /// not filtered to requests started by this class.
        /// </summary>
        private void UpdatePermissions(object sender, RequestEventArgs e)
        {
            if (!e.Success)
            {
                _processResult = ProcessResult.FailedToGetPermissions;
            }

            _loadedPermissions = true;
            PublishCommonData();
        }

        public void OnGetUser(VeldalinApiObjects.VeldalinUser user, bool success)
        {
            if (!success)
            {
                _processResult = ProcessResult.FailedToGetUser;
            }

            _logger.Debug("Start: User retrieved.");
            _loadedUser = true;
            PublishCommonData();
        }

        private void PublishCommonData()
        {
            // On completion it also clears the pending request and the flags, so the next
            // GetBimFile for the same file is not suppressed.
            if (_loadedUser && _loadedPermissions && _loadedProject)
            {
                _isLoadingFileDetails = (Guid.Empty, string.Empty);
                _isLoadingInProgress = false;
                ResetLoadingFlags();
                PubSub.Instance.Publish(Notification.MessageGetBimFile, CreateCommonDataViewModel(), null);
            }
        }

        private BimFileProcessResult CreateCommonDataViewModel()
        {
            return new BimFileProcessResult()
            {
                BimFile = _bimFile,
                ProcessResult = _processResult
            };
        }

        public BimFileHelper(IConfigurableFieldSetsManager configurableFieldSetsManager, ILazyLoader lazyLoader, IVeldalinLogger logger, IPermissionsMediator permissionsMediator)
        {
            _configurableFieldSetsManager = configurableFieldSetsManager;
            _lazyLoader = lazyLoader;
            _logger = logger;
            _permissionsMediator = permissionsMediator;
            Veldalin.Vdc.Utilities.Helpers.PermissionsManager.Instance.PermissionsRetrieved += UpdatePermissions;
        }
    }
}
