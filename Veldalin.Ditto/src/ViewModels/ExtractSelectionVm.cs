/*
 * Drives the screen where the user picks tools and an output folder before an extract. The shared
 * header view model supplies the company and project, and each project change makes
 * _LoadToolsAsync rebuild Tools from the registered tool view models that the project grants at
 * Admin level. ExtractExecuteCommand saves the extract settings, detaches from the header and
 * passes Tools, the folder and the selection to the progress screen. With startup options present,
 * loading selects every tool and starts the extract without user input.
 */
using Bugsnag;
using Nito.Mvvm;
using Veldalin.Api;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Ditto.Exceptions;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Mvvm;
using Veldalin.Ditto.Properties;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.Settings;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Veldalin.DB.Repositories;
using SimpleInjector;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using static System.Windows.Application;

namespace Veldalin.Ditto.ViewModels
{
    public class ExtractSelectionVm : BaseVm
    {
        #region Constructor

        private readonly IVeldalinClient _client;
        private readonly NavigationService _navService;
        private readonly ISettingsService _settingsService;
        private readonly IExtractsRepository _extractsRepository;
        private readonly Container _container;
        private readonly DirectoryHelper _directoryHelper;

        public ExtractSelectionVm(
            IVeldalinClient client,
            NavigationService navService,
            ISettingsService settingsService,
            IExtractsRepository extractsRepository,
            Container container,
            DirectoryHelper directoryHelper
            )
        {
            _client = client;
            _navService = navService;
            _settingsService = settingsService;
            _extractsRepository = extractsRepository;
            _container = container;
            _directoryHelper = directoryHelper;

            Tools = new ObservableCollection<BaseToolVm>();
            // With startup options present the saved directory is ignored and FilenameHelper's
            // default is used; otherwise the saved directory wins unless it is blank or
            // whitespace. Assigning through the property also writes the choice back into the
            // settings.
            OutputDirectory = 
                (Current as App).StartupOptions == null && !string.IsNullOrWhiteSpace(_settingsService.ExtractInfo.ExtractsDirectory)
                ? _settingsService.ExtractInfo.ExtractsDirectory
                : FilenameHelper.GetExtractsDirectory();

            ChangeDirectoryCommand = new DelegateCommand(_ChangeDirectory);

            ExtractExecuteCommand = new DelegateCommand(_ExtractExecute,
                () => SelectedProject != null && Tools.Any(t => t.IsSelected));

            CancelExecutionCommand = new DelegateCommand(_CancelExecution);

            OpenDirectoryCommand = new DelegateCommand(_OpenDirectory);

            ExecutionTask = Nito.Mvvm.NotifyTask.Create(Task.CompletedTask);
            LoadingTask = Nito.Mvvm.NotifyTask.Create(Task.CompletedTask);
        }

        #endregion

        #region Bindings

        private Nito.Mvvm.NotifyTask _executionTask;
        private Nito.Mvvm.NotifyTask _loadingTask;
        private BaseVm _headerViewModel;
        private string _outputDirectory;
        private bool _isSelectAllSelected;
        private Company _selectedCompany;
        private Project _selectedProject;

        #endregion

        #region Properties

        public Nito.Mvvm.NotifyTask ExecutionTask
        {
            get { return _executionTask; }
            private set { SetProperty(ref _executionTask, value); }
        }

        public Nito.Mvvm.NotifyTask LoadingTask
        {
            get { return _loadingTask; }
            private set { SetProperty(ref _loadingTask, value); }
        }

        public BaseVm HeaderViewModel
        {
            get { return _headerViewModel; }
            set { SetProperty(ref _headerViewModel, value); }
        }

        public ObservableCollection<BaseToolVm> Tools { get; set; }

