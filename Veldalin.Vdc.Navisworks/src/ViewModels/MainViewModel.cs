namespace Veldalin.Vdc.Navisworks.ViewModels
{
    using Attributes;
    using Helpers;
    using Mediators;
    using Veldalin.Vdc.Utilities;
    using Veldalin.Vdc.Utilities.Helpers;
    using Veldalin.Vdc.Utilities.Logging;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Unity;

    /// <summary>
    /// The dock panel's main view model.
    /// </summary>
    public class MainViewModel : BaseViewModel, IViewChange
    {
        /// <summary>
        /// Gets or Sets the view being displayed.
        /// </summary>
        public ISubscriber CurrentView
        {
            get => currentView;
            private set => this.SetField(ref currentView, value);
        }

        private ISubscriber currentView;
        private readonly Dictionary<PluginView, ISubscriber> viewModels = new Dictionary<PluginView, ISubscriber>();

        /// <summary>
        /// Initializes a new instance of the <see cref="MainViewModel"/> class.
        /// </summary>
        /// <param name="analyticsHelper">The AnalyticsHelper to publish logged events to.</param>
        /// <param name="bimFileHelper">The BimFileHelper to publish changes in the Navisworks file.</param>
        /// <param name="lazyLoader">The Lazy Loader to publish requests and responses to the Veldalin API.</param>
        /// <param name="logger">The Veldalin Logger to record events.</param>
        public MainViewModel(IAnalyticsHelper analyticsHelper, IBimFileHelper bimFileHelper, ILazyLoader lazyLoader, IVeldalinLogger logger)
            : base(lazyLoader, logger)
        {
            // Any failure while building the panel is logged and reported rather than rethrown, so
            // the panel can still load; CurrentView then stays null if the failure came before the
            // first view change.
            try
            {
                // The saved language is applied before any view model is resolved, so that view
                // models reading localized resources at construction see the chosen language.
                SettingsHelper.ApplySavedLanguageSetting();
                PubSub.Instance.Subscribe(this);

                // Produce a lookup table of all view models
                viewModels.Add(PluginView.Create, IoCContainer.Instance.Container.Resolve<CreateViewModel>());
                // Each PluginView key may be added only once; Dictionary.Add throws on a duplicate
                // key, and that would abort the rest of this setup.
                viewModels.Add(PluginView.CreateCommentViewpoint, IoCContainer.Instance.Container.Resolve<CreateCommentViewpointViewModel>());
                viewModels.Add(PluginView.Details, IoCContainer.Instance.Container.Resolve<CIDetailsViewModel>());
                viewModels.Add(PluginView.EditComment, IoCContainer.Instance.Container.Resolve<EditCommentViewModel>());
                viewModels.Add(PluginView.Filters, IoCContainer.Instance.Container.Resolve<FiltersViewModel>());
                viewModels.Add(PluginView.Import, IoCContainer.Instance.Container.Resolve<ImportViewModel>());
                viewModels.Add(PluginView.List, IoCContainer.Instance.Container.Resolve<ListViewModel>());
                viewModels.Add(PluginView.Observation, IoCContainer.Instance.Container.Resolve<ObservationViewModel>());
                viewModels.Add(PluginView.Reassign, IoCContainer.Instance.Container.Resolve<ReassignViewModel>());
                viewModels.Add(PluginView.Rfi, IoCContainer.Instance.Container.Resolve<RfiViewModel>());
                viewModels.Add(PluginView.RfiAddDrawing, IoCContainer.Instance.Container.Resolve<RfiAddDrawingViewModel>());
                viewModels.Add(PluginView.RfiLink, IoCContainer.Instance.Container.Resolve<RfiLinkViewModel>());
                viewModels.Add(PluginView.Start, IoCContainer.Instance.Container.Resolve<StartViewModel>());

                // Subscribe each viewmodel to the pubsub hub.
                foreach (var viewModel in viewModels)
                {
                    PubSub.Instance.Subscribe(viewModel.Value);
                }

                // The loader and helpers share the same hub as the view models, so their responses
                // reach every screen subscribed above.
                PubSub.Instance.Subscribe(lazyLoader);
                PubSub.Instance.Subscribe(bimFileHelper);
                PubSub.Instance.Subscribe(analyticsHelper);

                // Subscribers are read once here, so both checks below test the hub as it stood
                // before either mediator was added.
                var subscribers = PubSub.Instance.GetSubscribers();

                // The hub may outlive this panel, so the mediator is added only if no subscriber
                // of exactly this type exists yet; a second one would handle every event twice.
                if (subscribers.All(i => i.GetType() != typeof(EventsMediator)))
                {
                    var eventsMediator = IoCContainer.Instance.Container.Resolve<EventsMediator>();
                    PubSub.Instance.Subscribe(eventsMediator);
                }

                // Same guard as above, so only one request queue serves the hub however many times
                // the panel is built.
                if (subscribers.All(i => i.GetType() != typeof(RequestQueue)))
                {
                    var requestQueue = IoCContainer.Instance.Container.Resolve<RequestQueue>();
                    PubSub.Instance.Subscribe(requestQueue);
                }

                // Initial login/authentication
                ((StartViewModel)viewModels[PluginView.Start]).LoginFlow();
                // The start view is shown after the login flow has been started, so it is the
                // first screen the user sees.
                ViewChange(PluginView.Start);
            }
            catch (Exception e)
            {
                logger.Error("Exception bubbled to MainViewModel:", e);
                BugsnagHelper.Error(e);
            }
        }

        /// <summary>
        /// Switch the dockpanel view.
        /// </summary>
        /// <param name="view">The new view.</param>
        public void ViewChange(PluginView view)
        {
            // On the first call CurrentView is null, so no entry matches and the default key of
            // PluginView is logged as the previous view.
            var previousView = viewModels.FirstOrDefault(x => x.Value == CurrentView).Key;
            _logger.Verbose($"Main View changed from {previousView} to {view}");
            // The view must have been registered in the constructor; an unknown key throws
            // KeyNotFoundException.
            CurrentView = viewModels[view];
        }
    }
}
