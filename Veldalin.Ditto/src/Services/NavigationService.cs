/*
 * Switches MainVm's displayed view model between the login, extract selection and progress
 * screens, resolving each one from the container. Login first tries stored credentials and skips
 * the login screen when they work. Logout signs out and then runs that same login path.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldalin.Api.Models;
using Veldalin.Ditto.ViewModels;
using Veldalin.Ditto.ViewModels.Tools.Base;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace Veldalin.Ditto.Services
{
    public class NavigationService
    {
        private readonly MainVm _mainVm;
        private readonly Container _container;
        private readonly LaunchDarklyService _ldService;

        public NavigationService(MainVm mainVm, Container container, LaunchDarklyService ldService)
        {
            _mainVm = mainVm;
            _container = container;
            _ldService = ldService;
        }

        public async Task NavigateToLoginAsync()
        {
            var loginVm = _container.GetInstance<LoginVm>();
            var devOptionsVm = _container.GetInstance<DeveloperOptionsVm>();
            loginVm.Initialize(devOptionsVm);
            
            // A successful stored-credential login counts as a non-fresh login.
            if (await loginVm.LoginWithStoredCredentialsAsync())
            {
                NavigateAfterLogin(false);
            }
            else
            {
                _mainVm.SelectedViewModel = loginVm;
            }
        }
        
        public async Task LogoutAsync()
        {
            var logoutVm = _container.GetInstance<LoginVm>();
            await logoutVm.LogoutAsync();
            await NavigateToLoginAsync();
        }

        public void NavigateAfterLogin(bool isFreshLogin)
        {
            var extractSelectionVm = _container.GetInstance<ExtractSelectionVm>();
            // The view is shown before Initialize runs, so it is visible while initialization
            // works.
            _mainVm.SelectedViewModel = extractSelectionVm;
            extractSelectionVm.Initialize(isFreshLogin);
        }

        /// <summary>
        /// Being async void, the method cannot be awaited by callers. The scope begun here stays
        /// open until the progress view's ExecutionTask completes, keeping scoped services alive
        /// for the whole extract.
        /// </summary>
        public async void NavigateToProgress(
            ObservableCollection<BaseToolVm> tools,
            string outputDirectory,
            Company selectedCompany,
            Project selectedProject)
        {
            using (AsyncScopedLifestyle.BeginScope(_container))
            {
                var progressVm = _container.GetInstance<ProgressViewVm>();
                var progressHeaderVm = _container.GetInstance<HeaderControlVm>();
                progressVm.HeaderViewModel = progressHeaderVm;
                // The header stays disabled while the extract runs.
                progressVm.HeaderViewModel.IsControlEnabled = false;
                _mainVm.SelectedViewModel = progressVm;
                progressVm.Initialize(tools, outputDirectory, selectedCompany, selectedProject);
                
                await progressVm.ExecutionTask.Task;
            }
        }
    }
}
