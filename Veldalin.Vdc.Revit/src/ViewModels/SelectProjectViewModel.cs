/*
 * Drives a two-step company-then-project selection screen. Entering the SelectProject view
 * requests companies. Choosing a company requests its projects, and choosing a project requests
 * permissions. Mediator results come back through OnGetCompanies, OnGetProjects and the
 * PermissionsRetrieved event; project and permission results are ignored unless _currentView is
 * SelectProject. Each failure shows a footer message through PubSub whose button repeats the
 * failed step or dismisses it. Only a successful permission check publishes the chosen ids and
 * enables Next.
 */
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace Veldalin.Vdc.Revit.ViewModels
{
    /// <summary>
    ///     Manages all bindable properties, and methods
    ///     involved in the SelectCompany and SelectProject UI.
    /// </summary>
    public class SelectProjectViewModel : INotifyPropertyChanged,
        IOnGetProjects, ISubscriber, IOnGetCompanies, IViewChange
    {
        /// <summary>
        /// Each footer item is built once in the constructor, so the same instance is published
        /// with MessageAdd and later with MessageRemove.
        /// </summary>
        private readonly FooterItemViewModel _companiesFail;
        private readonly FooterItemViewModel _projectsFail;
        private readonly FooterItemViewModel _permissionsDeny;
        private readonly FooterItemViewModel _permissionsNotEnabled;
        /// <summary>
        /// Set by ViewChange for every view, not only this one, so late mediator callbacks can tell
        /// whether this screen is still showing.
        /// </summary>
        private PluginView _currentView;
        private VeldalinCompany _company;
        private bool _nextButtonEnabled;
        private VeldalinProject _project;

        public string PathSpinner { get; }
        public RelayCommand NextClick { get; }
        public RelayCommand CompanyChange { get; }
        public RelayCommand ProjectChange { get; }
        /// <summary>
        /// ProjectLoading, ProjectEnabled and CompanyLoading are plain auto-properties, so every
        /// assignment to them is followed by a manual NotifyPropertyChanged call.
        /// </summary>
        public bool ProjectLoading { get; set; }
        public bool ProjectEnabled { get; set; }
        public ObservableCollection<VeldalinCompany> Companies { get; set; } = new ObservableCollection<VeldalinCompany>();
        public ObservableCollection<VeldalinProject> Projects { get; set; } = new ObservableCollection<VeldalinProject>();
        public bool CompanyLoading { get; set; } = true;

        /// <summary>
        /// The setter returns early on an unchanged value, so bindings are only notified of real
        /// changes.
        /// </summary>
        public VeldalinCompany Company
        {
            get => _company;
            set
            {
                if (_company == value) return;
                _company = value;
                NotifyPropertyChanged(nameof(Company));
            }
        }

        public bool NextButtonEnabled
        {
            get => _nextButtonEnabled;
            set 
            {
                if (_nextButtonEnabled == value) return;
                _nextButtonEnabled = value;
                NotifyPropertyChanged(nameof(NextButtonEnabled));
            }
        }

        public VeldalinProject Project
        {
            get => _project;
            set
            {
                if (_project == value) return;
                _project = value;
                NotifyPropertyChanged(nameof(Project));
            }
        }

        public SelectProjectViewModel(UIApplication uiApp)
        {
            // Removing the handler before adding it keeps this instance's handler attached at most
            // once.
            uiApp.DockableFrameVisibilityChanged -= PaneVisibilityChanged;
            uiApp.DockableFrameVisibilityChanged += PaneVisibilityChanged;
            PathSpinner = Constants.ImagePath.SpinnerSmall;
            NextClick = new RelayCommand(param => OnNextClick());
            CompanyChange = new RelayCommand(param => OnCompanyChange());
            ProjectChange = new RelayCommand(_ => OnProjectChange());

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

            _permissionsDeny = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.RevitModelAccess,
                ButtonText = Resources.OK,
                Action = OnPermissionDenyAck
            };

            _permissionsNotEnabled = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ToolNotEnabled,
                ButtonText = Resources.Retry,
                Action = OnPermissionsRetry
            };

            // Subscribes to the singleton manager, so permission results reach UpdatePermissions.
            PermissionsManager.Instance.PermissionsRetrieved += UpdatePermissions;
        }

        public void OnGetCompanies(VeldalinCompany[] companies, bool success)
        {
            CompanyLoading = false;
            NotifyPropertyChanged(nameof(CompanyLoading));
            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _companiesFail);
                return;
            }

            // The selection is cleared before the list is rebuilt, so no stale company stays
            // selected. The new list is sorted by Name.
            Company = null;
            Companies.Clear();
            foreach (var company in companies.OrderBy(x => x.Name))
            {
                Companies.Add(company);
            }
        }

        public void OnGetProjects(VeldalinProject[] projects, bool success)
        {
            // Results arriving after the user has left this view are dropped, and ProjectLoading
            // is left as it was.
            if (_currentView != PluginView.SelectProject) return;
            ProjectLoading = false;
            NotifyPropertyChanged(nameof(ProjectLoading));
            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _projectsFail);
                return;
            }

            // The project picker becomes enabled only after a successful load; Reset disables it
            // again.
            ProjectEnabled = true;
            NotifyPropertyChanged(nameof(ProjectEnabled));

            Project = null;
            Projects.Clear();
            foreach (var project in projects.OrderBy(x => x.Name))
            {
                Projects.Add(project);
            }
        }

        private void OnCompanyChange()
        {
            // A new company clears the project, shows the spinner and disables Next until a
            // permission check passes for a new project.
            if (Company != null)
            {
                Project = null;
                ProjectLoading = true;
                NotifyPropertyChanged(nameof(ProjectLoading));
                NextButtonEnabled = false;
                new ProjectsMediator().GetProjects(Company);
            }
            else
            {
                // Clearing the company empties the project list but leaves ProjectEnabled
                // unchanged.
                Project = null;
                Projects.Clear();
            }
        }

        private void OnProjectChange()
        {
            if (Project == null) return;
            NextButtonEnabled = false;
            ProjectLoading = true;
            NotifyPropertyChanged(nameof(ProjectLoading));
            // Runs without awaiting and ignores exceptions; the outcome arrives later through
            // UpdatePermissions. This line reads Company.Id as well as Project.ProjectId.
            new PermissionsMediator().GetPermissionsAsync(Company.Id, Project.ProjectId).IgnoreExceptions();
        }

        private void UpdatePermissions(object permissionsManager, RequestEventArgs e)
        {
            if (_currentView != PluginView.SelectProject) return;
            ProjectLoading = false;
            NotifyPropertyChanged(nameof(ProjectLoading));
            // The checks run in order. A failed request or a disabled tool shows the retry
            // message. A user who is not an admin gets the deny message. Only after both pass are
            // the ids published and Next enabled. For example, a successful request where the user
            // is not an admin leaves Next disabled.
            if (!e.Success || !PermissionsManager.Instance.IsModelsToolEnabled)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _permissionsNotEnabled);
                return;
            }

            if (!PermissionsManager.Instance.IsModelsToolAdmin)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _permissionsDeny);
                return;
            }

            // If the company or project was cleared while the request was pending, nothing is
            // published and Next stays disabled.
            if (Company == null || Project == null) return;
            ClearErrorMessages();
            PubSub.Instance.Publish(Notification.SelectCompany, Company.Id);
            PubSub.Instance.Publish(Notification.SelectProject, Project.ProjectId);
            NextButtonEnabled = true;
        }

        private void OnNextClick()
        {
            // Resetting before leaving means a return to this screen starts with no selection;
            // ViewChange then reloads the companies.
            Reset();
            PubSub.Instance.Publish(Notification.ViewChange, PluginView.Gridlines);
        }

        private void PaneVisibilityChanged(object sender, DockableFrameVisibilityChangedEventArgs args)
        {
            // Hiding this plug-in's dockable pane discards the selection. Showing it again does
            // not reload companies by itself; that happens in ViewChange.
            if (!args.DockableFrameShown && args.PaneId.Guid == App.PaneId.Guid) Reset();
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        /// <summary>
        /// Clears the company selection and everything on the project side, but keeps the Companies
        /// list as it is.
        /// </summary>
        private void Reset()
        {
            NextButtonEnabled = false;
            Projects.Clear();
            Company = null;
            Project = null;
            ProjectLoading = false;
            NotifyPropertyChanged(nameof(ProjectLoading));
            ProjectEnabled = false;
            NotifyPropertyChanged(nameof(ProjectEnabled));
        }

        /// <summary>
        /// The OK button only dismisses the deny message; the project stays selected and Next stays
        /// disabled.
        /// </summary>
        private void OnPermissionDenyAck()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _permissionsDeny);
        }
        
        /// <summary>
        /// Shows the company spinner again and removes the failure message before requesting
        /// companies again.
        /// </summary>
        private void OnCompaniesRetry()
        {
            CompanyLoading = true;
            NotifyPropertyChanged(nameof(CompanyLoading));
            PubSub.Instance.Publish(Notification.MessageRemove, _companiesFail);
            new CompaniesMediator().GetCompanies();
        }

        private void OnProjectsRetry()
        {
            ProjectLoading = true;
            NotifyPropertyChanged(nameof(ProjectLoading));
            PubSub.Instance.Publish(Notification.MessageRemove, _projectsFail);
            // Retries with whatever company is currently selected.
            new ProjectsMediator().GetProjects(Company);
        }

        private void OnPermissionsRetry()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _permissionsNotEnabled);
            // Reruns the permission request for the current project. If no project is selected,
            // OnProjectChange returns without sending a request.
            OnProjectChange();
        }

        public void ViewChange(PluginView view)
        {
            _currentView = view;
            if (view != PluginView.SelectProject) return;
            // Companies are requested again on every entry into this view. CompanyLoading is not
            // set back to true here.
            new CompaniesMediator().GetCompanies();
            NextButtonEnabled = false;
            ClearErrorMessages();
        }

        /// <summary>
        /// Removes only the two permission messages; company and project load failures stay until
        /// their own retry removes them.
        /// </summary>
        private void ClearErrorMessages()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _permissionsDeny);
            PubSub.Instance.Publish(Notification.MessageRemove, _permissionsNotEnabled);
        }
    }
}
