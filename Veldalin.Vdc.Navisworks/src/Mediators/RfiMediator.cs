/*
 * Runs RFI requests over service pipes: reading the managers, one RFI or a project's RFIs, and
 * creating an RFI. Each request method stores its client under its own key. The service answers
 * through the matching callback, which closes that client and publishes the result with a success
 * flag on the PubSub bus. Creating an RFI also shows a loading footer, which the callback replaces
 * with a timed success message. A request that throws calls its callback directly with success
 * false, so subscribers also learn of requests that never reached the service.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.RfiService;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class RfiMediator : MediatorBase, IRfiServiceCallback
    {
        private enum Method { OnCreateRfi, OnGetRfi, OnGetRfis, OnGetRfiManagers }
        /// <summary>
        /// One client per request kind. Dictionary.Add throws if a request of the same kind is
        /// still stored, and the catch turns that into a failed result.
        /// </summary>
        private readonly Dictionary<Method, RfiServiceClient> _clients = new Dictionary<Method, RfiServiceClient>();
        private readonly FooterItemViewModel _creating;
        private readonly FooterItemViewModel _created;

        public RfiMediator()
        {
            _creating = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = Utilities.Properties.Resources.CreatingNewRFI + "..." };
            // Timeout is set only on the success message; OnPostRfi removes the loading message
            // itself.
            _created = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = Utilities.Properties.Resources.RFICreatedSuccessfully, Timeout = true };
        }

        public void GetRfiManagers(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetRfiManagers, PipeFactory.CreateRfiPipe(this));
                _clients[Method.OnGetRfiManagers].GetRfiManagers(companyId, projectId);
            }
            catch (System.Exception e)
            {
                LogMediatorException(e);
                // This failure passes null users, while GetRfis passes an empty array, so
                // subscribers for managers must handle null.
                OnGetRfiManagers(null, false);
            }
        }

        public void OnGetRfiManagers(VeldalinRfiUser[] users, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetRfiManagers);
            PubSub.Instance.Publish(Notification.OnGetRfiManagers, users, success);
        }

        public void PostRfi(long companyId, long projectId, VeldalinRfi rfi)
        {
            try
            {
                // The loading footer goes up before the pipe is made, so OnPostRfi removes it on
                // the failure path too.
                PubSub.Instance.Publish(Notification.MessageAdd, _creating);

                _clients.Add(Method.OnCreateRfi, PipeFactory.CreateRfiPipe(this));
                _clients[Method.OnCreateRfi].PostRfi(companyId, projectId, rfi);
            }
            catch (System.Exception e)
            {
                LogMediatorException(e);
                // On failure the RFI that was to be posted is echoed back with success false.
                OnPostRfi(rfi, false);
            }
        }

        public void OnPostRfi(VeldalinRfi rfi, bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _creating);

            // The success footer appears only on success; the result is published in every case.
            if (success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _created);
            }

            PipeFactory.EnsureClose(_clients, Method.OnCreateRfi);
            PubSub.Instance.Publish(Notification.OnPostRfi, rfi, success);
        }

        public void GetRfi(long companyId, long projectId, long rfiId)
        {
            try
            {
                _clients.Add(Method.OnGetRfi, PipeFactory.CreateRfiPipe(this));
                _clients[Method.OnGetRfi].GetRfi(companyId, projectId, rfiId);
            }
            catch (System.Exception e)
            {
                LogMediatorException(e);
                OnGetRfi(null, false);
            }
        }

        public void OnGetRfi(VeldalinRfi rfi, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetRfi);
            PubSub.Instance.Publish(Notification.OnGetRfi, rfi, success);
        }

        public void OnGetRfis(VeldalinRfi[] rfis, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetRfis);
            PubSub.Instance.Publish(Notification.OnGetRfis, rfis, success);
        }

        public void GetRfis(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetRfis, PipeFactory.CreateRfiPipe(this));
                 _clients[Method.OnGetRfis].GetRfis(companyId, projectId);
            }
            catch (System.Exception e)
            {
                LogMediatorException(e);
                OnGetRfis(System.Array.Empty<VeldalinRfi>(), false);
            }
        }
    }
}
