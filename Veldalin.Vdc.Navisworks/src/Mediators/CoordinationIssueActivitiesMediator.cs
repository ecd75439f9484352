/*
 * Requests activity feeds from a service over pipes and republishes each reply through PubSub: one
 * coordination issue's feed, a whole project's feed, or a selection of activities. Each request
 * method first checks _clients, and if a request of its kind is still open, it publishes an
 * immediate failure with an empty array and returns. Otherwise it registers a new pipe under its
 * Method key and calls the service. The matching callback then closes the pipe under that key and
 * publishes the activities.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.CoordinationIssueActivitiesService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class CoordinationIssueActivitiesMediator : MediatorBase, ICoordinationIssuesActivitiesServiceCallback
    {
        public void GetIssueFeed(long companyId, long projectId, long coordinationIssueId)
        {
            try
            {
                // A second request while an issue feed request is still open is turned into a
                // published failure, and the open request keeps its pipe.
                if (_clients.ContainsKey(Method.OnGetIssueFeed))
                {
                    PubSub.Instance.Publish(Notification.OnGetIssueFeed, Array.Empty<VeldalinActivity>(), false);
                    return;
                }
                _clients.Add(Method.OnGetIssueFeed, PipeFactory.CreateCoordinationIssueActivitiesPipe(this));
                _clients[Method.OnGetIssueFeed].GetIssueFeed(companyId, projectId, coordinationIssueId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // The guard above already rules out a duplicate key, so this catch handles
                // failures from pipe creation or the service call.
                OnGetIssueFeed(Array.Empty<VeldalinActivity>(), false);
            }
        }

        /// <summary>
        /// Shared by the service reply and by the local failure path in GetIssueFeed.
        /// </summary>
        public void OnGetIssueFeed(VeldalinActivity[] activities, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetIssueFeed);
            PubSub.Instance.Publish(Notification.OnGetIssueFeed, activities, success);
        }

        public void GetProjectFeed(long companyId, long projectId)
        {
            try
            {
                // Same one-pending-request guard as the issue feed but under its own key, so issue
                // and project feeds can run at once.
                if (_clients.ContainsKey(Method.OnGetProjectFeed))
                {
                    PubSub.Instance.Publish(Notification.OnGetProjectFeed, Array.Empty<VeldalinActivity>(), false);
                    return;
                }
                _clients.Add(Method.OnGetProjectFeed, PipeFactory.CreateCoordinationIssueActivitiesPipe(this));
                _clients[Method.OnGetProjectFeed].GetProjectFeed(companyId, projectId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnGetProjectFeed(Array.Empty<VeldalinActivity>(), false);
            }
        }

        public void OnGetProjectFeed(VeldalinActivity[] activities, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetProjectFeed);
            PubSub.Instance.Publish(Notification.OnGetProjectFeed, activities, success);
        }

        /// <summary>
        /// Sends the selection request; the OnSelectFeed overload that takes activities and a flag
        /// is the callback.
        /// </summary>
        public void OnSelectFeed(long companyId, long projectId, long[] activityIds, long coordinationIssueId)
        {
            try
            {
                if (_clients.ContainsKey(Method.OnSelectFeed))
                {
                    PubSub.Instance.Publish(Notification.OnSelectFeed, Array.Empty<VeldalinActivity>(), false);
                    return;
                }
                _clients.Add(Method.OnSelectFeed, PipeFactory.CreateCoordinationIssueActivitiesPipe(this));
                _clients[Method.OnSelectFeed].SelectFeed(companyId, projectId, activityIds, coordinationIssueId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnSelectFeed(Array.Empty<VeldalinActivity>(), false);
            }
        }

        /// <summary>
        /// Chosen over the request overload by its argument types, both when the service replies
        /// and from the catch above.
        /// </summary>
        public void OnSelectFeed(VeldalinActivity[] activities, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnSelectFeed);
            PubSub.Instance.Publish(Notification.OnSelectFeed, activities, success);
        }

        /// <summary>
        /// Holds at most one open pipe per feed kind, which is what the guards check.
        /// </summary>
        private readonly Dictionary<Method, CoordinationIssuesActivitiesServiceClient> _clients = new();
        private enum Method
        {
            OnGetIssueFeed,
            OnGetProjectFeed,
            OnSelectFeed
        }
    }
}
