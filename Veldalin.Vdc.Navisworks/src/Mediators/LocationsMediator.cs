/*
 * Fetches a project's locations over a service pipe and publishes the result on the PubSub bus.
 * GetLocations stores the client under a single key and starts the request. The service answers
 * through OnGetLocations, which closes that client and publishes the locations with a success
 * flag.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.LocationsService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class LocationsMediator : MediatorBase, ILocationsServiceCallback
    {
        private enum Method { OnGetLocations }
        private readonly Dictionary<Method, LocationsServiceClient> _clients = new Dictionary<Method, LocationsServiceClient>();

        public void GetLocations(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetLocations, PipeFactory.CreateLocationsPipe(this));
                _clients[Method.OnGetLocations].GetLocations(companyId,projectId);
            }
            catch (System.Exception e)
            {
                LogMediatorException(e);
                // On any failure, including Add throwing because a request is still stored,
                // subscribers still get an empty result with success false.
                OnGetLocations(System.Array.Empty<VeldalinLocation>(),false);
            }
        }

        public void OnGetLocations(VeldalinLocation[] locations, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetLocations);
            PubSub.Instance.Publish(Notification.OnGetLocations,locations,success);
        }

        public void OnPostLocation(VeldalinLocation location, bool success)
        {
        }
    }
}
