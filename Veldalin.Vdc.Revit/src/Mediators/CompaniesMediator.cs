/*
 * Requests companies, a single company and trades from the company service over duplex pipes. Each
 * request completes through the matching On… callback, which closes the stored client through
 * EnsureClose and publishes the result. Only GetCompanies checks for a pending request and returns
 * early. The other two call Dictionary.Add, which throws on a duplicate key, so a repeat call
 * lands in their catch path. Failures pass null to the callback, not an empty array.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.CompanyService;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class CompaniesMediator : MediatorBase, ICompanyServiceCallback
    {
        private enum Method
        {
            OnGetCompanies,
            OnGetCompany,
            OnGetTrades,
        }

        private readonly Dictionary<Method, CompanyServiceClient> _clients = new Dictionary<Method, CompanyServiceClient>();

        #region GetCompanies

        public void GetCompanies()
        {
            try
            {
                // While a companies request is pending, a repeat call sends nothing and publishes
                // nothing. The pending request's callback later answers every subscriber.
                if (_clients.ContainsKey(Method.OnGetCompanies))
                {
                    return;
                }
                _clients.Add(Method.OnGetCompanies, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetCompanies].GetCompanies();
            }
            catch (Exception e)
            {
                HandleException(e);
                // Subscribers to OnGetCompanies receive a null array on failure.
                OnGetCompanies(null, false);
            }
        }

        public void OnGetCompanies(VeldalinCompany[] companies, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetCompanies);

            PubSub.Instance.Publish(Notification.OnGetCompanies, companies, success);
        }

        #endregion
        #region GetCompany

        /// <summary>
        /// Asks for one company by id. The company arrives through OnGetCompany, or null with
        /// success false on failure.
        /// </summary>
        public void GetCompany(long companyId)
        {
            try
            {
                _clients.Add(Method.OnGetCompany, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetCompany].GetCompany(companyId);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnGetCompany(null, false);
            }
        }

        public void OnGetCompany(VeldalinCompany company, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetCompany);

            PubSub.Instance.Publish(Notification.OnGetCompany, company, success);
        }

        #endregion

        #region GetTrades

        /// <summary>
        /// Fetches the trades of one company. They arrive through OnGetTrades, or null on failure.
        /// </summary>
        public void GetTrades(long companyId)
        {
            try
            {
                _clients.Add(Method.OnGetTrades, PipeFactory.CreateCompaniesPipe(this));
                _clients[Method.OnGetTrades].GetTrades(companyId);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnGetTrades(null, false);
            }
        }

        public void OnGetTrades(VeldalinTrade[] trades, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetTrades);

            PubSub.Instance.Publish(Notification.OnGetTrades, trades, success);
        }

        #endregion
    }
}
