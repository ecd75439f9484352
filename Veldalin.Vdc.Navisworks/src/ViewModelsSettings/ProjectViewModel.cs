/*
 * Drives the settings pane where the open Navisworks document is linked to a chosen company and
 * project. Picking a company loads its projects, picking a project starts a permissions check, and
 * only a passing check enables the OK button. OK either posts a new BIM file link or first deletes
 * the existing one, in which case OnDeleteBimFile posts the replacement and OnPostBimFile returns
 * both panes to Start. Mediator and permission results come back through the callback methods and
 * the PermissionsRetrieved event rather than as return values. Errors and notices go to the
 * settings footer as reusable FooterItemViewModel instances published through PubSub.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Web;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using Application = Autodesk.Navisworks.Api.Application;

namespace Veldalin.Vdc.Navisworks.ViewModelsSettings
{
    public class ProjectViewModel : BaseViewModel, IOnDeleteBimFile, IOnGetBimFile, IOnPostBimFile, IOnGetProjects, IOnGetCompanies, IViewChangeSettingsPane
    {
        private readonly IPermissionsMediator _permissionsMediator;
        private ObservableCollection<VeldalinCompany> _companies = new ObservableCollection<VeldalinCompany>();
        private ObservableCollection<VeldalinProject> _projects = new ObservableCollection<VeldalinProject>();
        /// <summary>
        /// Last known link for the open document. When its Guid is non-empty, OK deletes this link
        /// before posting a new one.
        /// </summary>
        private BimFile _bimFile;
        /// <summary>
        /// Each footer item is built once and reused, so an item that is added and later removed
        /// carries the same Message text, which the footer uses as its de-duplication key.
        /// </summary>
        private readonly FooterItemViewModel _companiesFail;
        private readonly FooterItemViewModel _projectsFail;
        private readonly FooterItemViewModel _permissionsDeny;
        private readonly FooterItemViewModel _permissionsCheck;
        private readonly FooterItemViewModel _permissionsFail;

        private bool _companyLoading;
        private bool _projectLoading;
        private bool _projectEnabled;
        private bool _isLoading;
        private bool _okButtonEnabled;
        private string _buttonText;
        private bool _showCancel;
        private VeldalinCompany _company;
        private VeldalinProject _project;

        public bool CompanyLoading
        {
            get => _companyLoading;
            set => SetField(ref _companyLoading, value);
        }

        public bool ProjectLoading
        {
            get => _projectLoading;
            set => SetField(ref _projectLoading, value);
        }

        public bool ProjectEnabled
        {
            get => _projectEnabled;
            set => SetField(ref _projectEnabled, value);
        }

        public bool IsLoading
        {
            get => _isLoading;
            set => SetField(ref _isLoading, value);
        }

        public bool OkButtonEnabled
        {
            get => _okButtonEnabled;
            set => SetField(ref _okButtonEnabled, value);
        }

        public string ButtonText
        {
            get => _buttonText;
            set => SetField(ref _buttonText, value);
        }

        public bool ShowCancel
        {
            get => _showCancel;
            set => SetField(ref _showCancel, value);
        }

        /// <summary>
        /// The setter raises no change notification, so the list is refilled in place with Clear
        /// and Add instead of being replaced.
        /// </summary>
        public ObservableCollection<VeldalinCompany> Companies
        {
            get => _companies;
            set => _companies = value;
        }

        public VeldalinCompany Company
        {
            get => _company;
            set => SetField(ref _company, value);
        }

        public ObservableCollection<VeldalinProject> Projects
        {
            get => _projects;
            set => _projects = value;
        }

        public VeldalinProject Project
        {
            get => _project;
            set => SetField(ref _project, value);
        }

        #region Commands

        public RelayCommand BackClick { get; }
        public RelayCommand OkClick { get; }
        public RelayCommand CompanyChange { get; }
        public RelayCommand ProjectChange { get; }
        #endregion

        public ProjectViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IPermissionsMediator permissionsMediator) : base(lazyLoader, logger)
        {
            _permissionsMediator = permissionsMediator;
            // The project picker stays disabled until a project list has loaded successfully in
            // OnGetProjects.
            ProjectEnabled = false;

            BackClick = new RelayCommand(_ => OnBackClick());
            OkClick = new RelayCommand(_ => OnOkClick());
            CompanyChange = new RelayCommand(_ => OnCompanyChange());
            ProjectChange = new RelayCommand(_ => OnProjectChange());
            // The handler fires for every permissions request made through the manager, so
            // UpdatePermissions filters out calls that arrive while no project is selected.
            PermissionsManager.Instance.PermissionsRetrieved += UpdatePermissions;

            _companiesFail = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorLoadingCompanies,
                ButtonText = Resources.Retry,
                Action = OnCompaniesRetry
            };
            _projectsFail = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorLoadingProjects,
                ButtonText = Resources.Retry,
                Action = OnProjectsRetry
            };
            _permissionsCheck = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Load,
                Message = Resources.CheckingPermissions
            };
            _permissionsDeny = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Info,
                Message = Resources.InsufficientPermissionsToAssociate,
                ButtonText = Resources.Dismiss,
                Action = OnPermissionDenyAck
            };
            _permissionsFail = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorLoadingProjectPermissions,
                ButtonText = Resources.Retry,
                Action = OnPermissionsRetry
            };
        }

        /// <summary>
        /// Clears the project first so a project from the previous company can't stay selected or
        /// be submitted. OK remains disabled until the new list loads and a permissions check
        /// passes. The request returns nothing used here, and its result is handled in
        /// OnGetProjects.
        /// </summary>
        private void OnCompanyChange()
        {
            Project = null;

            if (Company != null)
            {
                ProjectLoading = true;
                OkButtonEnabled = false;

                var projectsMediator = new ProjectsMediator();
                projectsMediator.GetProjects(Company);
            }
            else
            {
                // With no company selected the project picker is disabled. While a load is running
                // it keeps its previous state.
                ProjectEnabled = false;
            }
        }

        /// <summary>
        /// Shows the checking notice, then starts the permission request without awaiting it;
        /// IgnoreExceptions discards any fault. The outcome arrives in UpdatePermissions through
        /// the PermissionsRetrieved event.
        /// </summary>
        private void OnProjectChange()
        {
            if (Project == null)
            {
                return;
            }

            PubSub.Instance.Publish(Notification.MessageAddSettings, _permissionsCheck);
            _permissionsMediator.GetPermissionsAsync(Project.CompanyId, Project.ProjectId).IgnoreExceptions();
        }

        private void UpdatePermissions(object permissionsHelper, RequestEventArgs e)
        {
            // Removed before the project check so the checking notice is cleared even when the
            // result is then ignored.
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, _permissionsCheck);

            // Ignores results that land after the project was cleared, for example after the
            // pane was reset or the company changed.
            if (Project == null)
            {
                return;
            }

            if (!e.Success)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, _permissionsFail);
                OkButtonEnabled = false;
                return;
            }

            // OK is enabled if the user holds either admin flag. If the sender isn't a
            // PermissionsManager, OkButtonEnabled keeps whatever value it already had.
            if (permissionsHelper is PermissionsManager permissions)
            {
                OkButtonEnabled = permissions.IsCoordinationIssuesAdmin || permissions.IsModelsToolAdmin;
            }

            if (!OkButtonEnabled)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, _permissionsDeny);
            }
        }

        #region IOnGetBimFile

        /// <summary>
        /// A failed lookup leaves any previously stored link in place.
        /// </summary>
        public void OnGetBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
            }
        }

        #endregion

        #region IOnPostBimFile

        /// <summary>
        /// IsLoading is cleared on both outcomes. On failure OK and the project picker stay
        /// disabled, as OnOkClick left them.
        /// </summary>
        public void OnPostBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
                PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.Start);
            }

            IsLoading = false;
        }

        #endregion

        #region IOnDeleteBimFile

        /// <summary>
        /// Second step of an update. Once the old link is gone, a new link is posted for the
        /// selected project with the document's current guid and name. If the project was cleared
        /// in the meantime, nothing is posted.
        /// </summary>
        public void OnDeleteBimFile(bool success)
        {
            if (success)
            {
                if (Project == null)
                {
                    return;
                }

                _bimFile = null;
                var guid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
                var name = HttpUtility.UrlDecode(Path.GetFileName(Application.ActiveDocument.FileName));
                _logger.Information($"Associating a Bim File name:{name} to company:{Project.CompanyId} project:{Project.ProjectId}");
                var bimFileMediator = new BimFilesMediator();
                bimFileMediator.PostBimFile(Project.CompanyId, Project.ProjectId, guid, name);
            }
            else
            {
                IsLoading = false;
                OkButtonEnabled = true;
                PubSub.Instance.Publish(Notification.ViewChange, PluginView.Start);
            }
        }

        #endregion

        #region commands

        private void OnBackClick()
        {
            PubSub.Instance.Publish(Notification.ViewChangeSettingsPane, SettingsPaneView.Settings);
        }

        /// <summary>
        /// Requires a selected Project, since Project.CompanyId is read without a null check. That
        /// is normally ensured because only UpdatePermissions enables OK, and only after a project
        /// is set. The controls are locked until the post or delete callback answers.
        /// </summary>
        private void OnOkClick()
        {
            IsLoading = true;
            OkButtonEnabled = false;
            ProjectEnabled = false;
            var guid = Application.ActiveDocument.DocumentInfo.Value.SourceGuid;
            // Path.GetFileName removes the folder, and the name is then URL-decoded; for example
            // ...\My%20Model.nwd becomes "My Model.nwd".
            var name = HttpUtility.UrlDecode(Path.GetFileName(Application.ActiveDocument.FileName));

            // A missing link or one with an empty Guid counts as no association, so the post
            // happens directly.
            if (_bimFile == null || _bimFile.Guid == Guid.Empty)
            {
                _logger.Information($"Associating a Bim File name:{name} to company:{Project.CompanyId} project:{Project.ProjectId}");
                var bimFileMediator = new BimFilesMediator();
                bimFileMediator.PostBimFile(Project.CompanyId, Project.ProjectId, guid, name);
            }
            else
            {
                _logger.Information($"Deleting a Bim File from company:{_bimFile.CompanyId} project:{_bimFile.ProjectId}");
                var bimFileMediator = new BimFilesMediator();
                // The delete targets the company and project stored in the existing link, not the
                // ones currently selected. The new link is posted from OnDeleteBimFile.
                bimFileMediator.DeleteBimFile(_bimFile.CompanyId, _bimFile.ProjectId, _bimFile.Id);
            }
        }

        #endregion
        #region IOnGetCompanies

        /// <summary>
        /// On failure the current list and selection are kept, and a retry notice is shown. On
        /// success the array must not be null, because it is enumerated directly.
        /// </summary>
        public void OnGetCompanies(VeldalinCompany[] companies, bool success)
        {
            CompanyLoading = false;

            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, _companiesFail);
                return;
            }

            // The selection is cleared before the list is replaced, so it never refers to an item
            // that was removed.
            Company = null;

            Companies.Clear();
            foreach (var company in companies)
            {
                Companies.Add(company);
            }
        }

        #endregion

        #region IOnGetProjects

        /// <summary>
        /// The picker is enabled only on success. On failure it keeps its state and a retry notice
        /// is shown.
        /// </summary>
        public void OnGetProjects(VeldalinProject[] projects, bool success)
        {
            ProjectLoading = false;

            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAddSettings, _projectsFail);
                return;
            }

            ProjectEnabled = true;
            Project = null;

            Projects.Clear();
            foreach (var project in projects)
            {
                Projects.Add(project);
            }
        }

        #endregion

        #region IViewChangeSettingsPane

        /// <summary>
        /// Each time the Projects pane is shown, all selections are reset and companies are fetched
        /// again.
        /// </summary>
        public void ViewChangeSettingsPane(SettingsPaneView view)
        {
            if (view == SettingsPaneView.Projects)
            {
                Company = null;
                Project = null;
                ProjectEnabled = false;
                OkButtonEnabled = false;
                var companiesMediator = new CompaniesMediator();
                companiesMediator.GetCompanies();
                // If lazyLoader.BimFile is null, the lifted comparison null != 0 is true, so the
                // Update label and Cancel are shown just as they are for an existing link with a
                // non-zero Id.
                var shown = lazyLoader.BimFile?.Id != 0;
                ButtonText = shown ? Resources.Update : Resources.Submit;
                ShowCancel = shown;
            }
        }

        #endregion

        /// <summary>
        /// The failure notice is removed before the retry. Otherwise the footer would still count
        /// its message and ignore a repeated failure.
        /// </summary>
        private void OnCompaniesRetry()
        {
            CompanyLoading = true;
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, _companiesFail);
            var companiesMediator = new CompaniesMediator();
            companiesMediator.GetCompanies();
        }

        private void OnProjectsRetry()
        {
            ProjectLoading = true;
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, _projectsFail);
            var projectsMediator = new ProjectsMediator();
            // Uses the current Company, which may have changed since the failed request.
            projectsMediator.GetProjects(Company);
        }

        /// <summary>
        /// Reruns the whole check for the current project, including the checking notice. If the
        /// project is now null, nothing is requested.
        /// </summary>
        private void OnPermissionsRetry()
        {
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, _permissionsFail);
            OnProjectChange();
        }

        /// <summary>
        /// Only hides the notice. OK stays disabled until a later permissions check passes.
        /// </summary>
        private void OnPermissionDenyAck()
        {
            PubSub.Instance.Publish(Notification.MessageRemoveSettings, _permissionsDeny);
        }
    }
}
