/*
 * Requests companies, a single company or a company's trades through a callback pipe, keeping one
 * pending client per operation in _clients keyed by Method. Each callback closes its own client
 * and republishes the reply on PubSub with the matching Notification. Only GetCompanies checks for
 * a pending request before sending. The other two rely on Dictionary.Add, whose duplicate-key
 * exception is caught, logged and reported through the callback as a failed reply.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.CompaniesService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class CompaniesMediator : MediatorBase, ICompanyServiceCallback
    {
        /// <summary>
        /// All the state represented by the mediator
        /// </summary>
        private enum Method
        {
            OnGetCompanies,
            OnGetCompany,
            OnGetTrades
        }

        private readonly Dictionary<Method, CompanyServiceClient> _clients = new
            Dictionary<Method, CompanyServiceClient>();

        public void GetCompanies()
        {
            try
            {
                // A second GetCompanies while one is pending is not sent again; the pending reply
                // is published to all subscribers.
                if (_clients.ContainsKey(Method.OnGetCompanies))
                    return;
                // The service delivers the reply to OnGetCompanies through this callback object,
                // and the entry stays in _clients until then, which is what the check above relies
                // on.
                _clients.Add(Method.OnGetCompanies, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetCompanies].GetCompanies();
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Failure publishes null companies with success false, so subscribers must handle
                // a null array.
                OnGetCompanies(null, false);
            }
        }

        /// <summary>
        /// Received companies from service
        /// </summary>
        /// <param name="companies"></param>
        /// <param name="success"></param>
        public void OnGetCompanies(VeldalinCompany[] companies, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetCompanies);
            PubSub.Instance.Publish(Notification.OnGetCompanies, companies, success);
        }

        public void GetCompany(long companyId)
        {
            try
            {
                // A second GetCompany while one is pending makes Add throw, and the catch reports
                // that call as failed.
                _clients.Add(Method.OnGetCompany, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetCompany].GetCompany(companyId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnGetCompany(null, false);
            }
        }

        /// <summary>
        /// Received company from service
        /// </summary>
        /// <param name="company"></param>
        /// <param name="success"></param>
        public void OnGetCompany(VeldalinCompany company, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetCompany);
            PubSub.Instance.Publish(Notification.OnGetCompany, company, success);
        }

        public void GetTrades(long companyId)
        {
            try
            {
                _clients.Add(Method.OnGetTrades, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetTrades].GetTrades(companyId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Unlike the company calls, a failed trades request publishes an empty array
                // rather than null.
                OnGetTrades(Array.Empty<VeldalinTrade>(), false);
            }
        }

        /// <summary>
        /// Received trades
        /// </summary>
        /// <param name="trades"></param>
        /// <param name="success"></param>
        public void OnGetTrades(VeldalinTrade[] trades, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetTrades);
            PubSub.Instance.Publish(Notification.OnGetTrades, trades, success);
        }
    }
}