        public bool IsToolAvailable => SelectedProject != null && Tools.Count > 0;
        public string OutputDirectory
        {
            get { return _outputDirectory; }
            set 
            { 
                SetProperty(ref _outputDirectory, value);
                // Runs even when SetProperty reports no change, so the settings always hold the
                // last assignment; _ExtractExecute saves them through SaveExtractInfo.
                _settingsService.ExtractInfo.ExtractsDirectory = value; 
            }
        }
        public string OutputDirectoryToolTip
        {
            get { return Resources.OpenFolder + " " + OutputDirectory; }
        }

        public ICommand ChangeDirectoryCommand { get; }
        public ICommand ExtractExecuteCommand { get; }
        public ICommand CancelExecutionCommand { get; }
        public ICommand OpenDirectoryCommand { get; }

        /// <summary>
        /// This setter neither compares nor skips: every assignment pushes the value to each tool
        /// in Tools and raises the change, so assigning false clears all tool selections.
        /// </summary>
        public bool IsSelectAllSelected { 
            get { return _isSelectAllSelected; } 
            set { 
                _isSelectAllSelected = value;
                foreach (BaseToolVm toolVm in Tools)
                {
                    toolVm.IsSelected = _isSelectAllSelected;
                }
                OnPropertyChanged(nameof(IsSelectAllSelected));
            } 
        }

        public Company SelectedCompany
        {
            get { return _selectedCompany; }
            set 
            { 
                // Only a real change is written to settings and clears every tool selection
                // through IsSelectAllSelected; a null company stores a null name.
                if(SetProperty(ref _selectedCompany, value))
                {
                    _settingsService.ExtractInfo.SelectedCompany = value?.Name;
                    IsSelectAllSelected = false;
                }

            }
        }

