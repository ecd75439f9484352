/*
 * Builds the settings pane and switches its visible child view model. The constructor registers
 * the four pane view models with PubSub, together with the lazy loader, BIM file helper, analytics
 * helper and, when no instance of that exact type is already subscribed, an EventsMediator and a
 * RequestQueue. It then starts the login flow and shows the Start pane. After that, any
 * ViewChangeSettingsPane published through PubSub swaps CurrentView to the view model registered
 * for that pane.
 */
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Unity;

namespace Veldalin.Vdc.Navisworks.ViewModelsSettings
{
    public class SettingsMainViewModel : BaseViewModel, IViewChangeSettingsPane
    {
        private ISubscriber _currentView;

        public ISubscriber CurrentView
        {
            get => _currentView;
            private set => SetField(ref _currentView, value);
        }

        /// <summary>
        /// Only these four panes are registered. A request for any other SettingsPaneView throws
        /// KeyNotFoundException in ViewChangeSettingsPane.
        /// </summary>
        private readonly Dictionary<SettingsPaneView, ISubscriber> _viewModels = new Dictionary<SettingsPaneView, ISubscriber>();

        public SettingsMainViewModel(IAnalyticsHelper analyticsHelper, ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            try
            {
                SettingsHelper.ApplySavedLanguageSetting();
                // Subscribing this view model lets pane changes published by the child view
                // models, such as ProjectViewModel's Back command, reach ViewChangeSettingsPane.
                PubSub.Instance.Subscribe(this);
                _viewModels.Add(SettingsPaneView.Projects, IoCContainer.Instance.Container.Resolve<ProjectViewModel>());
                _viewModels.Add(SettingsPaneView.Settings, IoCContainer.Instance.Container.Resolve<SettingsViewModel>());
                _viewModels.Add(SettingsPaneView.Start, IoCContainer.Instance.Container.Resolve<SettingsStartViewModel>());
                _viewModels.Add(SettingsPaneView.AddLevel, IoCContainer.Instance.Container.Resolve<AddLevelViewModel>());

                foreach (var model in _viewModels)
                {
                    PubSub.Instance.Subscribe(model.Value);
                }

                PubSub.Instance.Subscribe(IoCContainer.Instance.Container.Resolve<ILazyLoader>() as LazyLoader);
                PubSub.Instance.Subscribe(IoCContainer.Instance.Container.Resolve<IBimFileHelper>() as BimFileHelper);
                PubSub.Instance.Subscribe(analyticsHelper);

                var subscribers = PubSub.Instance.GetSubscribers();
                // The type checks use the exact runtime type, so a subclass instance would not
                // count and a second subscription would be added.
                if (subscribers.All(i => i.GetType() != typeof(EventsMediator)))
                {
                    var eventsMediator = IoCContainer.Instance.Container.Resolve<EventsMediator>();
                    PubSub.Instance.Subscribe(eventsMediator);
                }

                if (subscribers.All(i => i.GetType() != typeof(RequestQueue)))
                {
                    var requestQueue = IoCContainer.Instance.Container.Resolve<RequestQueue>();
                    PubSub.Instance.Subscribe(requestQueue);
                }

                ((SettingsStartViewModel)_viewModels[SettingsPaneView.Start]).LoginFlow();
                ViewChangeSettingsPane(SettingsPaneView.Start);
            }
            catch (System.Exception exception)
            {
                // The exception is logged and swallowed, so the view model is still created,
                // possibly with only some subscriptions made and CurrentView unset.
                _logger.Error("Exception bubbled to SettingsMainViewModel:", exception);
            }
        }

        #region IViewChangeSettingsPane

        public void ViewChangeSettingsPane(SettingsPaneView view)
        {
            // On the first call CurrentView is null and matches no entry. FirstOrDefault then
            // returns a default pair, so the enum's zero value is logged as the previous view.
            var currentViewKey = _viewModels.FirstOrDefault(viewModel => viewModel.Value == CurrentView).Key;
            _logger.Verbose($"Settings View changed from {currentViewKey} to {view}");

            CurrentView = _viewModels[view];
        }

        #endregion
    }
}
