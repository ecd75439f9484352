/*
 * Posts a location and fetches a project's locations through the locations service. Each request
 * stores its duplex client under a Method key and starts the call. The matching On… callback
 * passes that key to EnsureClose and publishes the result. A throw while creating the pipe or
 * starting the call is logged, and the request is completed through the same callback with null
 * and success false.
 */
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.LocationsService;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Collections.Generic;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class LocationsMediator : MediatorBase, ILocationsServiceCallback
    {
        private enum Method
        {
            OnGetLocations,
            OnPostLocation,
        }

        private readonly Dictionary<Method, LocationsServiceClient> _clients = new Dictionary<Method, LocationsServiceClient>();

        /// <summary>
        /// Sends a new location. The created location returns through OnPostLocation.
        /// </summary>
        public void PostLocation(long companyId, long projectId, VeldalinLocationPost location)
        {
            try
            {
                _clients.Add(Method.OnPostLocation, PipeFactory.CreateLocationsPipe(this));
                _clients[Method.OnPostLocation].PostLocation(companyId, projectId, location);
            }
            catch (Exception e)
            {
                HandleException(e);
                // A failed post completes through its own callback, which frees the PostLocation key.
                OnPostLocation(null, false);
            }
        }

        public void OnPostLocation(VeldalinLocation location, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostLocation);

            PubSub.Instance.Publish(Notification.OnPostLocation, location, success);
        }

        /// <summary>
        /// Fetches every location of a project. They arrive through OnGetLocations, and subscribers
        /// receive a null array if the request fails.
        /// </summary>
        public void GetLocations(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetLocations, PipeFactory.CreateLocationsPipe(this));
                _clients[Method.OnGetLocations].GetLocations(companyId, projectId);
            }
            catch (Exception e)
            {
                HandleException(e);
                OnGetLocations(null, false);
            }
        }

        public void OnGetLocations(VeldalinLocation[] locations, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetLocations);

            PubSub.Instance.Publish(Notification.OnGetLocations, locations, success);
        }
    }
}