        public Project SelectedProject
        {
            get { return _selectedProject; }
            set 
            {
                if(SetProperty(ref _selectedProject, value))
                {
                    _settingsService.ExtractInfo.SelectedProject = value?.Name;
                    IsSelectAllSelected = false;
                    OnPropertyChanged(nameof(IsToolAvailable));
                }
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes the object
        /// </summary>
        public void Initialize(bool isFreshLogin)
        {
            var hcvm = _container.GetInstance<HeaderControlVm>();
            hcvm.IsControlEnabled = true;
            HeaderViewModel = hcvm;

            // A header that was never initialized, or any fresh login, makes the header initialize
            // itself; otherwise its company and project are copied here and tools load straight
            // away.
            if (!hcvm.IsInitialized | isFreshLogin)
            {
                hcvm.Initialize();
            }
            else
            {
                _SetProjectAndLoadTools(hcvm);
            }

            // Attached after the branch above so later header project changes reload the tools;
            // _ExtractExecute removes this handler before leaving the screen.
            hcvm.ProjectChanged += _LoadTools;
        }

        private void _SetProjectAndLoadTools(HeaderControlVm hcvm)
        {
            SelectedCompany = hcvm.SelectedCompany;
            SelectedProject = hcvm.SelectedProject;
            // A new NotifyTask replaces LoadingTask for each load, so the view can bind to it, and
            // exceptions from _LoadToolsAsync are captured in that task instead of being thrown
            // here.
            LoadingTask = Nito.Mvvm.NotifyTask.Create(
                                        _LoadToolsAsync);
        }

        private void _LoadTools(object sender, EventArgs e)
        {
            var headerVm = sender as HeaderControlVm;
            if (headerVm != null)
            {
                SelectedCompany = headerVm.SelectedCompany;
                SelectedProject = headerVm.SelectedProject;
                LoadingTask = Nito.Mvvm.NotifyTask.Create(
                                            _LoadToolsAsync);
            }
        }

        /// <summary>
        /// For example, if an RfisVm is among the registered instances and the manifest lists a
        /// tool named rfi at Admin level, SupportsTool matches it, it is added to Tools, and its
        /// ToolTypeId is inserted only if GetToolTypes lacked it.
        /// </summary>
        private async Task _LoadToolsAsync()
        {
            //List of potential Tool VM types
            var potentialVmTypes =
                _container
                .GetAllInstances<BaseToolVm>()
                .ToList();

            // Tools is emptied before the project check, so with no project the list stays empty
            // and only IsToolAvailable is refreshed.
            Tools.Clear();

            if (SelectedProject == null)
            {
                OnPropertyChanged(nameof(IsToolAvailable));
                return;
            }

            var filterParams = new PermissionsParameters { 
                FilterCorrespondenceTypes = false 
            };

            var result = await _client.Permissions
                    .GetProjectPermissionsAsync(SelectedProject.Id, filterParams);

            var permissionManifest = result.ResponseObject;
             
            var dbTools = _extractsRepository.GetToolTypes();

            //Find the allowed tools and add them to the collection
            foreach (var tool in permissionManifest.Tools)
            {
                // Only tools whose access level name is exactly Admin are offered; any other level
                // is skipped.
                if (tool.UserAccessLevel.Name == "Admin")
                {
                    foreach (var toolVm in potentialVmTypes)
                    {
                        if(toolVm.SupportsTool(tool.Name))
                        {
                            var vmLocal = toolVm;
                            // A view model that requires cloning is copied per tool with that
                            // tool's name and friendly name, so one registered instance can back
                            // several tools; otherwise the instance is added as is.
                            if(toolVm.ToolRequiresClone())
                            {
                                vmLocal = toolVm.Clone(tool.Name, tool.FriendlyName);
                            }
                            _AddTool(vmLocal);

                            // Tool types missing from the local database are recorded with their
                            // id, display name and engine name.
                            if (!dbTools.Any(dbTool => dbTool.ToolTypeId == vmLocal.ToolTypeId))
                            {
                                _extractsRepository
                                    .Insert(vmLocal.ToolTypeId, vmLocal.Name, vmLocal.ToolEngineName); 
                            }
                        }
                    }
                }
            }

            OnPropertyChanged(nameof(IsToolAvailable));
            CommandManager.InvalidateRequerySuggested();

            // Unattended start: all tools are selected and _ExtractExecute is called directly,
            // bypassing the command's CanExecute, then the options are reset so a later load does
            // not run it again.
            if ((Current as App).StartupOptions != null)
            {
                IsSelectAllSelected = true;
                _ExtractExecute();
                (Current as App).ResetStartupOptions();
            }
        }

        private void _AddTool(BaseToolVm toolVm)
        {
            Tools.Add(toolVm);
        }

        private void _ChangeDirectory()
        {
            string selectedPath = null;
            // selectedPath stays null unless the browse callback supplies a folder, in which case
            // the directory is left as it was.
            BrowseHelper.Folder(folder => selectedPath = folder);
            if (selectedPath != null)
            {
                if(!_directoryHelper.IsDirectoryWritable(selectedPath))
                {
                    MessageBox.Show(
                        Resources.NoWriteAccess,
                        Resources.VeldalinExtractsAlert,
                        MessageBoxButton.OK,
                        MessageBoxImage.Exclamation);

                    return;
                }
                OutputDirectory = selectedPath;
            }
        }

        private void _ExtractExecute()
        {
            // Resets the shared GlobalCancellation state that CancelExecutionCommand cancels,
            // before the new run starts.
            GlobalCancellation.Reset();
            _settingsService.SaveExtractInfo();
            if (HeaderViewModel is HeaderControlVm hcvm)
            {
                // Removes the handler Initialize attached, so header project changes no longer
                // reload this screen's tools once the progress screen is shown.
                hcvm.ProjectChanged -= _LoadTools;
            }
            _navService.NavigateToProgress(Tools, OutputDirectory, SelectedCompany, SelectedProject);
        }

        private void _CancelExecution()
        {
            GlobalCancellation.Cancel();
        }

        private async void _OpenDirectory()
        {
            await _directoryHelper.OpenDirectory(OutputDirectory, SelectedCompany, SelectedProject);
        }

        #endregion
    }
}
