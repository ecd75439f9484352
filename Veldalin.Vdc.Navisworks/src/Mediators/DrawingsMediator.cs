/*
 * Requests drawings for a drawing area, or the list of drawing areas, from a service over pipes
 * and republishes each reply through PubSub. Each request refuses to start while one of its kind
 * is pending and otherwise registers a pipe under its Method key. Its callback closes that pipe
 * and publishes the result.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.DrawingsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class DrawingsMediator : MediatorBase, IDrawingsServiceCallback
    {
        public void GetDrawings(long companyId, long projectId, long drawingAreaId)
        {
            try
            {
                // A second call while a drawings request is pending is turned into a
                // published failure.
                if (_clients.ContainsKey(Method.OnGetDrawings))
                {
                    // The two false values are the success flag and areaEnable, matching the
                    // three-value shape OnGetDrawings publishes.
                    PubSub.Instance.Publish(Notification.OnGetDrawings, Array.Empty<VeldalinDrawing>(), false, false);
                    return;
                }
                _clients.Add(Method.OnGetDrawings, PipeFactory.CreateDrawingsPipe(this));
                _clients[Method.OnGetDrawings].GetDrawings(companyId, projectId, drawingAreaId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Failures from pipe creation or the service call go through the callback, with
                // areaEnable also false.
                OnGetDrawings(Array.Empty<VeldalinDrawing>(), false, false);
            }
        }

        public void GetDrawingAreas(long companyId, long projectId)
        {
            try
            {
                // Guarded independently of GetDrawings, so areas and drawings can be fetched at
                // the same time.
                if (_clients.ContainsKey(Method.OnGetDrawingAreas))
                {
                    PubSub.Instance.Publish(Notification.OnGetDrawingAreas, Array.Empty<VeldalinDrawingArea>(), false);
                    return;
                }
                _clients.Add(Method.OnGetDrawingAreas, PipeFactory.CreateDrawingsPipe(this));
                _clients[Method.OnGetDrawingAreas].GetDrawingAreas(companyId, projectId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnGetDrawingAreas(Array.Empty<VeldalinDrawingArea>(), false);
            }
        }

        /// <summary>
        /// areaEnable comes from the service reply and is passed on to subscribers unchanged.
        /// </summary>
        public void OnGetDrawings(VeldalinDrawing[] drawings, bool success, bool areaEnable)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetDrawings);
            PubSub.Instance.Publish(Notification.OnGetDrawings, drawings, success, areaEnable);
        }

        public void OnGetDrawingAreas(VeldalinDrawingArea[] areas, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetDrawingAreas);
            PubSub.Instance.Publish(Notification.OnGetDrawingAreas, areas, success);
        }

        /// <summary>
        /// One pending pipe per request kind; the ContainsKey guards read this before each Add.
        /// </summary>
        private readonly Dictionary<Method, DrawingsServiceClient> _clients = new();
        private enum Method
        {
            OnGetDrawings,
            OnGetDrawingAreas
        }
    }
}
