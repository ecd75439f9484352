/*
 * Forwards BIM level requests (get, post, patch, batch post and delete) to a service pipe and
 * turns each reply into a PubSub notification. Each request creates a pipe with this mediator as
 * its callback target and stores it in _clients under the enum value that names its callback. The
 * matching On method later closes that pipe and publishes the payload with a success flag. A local
 * failure is logged and sent through the same callback with a fallback payload and false, so
 * subscribers get one notification per request either way.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.BimLevelsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Object to perform operations related to a Bim Level sent between the client and the wcf service
    /// </summary>
    internal class BimLevelsMediator : MediatorBase, IBimLevelsServiceCallback
    {
        /// <summary>
        /// Keys for _clients; each value names the callback that closes the pipe, not the request
        /// that opened it.
        /// </summary>
        private enum Method
        {
            OnDeleteBimLevel,
            OnPostBimLevel,
            OnPatchBimLevel,
            OnPostBimLevels,
            OnGetBimLevels
        }

        /// <summary>
        /// Holds at most one pipe per operation: Dictionary.Add throws ArgumentException while a
        /// key is still present, so a repeat request of the same kind ends in the catch block and
        /// its failure notification.
        /// </summary>
        private readonly Dictionary<Method, BimLevelsServiceClient> _clients = new Dictionary<Method, BimLevelsServiceClient>();

        #region GetBimLevels

        public void GetBimLevels(long companyId, long projectId, long bimfileId)
        {
            try
            {
                _clients.Add(Method.OnGetBimLevels, PipeFactory.CreateBimLevelPipe(this));
                _clients[Method.OnGetBimLevels].GetBimLevels(companyId, projectId, bimfileId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Any exception from creating, storing or calling the pipe is reported as an empty
                // level array with false, never null, so subscribers can enumerate the payload
                // without a null check.
                OnGetBimLevels(Array.Empty<BimLevel>(), false);
            }
        }
        public void OnGetBimLevels(BimLevel[] bimLevel, bool success)
        {
            // Closing before publishing means the pipe is already released even if a subscriber
            // throws during publish.
            PipeFactory.EnsureClose(_clients, Method.OnGetBimLevels);

            PubSub.Instance.Publish(Notification.OnGetBimLevels, bimLevel, success);
        }
        #endregion

        #region DeleteBimLevel
        public void DeleteBimLevel(long companyId, long projectId, long bimLevelId)
        {
            try
            {
                _clients.Add(Method.OnDeleteBimLevel, PipeFactory.CreateBimLevelPipe(this));
                _clients[Method.OnDeleteBimLevel].DeleteLevel(companyId, projectId, bimLevelId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // The requested id is not passed back; a failed delete publishes level id 0, so
                // the payload alone does not show which delete failed.
                OnDeleteLevel(0, false);
            }
        }

        public void OnDeleteLevel(long levelId, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimLevel);

            PubSub.Instance.Publish(Notification.OnDeleteBimLevel, levelId, success);
        }
        #endregion

        #region PostBimLevel
        public void PostBimLevel(long companyId, long projectId, BimLevel bimLevel)
        {
            try
            {
                _clients.Add(Method.OnPostBimLevel, PipeFactory.CreateBimLevelPipe(this));
                _clients[Method.OnPostBimLevel].PostBimLevel(companyId, projectId, bimLevel);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // A failed post publishes a null level with false, so handlers must check for null
                // before reading it.
                OnPostBimLevel(null, false);
            }
        }

        public void OnPostBimLevel(BimLevel bimLevel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimLevel);

            PubSub.Instance.Publish(Notification.OnPostBimLevel, bimLevel, success);
        }
        #endregion

        #region PatchBimLevel
        public void PatchBimLevel(long companyId, long projectId, BimLevel bimLevel)
        {
            try
            {
                _clients.Add(Method.OnPatchBimLevel, PipeFactory.CreateBimLevelPipe(this));
                _clients[Method.OnPatchBimLevel].PatchBimLevel(companyId, projectId, bimLevel);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // As with post, a failed patch publishes null rather than the level that was sent.
                OnPatchBimLevel(null, false);
            }
        }

        public void OnPatchBimLevel(BimLevel bimLevel, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPatchBimLevel);

            PubSub.Instance.Publish(Notification.OnPatchBimLevel, bimLevel, success);
        }
        #endregion

        #region BatchBimLevelUpload
        public void PostBimLevelBatch(long companyId, long projectId, BimLevel[] bimLevels)
        {
            try
            {
                _clients.Add(Method.OnPostBimLevels, PipeFactory.CreateBimLevelPipe(this));
                _clients[Method.OnPostBimLevels].PostBimLevels(companyId, projectId, bimLevels);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Both the levels and errors arrays are null on a local failure, unlike the empty
                // array used by GetBimLevels.
                OnPostBimLevels(null, null, false);
            }
        }

        public void OnPostBimLevels(BimLevel[] levels, BimLevel[] errors, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimLevels);

            // Subscribers receive levels, errors and the flag in that order.
            PubSub.Instance.Publish(Notification.OnPostBimLevels, levels, errors, success);
        }
        #endregion
    }

}
