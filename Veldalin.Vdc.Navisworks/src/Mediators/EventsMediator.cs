/*
 * Keeps a subscription to server-side BIM and coordination-issue events for the current project
 * and republishes received events on the PubSub bus. Polling starts only once both a BIM file from
 * the lazy loader and a project from OnGetProject are known. Each round of the loop runs GetEvents
 * to query the service; the service then calls back OnGetEvents, which waits 5 seconds before the
 * next GetEvents. A failure closes the pipe and shows a footer prompt. Its Refresh button clears
 * the polling flag and requests a refresh, so the next StartPolling builds a new client.
 */
using Veldalin.Vdc.Navisworks.EventsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.ServiceModel;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Instance = Veldalin.Vdc.Navisworks.Helpers.PubSub;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class EventsMediator : MediatorBase, IEventsServiceCallback, IOnGetProject, ISubscriber, IStartPolling
    {
        /// <summary>
        /// Event names sent on every Subscribe call, in resource:action:version form.
        /// </summary>
        static readonly string[] BimEvents =
        {
            "bim-file-extraction:create:v1.0",
            "bim-file-extraction:delete:v1.0",
            "bim-file-extraction:update:v1.0",
            "bim-model:create:v1.0",
            "bim-model:delete:v1.0",
            "bim-model:update:v1.0"
        };

        static readonly string[] CoordinationIssueEvents =
        {
            "coordination-issue-activity:create:v1.0",
            "coordination-issue-activity:delete:v1.0",
            "coordination-issue-activity:update:v1.0",
            "coordination-issue:create:v1.0",
            "coordination-issue:delete:v1.0",
            "coordination-issue:update:v1.0"
        };

        private VeldalinProject _currentProject;
        private EventsServiceClient _eventsClient;
        private readonly FooterItemViewModel _refreshPrompt;
        private readonly FooterItemViewModel _refreshing;
        /// <summary>
        /// True while the client is open and subscribed. It decides whether StartPolling only
        /// re-subscribes or builds a new client.
        /// </summary>
        private bool _isPolling;
        private readonly ILazyLoader lazyLoader;

        public EventsMediator(ILazyLoader lazyLoader)
        {
            this.lazyLoader = lazyLoader;
            
            _refreshPrompt = new FooterItemViewModel { Icon = FooterItemIcon.Error, Message = Utilities.Properties.Resources.ErrorEventsMayMissed, ButtonText = Utilities.Properties.Resources.Refresh, Action = OnRefresh };
            _refreshing = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = Utilities.Properties.Resources.Refreshing + "..." };

            // No project is set yet, so this call only removes the refreshing footer and returns.
            StartPolling();
        }

        public void StartPolling()
        {
            // Clears the footer message added by OnRefresh, whichever way this call ends.
            Instance.Instance.Publish(Notification.MessageRemove, _refreshing);

            if (lazyLoader.BimFile == null || _currentProject == null)
            {
                return;
            }

            // With a working client, a project change only needs a new subscription on the same
            // pipe.
            if (_isPolling)
            {
                try
                {
                    _eventsClient.Subscribe(lazyLoader.BimFile.CompanyId, _currentProject.ProjectId, BimEvents, CoordinationIssueEvents);
                }
                catch (Exception)
                {
                    StopPolling();
                }

                return;
            }

            // Any earlier client is closed before a new pipe is created with this object as the
            // callback target.
            PipeFactory.EnsureClose(_eventsClient);
            _eventsClient = PipeFactory.CreateEventsPipe(this);

            try
            {
                _eventsClient.Open();
                _eventsClient.Subscribe(lazyLoader.BimFile.CompanyId, _currentProject.ProjectId, BimEvents, CoordinationIssueEvents);
            }
            catch (Exception)
            {
                StopPolling();

                return;
            }

            _isPolling = true;

            // Starts the polling loop; later rounds are scheduled from OnGetEvents.
            GetEvents(null);
        }

        private void StopPolling()
        {
            PipeFactory.EnsureClose(_eventsClient);
            Instance.Instance.Publish(Notification.MessageAdd, _refreshPrompt);

            _isPolling = false;
        }

        private void GetEvents(Task task)
        {
            // Checked every round, so a pipe that stopped being open between rounds ends the loop
            // instead of being called.
            if (_eventsClient.State != CommunicationState.Opened)
            {
                StopPolling();

                return;
            }

            _eventsClient.GetEvents();
        }

        public async void OnGetEvents(VeldalinEvent[] events, bool success)
        {
            // The service calls this with the result of GetEvents. A failed result or a client
            // that is no longer open ends the loop.
            if (!success || _eventsClient == null || _eventsClient.State != CommunicationState.Opened)
            {
                StopPolling();

                return;
            }

            // Events are published only while a sheet is active, a project is set and the batch is
            // not empty; the loop continues in every case.
            if (Autodesk.Navisworks.Api.Application.ActiveDocument.ActiveSheet != null && _currentProject != null && events.Length > 0)
            {
                Instance.Instance.Publish(Notification.OnGetEvents, events, true);
            }

            // Captured so the next GetEvents runs on the calling synchronization context;
            // FromCurrentSynchronizationContext throws if there is none.
            var context = TaskScheduler.FromCurrentSynchronizationContext();

            // For example, a callback at t = 0 schedules the next GetEvents at about t = 5 s, and
            // that request's result arrives through this method again.
            await Task.Delay(5000).ContinueWith(GetEvents, context);
        }

        public void OnGetProject(VeldalinProject project, bool success)
        {
            if (!success)
            {
                return;
            }

            // The old project's subscription is dropped first. A failure here is ignored, since
            // StartPolling either re-subscribes or stops polling next.
            if (_currentProject != null)
            {
                try
                {
                    _eventsClient.Unsubscribe();
                }
                catch (Exception)
                {
                    // ignored
                }
            }

            _currentProject = project;

            StartPolling();
        }

        private void OnRefresh()
        {
            // Cleared so the next StartPolling opens a new client instead of re-subscribing on the
            // closed one.
            _isPolling = false;
            Instance.Instance.Publish(Notification.MessageRemove, _refreshPrompt);
            Instance.Instance.Publish(Notification.MessageAdd, _refreshing);
            Instance.Instance.Publish(Notification.RefreshRequest);
        }
    }
}
