/*
 * Drives a header where the user picks a company and then one of that company's projects, and
 * offers links, release notes and logout. Initialize starts loading companies. Setting
 * SelectedCompany writes its id into the client config and starts loading that company's projects.
 * Setting SelectedProject raises ProjectChanged. Each selection is taken first from the App's
 * startup options, then from a list with a single entry, then from the name last stored in the
 * settings service's ExtractInfo; if none applies, the matching drop-down is opened. The running
 * load is exposed as LoadingTask so the view can bind to its state.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Nito.Mvvm;
using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Mvvm;
using Veldalin.Ditto.Settings;
using Veldalin.Ditto.Views;
using SimpleInjector;
using Veldalin.Ditto.Services;

namespace Veldalin.Ditto.ViewModels
{
    public class HeaderControlVm : BaseVm
    {
        private readonly IVeldalinClient _client;
        private readonly Container _container;
        private readonly NavigationService _navigationService;
        private readonly ISettingsService _settingsService;

        /// <summary>
        /// Replaced on every load, so it always reflects the most recently started load.
        /// </summary>
        private NotifyTask _loadingTask;
        private bool _isControlEnabled = false;
        private bool _isCommandIconEnabled = false;
        private bool _isInitialized = false;
        private bool _isCompanyHasProjects;
        private Company _selectedCompany;
        /// <summary>
        /// Counts project loads; each load keeps its own number and drops its results if a newer
        /// load has started. Example: selecting company A starts load 1, then B starts load 2; when
        /// A's response arrives, 1 != 2, so nothing is added.
        /// </summary>
        private int _projectsLoad;
        private Project _selectedProject;
        private bool _isCompanyDropDownOpen;
        private bool _isProjectDropDownOpen;

        public HeaderControlVm(
            IVeldalinClient client,
            Container container,
            NavigationService navigationService,
            ISettingsService settingsService)
        {
            _client = client;
            _container = container;
            _navigationService = navigationService;
            _settingsService = settingsService;

            // Starts as an already-completed task so bindings to LoadingTask have a value before
            // Initialize runs.
            LoadingTask = NotifyTask.Create(Task.CompletedTask);

            ShowPrivacyPolicyCommand = new DelegateCommand(_ShowPrivacyPolicy);
            ShowReleaseNotesCommand = new DelegateCommand(_ShowReleaseNotes);
            ShowTermsOfServiceCommand = new DelegateCommand(_ShowTermsOfService);
            LogoutCommand = new DelegateCommand(_Logout);

            Companies = new ObservableCollection<Company>();
            Projects = new ObservableCollection<Project>();
        }

        public ObservableCollection<Company> Companies { get; }

        public ObservableCollection<Project> Projects { get; }

        public ICommand ShowPrivacyPolicyCommand { get; set; }

        public ICommand ShowReleaseNotesCommand { get; set; }
        
        public ICommand ShowTermsOfServiceCommand { get; set; }

        public ICommand LogoutCommand { get; set; }

        public event EventHandler<EventArgs> ProjectChanged;

        public NotifyTask LoadingTask { get => _loadingTask; private set => SetProperty(ref _loadingTask, value); }

        public bool IsControlEnabled
        {
            get => _isControlEnabled;
            set
            {
                // Only a real change copies the value into the icon flag, which can then be set on
                // its own until the next change.
                if (SetProperty(ref _isControlEnabled, value))
                {
                    // Written to the field directly, bypassing SetProperty, so the notification
                    // below has to be raised by hand.
                    _isCommandIconEnabled = value;

                    OnPropertyChanged(nameof(IsCommandIconEnabled));
                }
            }
        }

        public bool IsCommandIconEnabled { get => _isCommandIconEnabled; set => SetProperty(ref _isCommandIconEnabled, value); }

        public bool IsInitialized { get => _isInitialized; set => SetProperty(ref _isInitialized, value); }

        public bool IsCompanyHasProjects { get => _isCompanyHasProjects; set => SetProperty(ref _isCompanyHasProjects, value); }

        public Company SelectedCompany
        {
            get => _selectedCompany;
            set
            {
                if (SetProperty(ref _selectedCompany, value))
                {
                    // Any selection that differs from the startup CompanyId, including a change to
                    // or from null, resets the startup options so they stop steering later
                    // automatic choices.
                    if (((App)Application.Current).StartupOptions?.CompanyId != value?.Id)
                    {
                        ((App)Application.Current).ResetStartupOptions();
                    }

                    // 0 is written when the selection is cleared.
                    _client.Config.VeldalinCompanyId = value?.Id ?? 0;
                    // Every change starts a fresh project load, which replaces LoadingTask and
                    // supersedes any earlier project load through _projectsLoad.
                    LoadingTask = NotifyTask.Create(_LoadProjectsAsync);                

                    // Stores the name so that a later company load can reselect it by name.
                    _settingsService.ExtractInfo.SelectedCompany = value?.Name;
                }
            }
        }

        public Project SelectedProject
        {
            get => _selectedProject;
            set
            {
                if (SetProperty(ref _selectedProject, value))
                {
                    if (((App)Application.Current).StartupOptions?.ProjectId != value?.Id)
                    {
                        ((App)Application.Current).ResetStartupOptions();
                    }

                    _settingsService.ExtractInfo.SelectedProject = value?.Name;
                    // Raised on every change, including when the project is cleared to null.
                    OnProjectChanged(this, new EventArgs());
                }
            }
        }

        protected virtual void OnProjectChanged(object sender, EventArgs e)
        {
            ProjectChanged?.Invoke(this, e);
        }

        public bool IsCompanyDropDownOpen
        {
            get => _isCompanyDropDownOpen;
            set => SetProperty(ref _isCompanyDropDownOpen, value);
        }

        public bool IsProjectDropDownOpen
        {
            get => _isProjectDropDownOpen;
            set => SetProperty(ref _isProjectDropDownOpen, value);
        }

        public void Initialize()
        {
            LoadingTask = NotifyTask.Create(_LoadCompaniesAsync);
            IsInitialized = true;
        }

        private async Task _LoadCompaniesAsync()
        {
            // Clearing the company first runs its setter, which also starts a project load and
            // resets the project list.
            SelectedCompany = null;
            Companies.Clear();
            try
            {
                var companies = await _client.Companies.ListAllAsync();
                foreach (var company in companies.OrderBy(company => company.Name))
                {
                    Companies.Add(company);
                }

                // A company id from the startup options takes precedence over the single-entry and
                // saved-name rules.
                if (TrySelectCompanyFromArguments())
                {
                    return;
                }

                if (Companies.Count == 1)
                {
                    SelectedCompany = Companies[0];
                }
                else if (!string.IsNullOrEmpty(_settingsService.ExtractInfo.SelectedCompany))
                {
                    // Uses an exact, case-sensitive name match. If nothing matches, the selection
                    // stays null and the drop-down is not opened.
                    SelectedCompany = Companies.FirstOrDefault(
                        c => c.Name.Equals(_settingsService.ExtractInfo.SelectedCompany));
                }
                else
                {
                    IsCompanyDropDownOpen = true;
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and not rethrown, so LoadingTask completes normally and
                // Companies may hold only what was added before the failure.
                BugsnagHelper.Error(ex);
            }
            finally
            {
                IsCompanyHasProjects = SelectedCompany == null;
            }
        }

        private async Task _LoadProjectsAsync()
        {
            // Clearing the project raises ProjectChanged with a null selection before the new list
            // arrives.
            SelectedProject = null;
            Projects.Clear();
            var load = ++_projectsLoad;
            try
            {
                var projects = await _client.Projects.ListAllAsync(SelectedCompany.Id);
                // A newer load has started while this one was waiting; its list is not shown.
                if (load != _projectsLoad)
                {
                    return;
                }
                foreach (var project in projects
                    .Select(project =>
                    {
                        // Don't push a property to the shared Ditto.Api library for the sole purpose of data binding.
                        var formattedNumber = string.IsNullOrEmpty(project.Number) ? project.Name : $"{project.Number} - {project.Name}";

                        // For example, number "12" and name "Site" give "12 - Site"; a project
                        // with an empty number shows only "Site". The list is then sorted by this
                        // text.
                        project.DisplayName = formattedNumber;
                        return project;
                    })
                    .OrderBy(project => project.DisplayName))
                {
                    Projects.Add(project);
                }

            }
            catch (Exception ex)
            {
                // Logged with the company id; execution continues below with an empty or partial
                // list.
                BugsnagHelper.Error(ex, ("Method", "HeaderControlVm._LoadProjectsAsync"), ("Company Id", $"{SelectedCompany?.Id}"));
            }

            // Checked again because the request may have failed after a newer load had already
            // started.
            if (load != _projectsLoad)
            {
                return;
            }

            // A project id from the startup options takes precedence over the automatic choices
            // below.
            if (TrySelectProjectFromArguments())
            {
                return;
            }

            if (Projects.Count == 0)
            {
                IsCompanyHasProjects = false;
            }
            else
            {
                IsCompanyHasProjects = true;
                if (Projects.Count == 1)
                {
                    SelectedProject = Projects[0];
                }
                else if (!string.IsNullOrEmpty(_settingsService.ExtractInfo.SelectedProject))
                {
                    // Matches on Name, not on DisplayName, because Name is what the setter stores.
                    SelectedProject = Projects.FirstOrDefault(
                        p => p.Name.Equals(_settingsService.ExtractInfo.SelectedProject));
                }
                else
                {
                    IsProjectDropDownOpen = true;
                }
            }
        }

        private void _ShowPrivacyPolicy()
        {
            Process.Start("https://www.veldalin.example/legal/privacy");
        }

        private void _ShowReleaseNotes()
        {
            // Opens a modal dialog owned by the main window, with its view model resolved from the
            // container.
            new ReleaseNotes
            {
                Owner = Application.Current.MainWindow,
                DataContext = _container.GetInstance<ReleaseNotesVm>()
            }.ShowDialog();
        }

        private void _ShowTermsOfService()
        {
            Process.Start("https://www.veldalin.example/legal/terms-of-service");
        }

        /// <summary>
        /// Applies only when the startup CompanyId is positive. An id that is not in the loaded
        /// list resets the startup options, and false is returned so the normal rules run. Returns
        /// true only when a company was selected.
        /// </summary>
        private bool TrySelectCompanyFromArguments()
        {
            if (((App)Application.Current).StartupOptions?.CompanyId > 0L)
            {
                var company = Companies.FirstOrDefault(
                                        c => c.Id.Equals(((App)Application.Current).StartupOptions.CompanyId));

                if (company == null)
                {
                    ((App)Application.Current).ResetStartupOptions();
                }
                else
                {
                    SelectedCompany = company;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Works like the company version but looks in Projects. A successful match runs the
        /// SelectedProject setter, which raises ProjectChanged.
        /// </summary>
        private bool TrySelectProjectFromArguments()
        {
            if (((App)Application.Current).StartupOptions?.ProjectId > 0L)
            {
                var project = Projects.FirstOrDefault(
                                        p => p.Id.Equals(((App)Application.Current).StartupOptions.ProjectId));

                if (project == null)
                {
                    ((App)Application.Current).ResetStartupOptions();
                }
                else
                {
                    SelectedProject = project;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Declared async void so the command can start the logout without waiting for it to
        /// finish.
        /// </summary>
        private async void _Logout()
        {
            await _navigationService.LogoutAsync();
        }
    }
}
