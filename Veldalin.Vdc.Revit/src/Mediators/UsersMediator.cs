/*
 * Fetches the current user from the user service over a duplex pipe and publishes the result as
 * OnGetUser. The result comes either from the service callback or from a failure, which passes
 * null and false. GetUser starts at most one request at a time: while a client is stored under its
 * key, further calls return without sending or publishing.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.UserService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class UsersMediator : MediatorBase, IUserServiceCallback
    {
        private enum Method
        {
            OnGetUser,
        }

        private readonly Dictionary<Method, UserServiceClient> _clients = new Dictionary<Method, UserServiceClient>();

        #region GetUser

        public void GetUser()
        {
            try
            {
                if (_clients.ContainsKey(Method.OnGetUser))
                {
                    // A request is already pending; its callback publishes the result.
                    return;
                }
                _clients.Add(Method.OnGetUser, PipeFactory.CreateUserPipe(this));
                // The user service call is made with a null argument.
                _clients[Method.OnGetUser].GetUser(null);
            }
            catch (Exception e)
            {
                HandleException(e);
                // On failure, subscribers receive a null user with success false.
                OnGetUser(null, false);
            }
        }

        public void OnGetUser(VeldalinUser user, bool success)
        {
            // The client is absent if CreateUserPipe failed before it was stored.
            PipeFactory.EnsureClose(_clients, Method.OnGetUser);

            PubSub.Instance.Publish(Notification.OnGetUser, user, success);
        }
        #endregion
    }
}
