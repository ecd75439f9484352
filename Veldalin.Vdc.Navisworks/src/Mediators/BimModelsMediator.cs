/*
 * Handles BIM model requests through one awaitable fetch of a single model and several
 * callback-driven operations. The callback-driven operations list models, create models and
 * revisions, patch revisions, upload geometry file bundles and delete models. Each of them stores
 * its pipe in _clients under the enum value naming its callback, and that callback closes the pipe
 * and publishes the payload with a success flag through PubSub. The awaitable fetch keeps its pipe
 * in a local variable and closes it in finally. Failures are logged and reported through the same
 * callback with a fallback payload and false.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.BimModelsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class BimModelsMediator : MediatorBase, IBimModelsServiceCallback
    {
        /// <summary>
        /// One key per callback-driven operation; GetBimModelAsync has no entry because it never
        /// uses _clients.
        /// </summary>
        private enum Method
        {
            OnDeleteBimModel,
            OnGetBimModels,
            OnPostBimGeometryFileBundle,
            OnPostBimModel,
            OnPatchBimModelRevision,
            OnPostBimModelRevision
        }

        /// <summary>
        /// Holds at most one pipe per operation; a repeat request while its key is present makes
        /// Add throw, and the request is reported as a failure.
        /// </summary>
        private readonly Dictionary<Method, BimModelsServiceClient> _clients =
            new Dictionary<Method, BimModelsServiceClient>();

        public async Task<BimModel> GetBimModelAsync(long companyId, long projectId, long bimModelId)
        {
            BimModelsServiceClient pipe = null;
            try
            {
                // The pipe gets this mediator as its callback target, although only the awaited
                // result is used here.
                pipe = PipeFactory.CreateBimModelPipe(this);
                // Without ConfigureAwait(false), the continuation and the finally block resume on
                // the captured synchronization context when one exists.
                return await pipe.GetBimModelAsync(companyId, projectId, bimModelId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
            }
            finally
            {
                PipeFactory.EnsureClose(pipe);
            }

            // Reached only after an exception, so callers must treat null as failure.
            return null;
        }

        #region GetBimModels

        public void GetBimModels(long companyId, long projectId, long bimFileId)
        {
            try
            {
                _clients.Add(Method.OnGetBimModels, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnGetBimModels].GetBimModels(companyId, projectId, bimFileId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // A failed listing publishes an empty model array, not null.
                OnGetBimModels(Array.Empty<BimModel>(), false);
            }
        }

        public void OnGetBimModels(BimModel[] bimModels, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetBimModels);

            PubSub.Instance.Publish(Notification.OnGetBimModels, bimModels, success);
        }

        public void OnGetProjectBimModels(BimModel[] bimModels, bool success)
        {
        }

        #endregion

        #region PatchBimModelRevision

        public void PatchBimModelRevision(long companyId, long projectId, BimModelRevision revision)
        {
            try
            {
                _clients.Add(Method.OnPatchBimModelRevision, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPatchBimModelRevision].PatchBimModelRevision(companyId, projectId, revision);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Failure sends a new empty BimModelRevision rather than null or the revision that
                // was sent, so handlers cannot detect failure with a null check and must read the
                // flag.
                OnPatchBimModelRevision(new BimModelRevision(), false);
            }
        }

        public void OnPatchBimModelRevision(BimModelRevision bimModel, bool success)
        {
            // Guarded, so a callback with no registered pipe still publishes
            // instead of throwing.
            PipeFactory.EnsureClose(_clients, Method.OnPatchBimModelRevision);

            PubSub.Instance.Publish(Notification.OnPatchBimModelRevision, bimModel, success);
        }

        #endregion

        #region PostBimModel

        public void PostBimModel(long companyId, long projectId, string title)
        {
            try
            {
                _clients.Add(Method.OnPostBimModel, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimModel].PostBimModel(companyId, projectId, title);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Unlike the revision operations, a failed model post publishes null.
                OnPostBimModel(null, false);
            }
        }

        public void OnPostBimModel(BimModel bimModel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModel);

            PubSub.Instance.Publish(Notification.OnPostBimModel, bimModel, success);
        }

        #endregion

        #region PostBimModelRevision

        public void PostBimModelRevision(long companyId, long projectId, BimModelRevision revision)
        {
            try
            {
                _clients.Add(Method.OnPostBimModelRevision, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimModelRevision].PostBimModelRevision(companyId, projectId, revision);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // A failed revision post follows the same rule as patch: a freshly constructed
                // revision with false.
                OnPostBimModelRevision(new BimModelRevision(), false);
            }
        }

        public void OnPostBimModelRevision(BimModelRevision bimModel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModelRevision);

            PubSub.Instance.Publish(Notification.OnPostBimModelRevision, bimModel, success);
        }

        #endregion

        #region PostBimGeometryFileBundle

        public void PostBimGeometryFileBundle(long companyId, long projectId,
            BimGeometryFileBundle bimGeometryFileBundle)
        {
            try
            {
                _clients.Add(Method.OnPostBimGeometryFileBundle, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnPostBimGeometryFileBundle]
                    .PostBimGeometryFileBundle(companyId, projectId, bimGeometryFileBundle);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Failure publishes a newly constructed bundle, not the one that was submitted.
                OnPostBimGeometryFileBundle(new BimGeometryFileBundle(), false);
            }
        }

        public void OnPostBimGeometryFileBundle(BimGeometryFileBundle bimGeometryFileBundle, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimGeometryFileBundle);

            PubSub.Instance.Publish(Notification.OnPostBimGeometryFileBundle, bimGeometryFileBundle, success);
        }

        #endregion

        #region DeleteBimModel

        public void DeleteBimModel(long companyId, long projectId, long bimModelId)
        {
            try
            {
                _clients.Add(Method.OnDeleteBimModel, PipeFactory.CreateBimModelPipe(this));
                _clients[Method.OnDeleteBimModel].DeleteBimModel(companyId, projectId, bimModelId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Delete carries no payload, so subscribers receive only the success flag.
                OnDeleteBimModel(false);
            }
        }

        public void OnDeleteBimModel(bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimModel);

            PubSub.Instance.Publish(Notification.OnDeleteBimModel, success);
        }

        #endregion
    }
}
