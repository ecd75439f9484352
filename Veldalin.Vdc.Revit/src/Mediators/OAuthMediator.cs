/*
 * Asks the OAuth service whether a token file exists and publishes the answer as
 * OnCheckTokenFileExists. It uses the same store, call and callback pattern as the other
 * mediators, with a single Method key. The access, refresh and logout callbacks required by
 * IOAuthServiceCallback have empty bodies, so those results are not published.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.OAuthService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class OAuthMediator : MediatorBase, IOAuthServiceCallback
    {
        private enum Method
        {
            OnCheckTokenFileExists,
        }

        private readonly Dictionary<Method, OAuthServiceClient> _clients = new Dictionary<Method, OAuthServiceClient>();

        #region CheckTokenFileExists

        public void CheckTokenFileExists()
        {
            try
            {
                _clients.Add(Method.OnCheckTokenFileExists, PipeFactory.CreateOAuthPipe(this));
                _clients[Method.OnCheckTokenFileExists].CheckTokenFileExists();
            }
            catch (Exception e)
            {
                HandleException(e);
                // Failure is published as false, the same value as an existing check that found no
                // file.
                OnCheckTokenFileExists(false);
            }
        }

        public void OnCheckTokenFileExists(bool exists)
        {
            PipeFactory.EnsureClose(_clients, Method.OnCheckTokenFileExists);

            PubSub.Instance.Publish(Notification.OnCheckTokenFileExists, exists);
        }

        #endregion

        /// <summary>
        /// Empty. An access result delivered here goes nowhere.
        /// </summary>
        public void OnAccess(VeldalinOAuthToken token, bool success)
        {
        }

        public void OnRefresh(VeldalinOAuthToken token, bool success)
        {
        }

        public void OnLogout(VeldalinOAuthToken token, bool success)
        {
        }
    }
}
