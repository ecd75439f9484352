/*
 * Fetches one project, a company's projects and a project's configuration from the project service
 * over duplex pipes. Each request stores its client under a Method key and starts the call. The
 * service answers through the matching On… callback, which closes that client through EnsureClose
 * and publishes the result. If the pipe cannot be created or the call throws, the exception is
 * logged and the callback is invoked directly with success false. The failure payload is a null
 * project, a null configuration or an empty project array.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.ProjectService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class ProjectsMediator : MediatorBase, IProjectServiceCallback
    {
        private enum Method
        {
            OnGetProject,
            OnGetProjectConfiguration,
            OnGetProjects,
        }

        private readonly Dictionary<Method, ProjectServiceClient> _clients = new Dictionary<Method, ProjectServiceClient>();

        #region GetProject

        /// <summary>
        /// Asks for one project. It arrives through OnGetProject, or as null with success false on
        /// failure.
        /// </summary>
        public void GetProject(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetProject, PipeFactory.CreateProjectsPipe(this));
                _clients[Method.OnGetProject].GetProject(companyId, projectId);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnGetProject(null, false);
            }
        }

        public void OnGetProject(VeldalinProject project, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProject);

            PubSub.Instance.Publish(Notification.OnGetProject, project, success);
        }

        #endregion
        #region GetProjects

        /// <summary>
        /// Takes the whole company but sends only company.Id. A null company throws
        /// NullReferenceException after the client is stored. That ends in the catch path, whose
        /// callback passes the key to EnsureClose.
        /// </summary>
        public void GetProjects(VeldalinCompany company)
        {
            try
            {
                _clients.Add(Method.OnGetProjects, PipeFactory.CreateProjectsPipe(this));
                _clients[Method.OnGetProjects].GetProjects(company.Id);
            }
            catch (Exception e)
            {
                HandleException(e);
                // Failure publishes an empty array, unlike GetProject and GetProjectConfiguration,
                // which publish null.
                OnGetProjects(Array.Empty<VeldalinProject>(), false);
            }
        }

        public void OnGetProjects(VeldalinProject[] projects, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProjects);

            PubSub.Instance.Publish(Notification.OnGetProjects, projects, success);
        }

        #endregion
        #region GetProjectConfiguration

        public void OnGetProjectConfiguration(VeldalinProjectConfiguration config, bool success)
        {
            // The callback is declared before its request method.
            PipeFactory.EnsureClose(_clients, Method.OnGetProjectConfiguration);

            PubSub.Instance.Publish(Notification.OnGetProjectConfiguration, config, success);
        }

        /// <summary>
        /// The configuration arrives through OnGetProjectConfiguration, declared above.
        /// </summary>
        public void GetProjectConfiguration(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetProjectConfiguration, PipeFactory.CreateProjectsPipe(this));
                _clients[Method.OnGetProjectConfiguration].GetProjectConfiguration(companyId, projectId);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnGetProjectConfiguration(null, false);
            }
        }
        #endregion
    }
}
