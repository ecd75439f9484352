/*
 * Fetches the current user over the user-service pipe and publishes the result on the PubSub bus.
 * GetUser keeps at most one request open under a single key. The service answers through
 * OnGetUser, which closes that client and publishes the user with a success flag.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.UserService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class UsersMediator : MediatorBase, IUserServiceCallback
    {
        private enum Method { OnGetUser }
        private readonly Dictionary<Method, UserServiceClient> _clients = new Dictionary<Method, UserServiceClient>();

        public void GetUser(long? companyId)
        {
            try
            {
                if (_clients.ContainsKey(Method.OnGetUser))
                {
                    // A request is already pending; its callback publishes the result.
                    return;
                }
                _clients.Add(Method.OnGetUser, PipeFactory.CreateUserPipe(this));
                _clients[Method.OnGetUser].GetUser(companyId);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // On failure a null user is published with success false.
                OnGetUser(null, false);
            }
        }

        public void OnGetUser(VeldalinUser user, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetUser);
            PubSub.Instance.Publish(Notification.OnGetUser, user, success);
        }
    }
}
