/*
 * Checks for a stored token file and refreshes the OAuth token through callback pipes keyed by
 * Method in _clients. The file check reports its result through PubSub. The refresh is turned into
 * a Task instead: AutoTokenRefresh creates a TaskCompletionSource, and OnRefresh completes it with
 * the token the service sends back.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.OAuthService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class OAuthMediator : MediatorBase, IOAuthServiceCallback
    {
        /// <summary>
        /// Replaced on every AutoTokenRefresh call, so OnRefresh completes only the task from the
        /// latest refresh.
        /// </summary>
        private TaskCompletionSource<VeldalinOAuthToken> _taskCompletionSource;

        private enum Method
        {
            OnCheckTokenFileExists,
            OnRefresh
        }

        private readonly Dictionary<Method, OAuthServiceClient> _clients = new
            Dictionary<Method, OAuthServiceClient>();

        public void CheckTokenFileExists()
        {
            try
            {
                _clients.Add(Method.OnCheckTokenFileExists, PipeFactory.CreateOAuthPipe(this));
                _clients[Method.OnCheckTokenFileExists].CheckTokenFileExists();
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnCheckTokenFileExists(false);
            }
        }

        public void OnCheckTokenFileExists(bool exists)
        {
            // shut down pipe
            PipeFactory.EnsureClose(_clients, Method.OnCheckTokenFileExists);

            // publish
            PubSub.Instance.Publish(Notification.OnCheckTokenFileExists, exists);
        }

        public Task<VeldalinOAuthToken> AutoTokenRefresh()
        {
            _taskCompletionSource = new TaskCompletionSource<VeldalinOAuthToken>();
            try
            {
                _clients.Add(Method.OnRefresh, PipeFactory.CreateOAuthPipe(this));
                _clients[Method.OnRefresh].AutoTokenRefresh();
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // When the request cannot be sent, the task is completed synchronously with a null
                // token before it is returned.
                OnRefresh(null, false);
            }
            return _taskCompletionSource.Task;
        }

        public void OnRefresh(VeldalinOAuthToken token, bool success)
        {
            // shut down pipe
            PipeFactory.EnsureClose(_clients, Method.OnRefresh);
            // Only the token reaches the task and the success flag is dropped, so the local
            // failure path shows up as null. TrySetResult ignores a second completion instead of
            // throwing.
            _taskCompletionSource.TrySetResult(token);
        }

        public void OnAccess(VeldalinOAuthToken token, bool success)
        {
        }

        public void OnLogout(VeldalinOAuthToken token, bool success)
        {
        }
    }
}
