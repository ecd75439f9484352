/*
 * Posts single BIM plans or plan batches and deletes plans over a service pipe, republishing each
 * reply as a PubSub notification. Each request stores its pipe in _clients under the enum key of
 * its callback, and that callback closes the pipe before publishing. Local failures are logged and
 * passed to the same callback with success false.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.BimPlansService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Object to perform operations related to a Bim Plan sent between the client and the wcf service
    /// </summary>
    internal class BimPlansMediator : MediatorBase, IBimPlansServiceCallback
    {
        private enum Method
        {
            OnPostBimPlan,
            OnPostBimPlans,
            OnDeleteBimPlan,
        }

        /// <summary>
        /// Holds at most one pending pipe per operation; a duplicate key makes Add throw, and the
        /// request is reported as failed.
        /// </summary>
        private readonly Dictionary<Method, BimPlansServiceClient> _clients = new Dictionary<Method, BimPlansServiceClient>();

        public void PostBimPlan(long companyId, long projectId, BimPlan bimPlan)
        {
            try
            {
                _clients.Add(Method.OnPostBimPlan, PipeFactory.CreateBimPlanPipe(this));
                _clients[Method.OnPostBimPlan].PostBimPlan(companyId, projectId, bimPlan);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // A failed single post publishes a null plan, while a failed batch publishes empty
                // arrays.
                OnPostBimPlan(null, false);
            }
        }

        public void PostBimPlans(long companyId, long projectId, BimPlan[] bimPlan)
        {
            try
            {
                _clients.Add(Method.OnPostBimPlans, PipeFactory.CreateBimPlanPipe(this));
                // The batch goes through the service's PostBimPlanBatch, and its pipe is stored
                // under the key that OnPostBimPlans closes.
                _clients[Method.OnPostBimPlans].PostBimPlanBatch(companyId, projectId, bimPlan);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                OnPostBimPlans(Array.Empty<BimPlan>(), Array.Empty<BimPlan>(), false);
            }
        }

        public void DeleteBimPlan(long companyId, long projectId, long bimPlanId)
        {
            try
            {
                _clients.Add(Method.OnDeleteBimPlan, PipeFactory.CreateBimPlanPipe(this));
                _clients[Method.OnDeleteBimPlan].DeleteBimPlan(companyId, projectId, bimPlanId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // The requested bimPlanId is not echoed; a failed delete publishes id 0.
                OnDeletePlan(0, false);
            }
        }

        public void OnDeletePlan(long bimPlanId, bool success)
        {
            // Guarded lookup: the pipe may never have been added because
            // creation failed.
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimPlan);

            PubSub.Instance.Publish(Notification.OnDeleteBimPlan, bimPlanId, success);
        }

        public void OnPostBimPlan(BimPlan bimplan, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimPlan);

            PubSub.Instance.Publish(Notification.OnPostBimPlan, bimplan, success);
        }

        public void OnPostBimPlans(BimPlan[] plans, BimPlan[] errors, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostBimPlans);

            // Subscribers receive plans, errors and the flag in that order.
            PubSub.Instance.Publish(Notification.OnPostBimPlans, plans, errors, success);
        }
    }
}
