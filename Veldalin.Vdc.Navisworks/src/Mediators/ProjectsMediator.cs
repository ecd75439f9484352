using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ProjectsService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Project requests; projects from successive GetProjects calls accumulate across companies.
    /// </summary>
    public class ProjectsMediator : MediatorBase, IProjectServiceCallback
    {
        /// <summary>
        ///  keeps multiple projects in memory as if it were one object
        /// </summary>
        private readonly List<VeldalinProject> _projects = new List<VeldalinProject>();
        private VeldalinCompany _company;

        /// <summary>
        /// All the state represented by the mediator
        /// </summary>
        private enum Method
        {
            OnGetProject,
            OnGetProjects,
            OnGetProjectConfiguration
        }

        private readonly Dictionary<Method, ProjectServiceClient> _clients = new
            Dictionary<Method, ProjectServiceClient>();

        public void GetProject(long companyId, long projectId)
        {
            if (_clients.ContainsKey(Method.OnGetProject))
            {
                PubSub.Instance.Publish(Notification.OnGetProject, null, false);
                return;
            }
            try
            {
                _clients.Add(Method.OnGetProject, PipeFactory.CreateProjectsPipe(this));
                _clients[Method.OnGetProject].GetProject(companyId, projectId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnGetProject(null, false);
            }
        }

        /// <summary>
        /// Received project from service
        /// </summary>
        /// <param name="project"></param>
        /// <param name="success"></param>
        public void OnGetProject(VeldalinProject project, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProject);
            PubSub.Instance.Publish(Notification.OnGetProject, project, success);
        }

        /// <summary>
        /// This will fan out to get all the projects from each company, starting with a company
        /// sent from the UI.
        /// </summary>
        /// <param name="company"> the company that the interface passed to us </param>
        public void GetProjects(VeldalinCompany company)
        {
            if (_clients.ContainsKey(Method.OnGetProjects))
            {
                PubSub.Instance.Publish(Notification.OnGetProjects, _projects.ToArray(), false);
                return;
            }
            try
            {
                // Set before the pipe is created, so callbacks stamp results with the latest
                // company requested; overlapping companies cannot both be pending since a
                // second request is refused above.
                _company = company;
                _clients.Add(Method.OnGetProjects, PipeFactory.CreateProjectsPipe(this));
                // A null company throws here and falls to the catch, which reports an empty
                // failure.
                _clients[Method.OnGetProjects].GetProjects(company.Id);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // An empty array, not null, because OnGetProjects iterates it.
                OnGetProjects(new VeldalinProject[] { }, false);
            }
        }

        /// <summary>
        /// Received projects from service
        /// </summary>
        /// <param name="projects"></param>
        /// <param name="success"></param>
        public void OnGetProjects(VeldalinProject[] projects, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProjects);

            // ensure it's not null
            if (_company != null)
            {
                // Assumes projects is non-null whenever a company is set; each is stamped with
                // that company's name and id.
                foreach (var project in projects)
                {
                    project.CompanyName = _company.Name;
                    project.CompanyId = _company.Id;
                    _projects.Add(project);
                }
            }

            // The published array is a copy of the accumulated list, including results of earlier
            // calls even when success is false.
            PubSub.Instance.Publish(Notification.OnGetProjects, _projects.ToArray(), success);
        }
        public void GetProjectConfiguration(long companyId, long projectId)
        {
            if (_clients.ContainsKey(Method.OnGetProjectConfiguration))
            {
                PubSub.Instance.Publish(Notification.OnGetProjectConfiguration, null, false);
                return;
            }
            try
            {
                _clients.Add(Method.OnGetProjectConfiguration, PipeFactory.CreateProjectsPipe(this));
                _clients[Method.OnGetProjectConfiguration].GetProjectConfiguration(companyId, projectId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnGetProjectConfiguration(null, false);
            }
        }

        public void OnGetProjectConfiguration(VeldalinProjectConfiguration config, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProjectConfiguration);
            PubSub.Instance.Publish(Notification.OnGetProjectConfiguration, config, success);
        }
    }
}
