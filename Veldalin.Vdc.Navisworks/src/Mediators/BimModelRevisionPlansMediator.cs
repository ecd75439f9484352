/*
 * Sends BIM model revision plan requests (delete, get by revision, get by level ids and batch
 * post) over a service pipe and republishes each reply through PubSub. Each request stores its
 * pipe in _clients under its callback's enum key, and the matching callback closes that pipe
 * before publishing. A batch post may also record caller types in _callers. The post callback
 * forwards those types with the result and then drops them, so a later post without callers
 * publishes only the success flag. Local failures are logged and sent through the same callbacks
 * with success false.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.BimModelRevisionPlansService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class BimModelRevisionPlansMediator : MediatorBase, IBimModelRevisionPlansServiceCallback
    {
        private enum Method
        {
            OnDeleteModelRevisionPlan,
            OnGetBimModelRevisionPlans,
            OnGetBimModelRevisionPlansById,
            OnPostBimModelRevisionPlans
        }

        private readonly Dictionary<Method, BimModelRevisionPlansServiceClient> _clients =
            new Dictionary<Method, BimModelRevisionPlansServiceClient>();

        /// <summary>
        /// Caller types for an in-flight request, keyed like _clients; only the post operation uses
        /// it, and an entry lasts from the request until its callback.
        /// </summary>
        private readonly Dictionary<Method, Type[]> _callers = new Dictionary<Method, Type[]>();

        #region DeleteBimModelRevisionPlan

        public void DeleteBimModelRevisionPlan(long companyId, long projectId, long bimModelRevisionPlanId)
        {
            try
            {
                // Adding before calling lets the callback find this pipe.
                _clients.Add(Method.OnDeleteModelRevisionPlan, PipeFactory.CreateBimModelRevisionPlansPipe(this));
                _clients[Method.OnDeleteModelRevisionPlan]
                    .DeleteBimModelRevisionPlan(companyId, projectId, bimModelRevisionPlanId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // A local failure echoes the requested plan id with false, so subscribers can tell
                // which delete failed.
                OnDeleteBimModelRevisionPlan(bimModelRevisionPlanId, false);
            }
        }

        public void OnDeleteBimModelRevisionPlan(long bimModelRevisionPlanId, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnDeleteModelRevisionPlan);

            PubSub.Instance.Publish(Notification.OnDeleteBimModelRevisionPlan, bimModelRevisionPlanId, success);
        }

        #endregion

        #region GetBimModelRevisionPlans

        public void GetBimModelRevisionPlans(long companyId, long projectId, long bimModelRevisionId)
        {
            try
            {
                _clients.Add(Method.OnGetBimModelRevisionPlans, PipeFactory.CreateBimModelRevisionPlansPipe(this));
                _clients[Method.OnGetBimModelRevisionPlans]
                    .GetBimModelRevisionPlans(companyId, projectId, bimModelRevisionId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                OnGetBimModelRevisionPlans(Array.Empty<BimModelRevisionPlan>(), false);
            }
        }

        public void OnGetBimModelRevisionPlans(BimModelRevisionPlan[] bimModelRevisionPlans, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetBimModelRevisionPlans);

            PubSub.Instance.Publish(Notification.OnGetBimModelRevisionPlans, bimModelRevisionPlans, success);
        }

        #endregion

        #region GetBimModelRevisionPlansById

        public void GetBimModelRevisionPlansByLevelId(long companyId, long projectId, long[] levelIds)
        {
            try
            {
                _clients.Add(Method.OnGetBimModelRevisionPlansById,
                    PipeFactory.CreateBimModelRevisionPlansPipe(this));
                _clients[Method.OnGetBimModelRevisionPlansById]
                    .GetBimModelRevisionPlansByLevel(companyId, projectId, levelIds);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Failure publishes two empty arrays, plans and ids, rather than echoing the
                // requested levelIds.
                OnGetBimModelRevisionPlansByLevelId(Array.Empty<BimModelRevisionPlan>(), Array.Empty<long>(), false);
            }
        }

        public void OnGetBimModelRevisionPlansByLevelId(BimModelRevisionPlan[] bimModelRevisionPlans,
            long[] ids, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetBimModelRevisionPlansById);

            // The ids array from the callback is published between the plans and the flag.
            PubSub.Instance.Publish(Notification.OnGetBimModelRevisionPlansByLevelId, bimModelRevisionPlans, ids,
                success);
        }

        #endregion

        #region PostBimModelRevisionPlans

        /// <summary>
        /// Because of params, callers may omit the types; callerTypes is then an empty array and
        /// nothing is recorded.
        /// </summary>
        public void PostBimModelRevisionPlans(long companyId, long projectId, BimModelRevisionPlan[] plans,
            params Type[] callerTypes)
        {
            try
            {
                // Both an explicit null and an empty array skip registration, which later selects
                // the success-only notification.
                if (callerTypes != null && callerTypes.Length > 0)
                {
                    _callers.Add(Method.OnPostBimModelRevisionPlans, callerTypes);
                }

                _clients.Add(Method.OnPostBimModelRevisionPlans, PipeFactory.CreateBimModelRevisionPlansPipe(this));
                _clients[Method.OnPostBimModelRevisionPlans]
                    .PostBimModelRevisionPlans(companyId, projectId, plans);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // The submitted plans are passed back unchanged with false, so a subscriber
                // receives the plans that failed.
                OnPostBimModelRevisionPlans(plans, false);
            }
        }

        public void OnPostBimModelRevisionPlans(BimModelRevisionPlan[] plans, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimModelRevisionPlans);

            // Example: a post with typeof(A) publishes (types {A}, plans, success); a post with no
            // types publishes only success, and the plans themselves are not published.
            if (_callers.ContainsKey(Method.OnPostBimModelRevisionPlans))
            {
                PubSub.Instance.Publish(Notification.OnPostBimModelRevisionPlans,
                    _callers[Method.OnPostBimModelRevisionPlans], plans, success);
                // Removed after publishing so the next post starts without stale caller types.
                _callers.Remove(Method.OnPostBimModelRevisionPlans);
            }
            else
            {
                PubSub.Instance.Publish(Notification.OnPostBimModelRevisionPlans, success);
            }
        }

        #endregion
    }
}
