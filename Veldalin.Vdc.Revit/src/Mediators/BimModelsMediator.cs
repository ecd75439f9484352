/*
 * Connects the add-in to the BIM model service over duplex pipes. Each request method creates a
 * pipe with this object as the callback, stores it in _clients under the matching Method key and
 * starts the call. The service later calls the matching On… method, which passes the dictionary
 * and key to PipeFactory.EnsureClose and publishes the result through PubSub. If creating the pipe
 * or starting the call throws, the exception is logged and the same On… method is called directly
 * with success false and an empty or default payload. Subscribers therefore hear of a failure
 * through the same notification as a success.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.BimModelsService;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class BimModelsMediator : MediatorBase, IBimModelsServiceCallback
    {
        /// <summary>
        /// Keys of _clients. Each request method stores its client under the key named after the
        /// callback that completes it.
        /// </summary>
        private enum Method
        {
            OnDeleteBimModel,
            OnGetBimModels,
            OnGetProjectBimModels,
            OnPatchBimModelRevision,
            OnPostBimGeometryFileBundle,
            OnPostBimModel,
            OnPostBimModelRevision,
        }

        /// <summary>
        /// Holds one client for each kind of request. Dictionary.Add throws ArgumentException when
        /// its key is already present. A second request of one kind made while a client is still
        /// stored under that key therefore ends in the catch path of its request method.
        /// </summary>
        private readonly Dictionary<Method, BimModelsServiceClient> _clients = new Dictionary<Method, BimModelsServiceClient>();

        #region DeleteBimModel

        /// <summary>
        /// Starts an asynchronous delete. The outcome arrives through OnDeleteBimModel, not as a
        /// return value.
        /// </summary>
        public void DeleteBimModel(long companyId, long projectId, long bimModelId)
        {
            try
            {
                // The client is stored under its key before the call starts, so the completing
                // callback can find it by that key.
                _clients.Add(Method.OnDeleteBimModel, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnDeleteBimModel].DeleteBimModel(companyId, projectId, bimModelId);
            }
            catch (Exception e)
            {
                HandleException(e);
                // The failure path completes through OnDeleteBimModel, which closes the delete
                // client and publishes the delete result.
                OnDeleteBimModel(false);
            }
        }
        /// <summary>
        /// Called by the service, and called directly on failure. Only a success flag is published,
        /// so subscribers to OnDeleteBimModel receive no model.
        /// </summary>
        public void OnDeleteBimModel(bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimModel);

            PubSub.Instance.Publish(Notification.OnDeleteBimModel, success);
        }

        #endregion
        #region GetBimModels

        /// <summary>
        /// Requests the models of one bim file id. They come back through OnGetBimModels.
        /// </summary>
        public void GetBimModels(long companyId, long projectId, long bimFileId)
        {
            try
            {
                _clients.Add(Method.OnGetBimModels, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnGetBimModels].GetBimModels(companyId, projectId, bimFileId);
            }
            catch (Exception e)
            {
                HandleException(e);
                // An empty array, not null, is passed on failure, so subscribers can iterate the
                // result without a null check.
                OnGetBimModels(Array.Empty<BimModel>(), false);
            }
        }

        public void OnGetBimModels(BimModel[] bimModels, bool success)
        {
            // Guarded because no client may be stored under this key, for example when
            // creating the pipe threw before Add ran.
            PipeFactory.EnsureClose(_clients, Method.OnGetBimModels);

            PubSub.Instance.Publish(Notification.OnGetBimModels, bimModels, success);
        }

        #endregion
        #region GetProjectBimModels

        /// <summary>
        /// Same flow as GetBimModels, but asks for every model of the project rather than one file
        /// id.
        /// </summary>
        public void GetProjectBimModels(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetProjectBimModels, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnGetProjectBimModels].GetProjectBimModels(companyId, projectId);
            }
            catch (Exception e)
            {
                HandleException(e);
                // An empty array, not null, is published on failure here as well.
                OnGetProjectBimModels(Array.Empty<BimModel>(), false);
            }
        }

        public void OnGetProjectBimModels(BimModel[] bimModels, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProjectBimModels);

            PubSub.Instance.Publish(Notification.OnGetProjectBimModels, bimModels, success);
        }

        #endregion
        #region PostBimModel

        /// <summary>
        /// Creates a model with the given title. The created model comes back through
        /// OnPostBimModel.
        /// </summary>
        public void PostBimModel(long companyId, long projectId, string title)
        {
            try
            {
                _clients.Add(Method.OnPostBimModel, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimModel].PostBimModel(companyId, projectId, title);
            }
            catch (Exception e)
            {
                HandleException(e);
                // Failure is reported as an empty model with success set to false.
                OnPostBimModel(new BimModel(), false);
            }
        }
        public void OnPostBimModel(BimModel bimModel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModel);

            PubSub.Instance.Publish(Notification.OnPostBimModel, bimModel, success);
        }
        #endregion
        #region PostBimModelRevision

        /// <summary>
        /// Posts a new revision. The parameter named bimModel is a BimModelRevision.
        /// </summary>
        public void PostBimModelRevision(long companyId, long projectId, BimModelRevision bimModel)
        {
            try
            {
                _clients.Add(Method.OnPostBimModelRevision, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimModelRevision].PostBimModelRevision(companyId, projectId, bimModel);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnPostBimModelRevision(new BimModelRevision(), false);
            }
        }
        public void OnPostBimModelRevision(BimModelRevision bimModel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModelRevision);

            PubSub.Instance.Publish(Notification.OnPostBimModelRevision, bimModel, success);
        }

        #endregion
        #region PatchBimModelRevision

        /// <summary>
        /// Same flow as PostBimModelRevision under a separate key, so a post and a patch can each
        /// hold a client at the same time.
        /// </summary>
        public void PatchBimModelRevision(long companyId, long projectId, BimModelRevision bimModel)
        {
            try
            {
                _clients.Add(Method.OnPatchBimModelRevision, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPatchBimModelRevision].PatchBimModelRevision(companyId, projectId, bimModel);
            }
            catch (Exception e)
            {
                HandleException(e);
                // Completes through the Patch revision callback, which closes the Patch client.
                OnPatchBimModelRevision(new BimModelRevision(), false);
            }
        }
        public void OnPatchBimModelRevision(BimModelRevision bimModel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPatchBimModelRevision);

            PubSub.Instance.Publish(Notification.OnPatchBimModelRevision, bimModel, success);
        }

        #endregion

        /// <summary>
        /// Uploads a geometry file bundle with the same store, call and callback flow, under the
        /// OnPostBimGeometryFileBundle key.
        /// </summary>
        public void PostBimGeometryFileBundle(long companyId, long projectId, BimGeometryFileBundle bimGeometryFileBundle)
        {
            try
            {
                _clients.Add(Method.OnPostBimGeometryFileBundle, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimGeometryFileBundle].PostBimGeometryFileBundle(companyId, projectId, bimGeometryFileBundle);
            }
            catch (Exception e)
            {
                HandleException(e);
                // A new empty bundle is published with success false when the request cannot be
                // started.
                OnPostBimGeometryFileBundle(new BimGeometryFileBundle(), false);
            }
        }

        public void OnPostBimGeometryFileBundle(BimGeometryFileBundle bimGeometryFileBundle, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimGeometryFileBundle);

            PubSub.Instance.Publish(Notification.OnPostBimGeometryFileBundle, bimGeometryFileBundle, success);
        }
    }
}
