/*
 * Forwards BIM viewpoint requests to a viewpoints service over pipes and republishes each result
 * through PubSub. Every request method registers a new pipe in _clients under its own Method key,
 * creates it with this mediator as the callback object, and then starts the service call. The
 * matching On* method later hands that key to PipeFactory.EnsureClose and publishes the result and
 * success flag. The post and association requests can also record caller types in _callers, which
 * the callback publishes with the result and then drops. Only one request of each kind can be
 * registered at a time, since a second Add under the same key throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.BimViewpointsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class BimViewpointsMediator : MediatorBase, IBimViewpointsServiceCallback
    {
        /// <summary>
        /// Starts the viewpoint request for a model revision; results arrive through
        /// OnGetBimModelRevisionViewpoints, not through a return value.
        /// </summary>
        public void GetBimModelRevisionViewpoints(long companyId, long projectId, long bimModelRevisionId)
        {
            try
            {
                // Add throws when a request of this kind is still registered, and pipe creation
                // can throw too; both go to the catch.
                _clients.Add(Method.OnGetBimModelRevisionViewpoints, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnGetBimModelRevisionViewpoints].GetBimModelRevisionViewpoints(companyId, projectId, bimModelRevisionId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Failure is reported through the same callback with an empty array rather than
                // null, so listeners see the same notification shape either way.
                OnGetBimModelRevisionViewpoints(Array.Empty<BimModelRevisionViewpoint>(), false);
            }
        }

        /// <summary>
        /// Runs both for service replies and for local failures, and closes the pipe before
        /// subscribers are notified.
        /// </summary>
        public void OnGetBimModelRevisionViewpoints(BimModelRevisionViewpoint[] bimModelRevisionViewpoints, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetBimModelRevisionViewpoints);
            PubSub.Instance.Publish(Notification.OnGetBimModelRevisionViewpoints, bimModelRevisionViewpoints, success);
        }

        public void PostBimViewpoint(long companyId, long projectId, BimViewpoint bimViewpoint, params Type[] callerTypes)
        {
            try
            {
                // A params array is empty, not null, when no caller types are passed, so both
                // checks are needed to store only a real list.
                if (callerTypes != null && callerTypes.Any())
                {
                    // Stored before the pipe is created, so a failure in the following lines is
                    // still published with these caller types.
                    _callers.Add(Method.OnPostBimViewpoint, callerTypes);
                }
                _clients.Add(Method.OnPostBimViewpoint, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnPostBimViewpoint].PostBimViewpoint(companyId, projectId, bimViewpoint);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnPostBimViewpoint(null, false);
            }
        }

        public void OnPostBimViewpoint(BimViewpoint bimViewpoint, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimViewpoint);
            if (_callers.ContainsKey(Method.OnPostBimViewpoint))
            {
                // The caller types go out as an extra argument ahead of the viewpoint, letting
                // subscribers tell which requester the reply belongs to.
                PubSub.Instance.Publish(Notification.OnPostBimViewpoint, _callers[Method.OnPostBimViewpoint], bimViewpoint, success);
                // Removing the entry keeps these types off a later reply and frees the key for the
                // next _callers.Add, which would otherwise throw.
                _callers.Remove(Method.OnPostBimViewpoint);
            }
            else
            {
                // With no recorded callers, the notification carries only the viewpoint and the
                // success flag.
                PubSub.Instance.Publish(Notification.OnPostBimViewpoint, bimViewpoint, success);
            }
        }

        /// <summary>
        /// Additively create a list of BIM viewpoints for this project based on the parameters provided.
        /// </summary>
        /// <param name="companyId">Veldalin ID of the user's company</param>
        /// <param name="projectId">Veldalin ID of the project to which the user made the request</param>
        /// <param name="bimViewpoints">An array of BimViewpoints to be created.</param>
        public void PostBimViewpoints(long companyId, long projectId, BimViewpoint[] bimViewpoints)
        {
            try
            {
                _clients.Add(Method.OnPostBimViewpoints, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnPostBimViewpoints].PostBimViewpoints(companyId, projectId, bimViewpoints);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Failure here publishes a null array, unlike the empty array used by
                // GetBimModelRevisionViewpoints.
                OnPostBimViewpoints(bimViewpoints: null, success: false);
            }
        }

        public void OnPostBimViewpoints(BimViewpoint[] bimViewpoints, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimViewpoints);
            PubSub.Instance.Publish(Notification.OnPostBimViewpoints, bimViewpoints, success);
        }

        public void PostBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, VeldalinItem veldalinItem, params Type[] callerTypes)
        {
            try
            {
                if (callerTypes != null && callerTypes.Any())
                {
                    _callers.Add(Method.OnPostBimViewpointAssociation, callerTypes);
                }
                _clients.Add(Method.OnPostBimViewpointAssociation, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnPostBimViewpointAssociation].PostBimViewpointAssociation(companyId, projectId, bimViewpointId, veldalinItem);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // The association callback carries no payload, so failure passes only the flag.
                OnPostBimViewpointAssociation(success: false);
            }
        }

        /// <summary>
        /// Publishes with or without the recorded caller types and then drops them, in the same
        /// pattern as OnPostBimViewpoint.
        /// </summary>
        public void OnPostBimViewpointAssociation(bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimViewpointAssociation);
            if (_callers.ContainsKey(Method.OnPostBimViewpointAssociation))
            {
                PubSub.Instance.Publish(Notification.OnPostBimViewpointAssociation, _callers[Method.OnPostBimViewpointAssociation], success);
                _callers.Remove(Method.OnPostBimViewpointAssociation);
            }
            else
            {
                PubSub.Instance.Publish(Notification.OnPostBimViewpointAssociation, success);
            }
        }

        /// <summary>
        /// Additively creates a list of BIM model revision viewpoint associations based on the parameters provided.
        /// </summary>
        /// <param name="companyId">Veldalin ID of the user's company</param>
        /// <param name="projectId">Veldalin ID of the project to which the user made the request</param>
        /// <param name="bimModelRevisionViewpointAssociations">An array of BimModelRevisionViewpointAssociation objects to be created.</param>
        public void PostBimModelRevisionViewpointsAssociation(long companyId, long projectId, BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations, params Type[] callerTypes)
        {
            try
            {
                if (callerTypes != null && callerTypes.Any())
                {
                    _callers.Add(Method.OnPostBimModelRevisionViewpointsAssociation, callerTypes);
                }
                _clients.Add(Method.OnPostBimModelRevisionViewpointsAssociation, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnPostBimModelRevisionViewpointsAssociation].PostBimModelRevisionViewpointsAssociation(companyId, projectId, bimModelRevisionViewpointAssociations);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // This empty array is never published: the callback sends only the caller types
                // and the success flag.
                OnPostBimModelRevisionViewpointsAssociation(Array.Empty<BimModelRevisionViewpointAssociation>(), success: false);
            }
        }

        public void OnPostBimModelRevisionViewpointsAssociation(BimModelRevisionViewpointAssociation[] bimModelRevisionViewpointAssociations, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModelRevisionViewpointsAssociation);
            if (_callers.ContainsKey(Method.OnPostBimModelRevisionViewpointsAssociation))
            {
                PubSub.Instance.Publish(Notification.OnPostBimModelRevisionViewpointsAssociation, _callers[Method.OnPostBimModelRevisionViewpointsAssociation], success);
                _callers.Remove(Method.OnPostBimModelRevisionViewpointsAssociation);
            }
            else
            {
                PubSub.Instance.Publish(Notification.OnPostBimModelRevisionViewpointsAssociation, success);
            }
        }

        public void DeleteBimViewpointAssociation(long companyId, long projectId, long bimViewpointId, VeldalinItem veldalinItem, params Type[] callerTypes)
        {
            try
            {
                if (callerTypes != null && callerTypes.Any())
                {
                    _callers.Add(Method.OnDeleteBimViewpointAssociation, callerTypes);
                }
                _clients.Add(Method.OnDeleteBimViewpointAssociation, PipeFactory.CreateBimViewpointsPipe(this));
                _clients[Method.OnDeleteBimViewpointAssociation].DeleteBimViewpointAssociation(companyId, projectId, bimViewpointId, veldalinItem);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Failure hands back the item the caller passed in, so subscribers can match it to
                // the association they tried to delete.
                OnDeleteBimViewpointAssociation(veldalinItem, success: false);
            }
        }

        public void OnDeleteBimViewpointAssociation(VeldalinItem veldalinItem, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimViewpointAssociation);
            if (_callers.ContainsKey(Method.OnDeleteBimViewpointAssociation))
            {
                PubSub.Instance.Publish(Notification.OnDeleteBimViewpointAssociation, _callers[Method.OnDeleteBimViewpointAssociation], veldalinItem, success);
                _callers.Remove(Method.OnDeleteBimViewpointAssociation);
            }
            else
            {
                PubSub.Instance.Publish(Notification.OnDeleteBimViewpointAssociation, veldalinItem, success);
            }
        }

        /// <summary>
        /// One open pipe per kind of request, keyed by the Method that names its callback.
        /// </summary>
        private readonly Dictionary<Method, BimViewpointsServiceClient> _clients = new();
        /// <summary>
        /// Caller types recorded per request kind; an entry exists only when a request method got a
        /// non-empty callerTypes list.
        /// </summary>
        private readonly Dictionary<Method, Type[]> _callers = new();
        /// <summary>
        /// Each value names a callback method, pairing a request with the entry its callback
        /// closes.
        /// </summary>
        private enum Method
        {
            OnGetBimModelRevisionViewpoints,
            OnPostBimViewpoint,
            OnPostBimViewpoints,
            OnPostBimViewpointAssociation,
            OnPostBimModelRevisionViewpointsAssociation,
            OnDeleteBimViewpointAssociation
        }
    }
}
