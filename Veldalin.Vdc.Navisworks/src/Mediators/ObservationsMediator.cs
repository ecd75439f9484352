/*
 * Fetches observation assignees and types and posts new observations through a pipe opened for
 * each call and closed in a finally block. Every outcome is both returned as a Result and
 * published on PubSub, so callers can await the value while other subscribers react to the
 * notification. Posting also drives two footer messages: a loading item shown while the request
 * runs, and a timed success item added only when the service reports success.
 */
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Navisworks.ObservationService;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class ObservationsMediator : MediatorBase, IObservationsMediator
    {
        /// <summary>
        /// Built once and reused, so each MessageRemove refers to the same instance that MessageAdd
        /// published.
        /// </summary>
        private readonly FooterItemViewModel _creating;
        private readonly FooterItemViewModel _created;

        public ObservationsMediator()
        {
            _creating = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Load,
                Message = Resources.MovingToObservation + "..."
            };
            _created = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Success,
                Message = Resources.IssueMovedToObservationSucessfully,
                Timeout = true
            };
        }

        public async Task<Result<List<VeldalinObservationAssignee>>> GetObservationAssigneesAsync(
            long companyId, long projectId)
        {
            ObservationServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateObservationsPipe();
                // Awaited without ConfigureAwait(false), so the publish after it resumes on the
                // caller's synchronization context when there is one.
                var result = await pipe.GetObservationAssigneesAsync(companyId, projectId);
                PubSub.Instance.Publish(Notification.OnGetObservationAssignees, result.Data, result.Success);
                return result;
            }
            catch (Exception ex)
            { 
                LogMediatorException(ex);
                // Named arguments publish null data with success false; the method then falls
                // through to return a new empty Result.
                PubSub.Instance.Publish(Notification.OnGetObservationAssignees, a: null, b: false);
            }
            finally { PipeFactory.EnsureClose(pipe); }
            return new Result<List<VeldalinObservationAssignee>>();
        }

        public async Task<Result<List<VeldalinObservationType>>> GetObservationTypesAsync(
            long companyId, long projectId)
        {
            ObservationServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateObservationsPipe();
                var result = await pipe.GetObservationTypesAsync(companyId, projectId);
                PubSub.Instance.Publish(Notification.OnGetObservationTypes, result.Data, result.Success);
                return result;
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                PubSub.Instance.Publish(
                    Notification.OnGetObservationTypes, a: null, b: false);
            }
            finally { PipeFactory.EnsureClose(pipe); }
            return new Result<List<VeldalinObservationType>>();
        }

        public async Task<Result<VeldalinObservation>> PostObservationAsync(
            long companyId, long projectId, VeldalinObservation observation)
        {
            ObservationServiceClient pipe = null;
            try
            {
                // The loading message goes up before the pipe is created, so it shows even if
                // creation throws; the success path and the catch both remove it.
                PubSub.Instance.Publish(Notification.MessageAdd, _creating);

                // get pipe
                pipe = PipeFactory.CreateObservationsPipe();

                // create observation
                var result = await pipe.PostObservationAsync(companyId, projectId, observation);

                // update messaging
                PubSub.Instance.Publish(Notification.MessageRemove, _creating);
                // A failure adds no footer message here; only the OnPostObservation notification
                // reports it.
                if (result.Success)
                {
                    PubSub.Instance.Publish(Notification.MessageAdd, _created);
                }
                PubSub.Instance.Publish(Notification.OnPostObservation, result.Data, result.Success);
                return result;
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);

                // update messaging
                PubSub.Instance.Publish(Notification.MessageRemove, _creating);
                PubSub.Instance.Publish(
                    Notification.OnPostObservation, a: null, b: false);
            }
            finally { PipeFactory.EnsureClose(pipe); }
            // Reached only after the catch block, since the try path returns the service result.
            return new Result<VeldalinObservation>();
        }
    }
}
