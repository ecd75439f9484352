/*
 * Hosts the publish pane and switches between its child views. The constructor resolves one view
 * model per pane from the Unity container and subscribes each to the PubSub singleton, along with
 * the lazy loader, the BIM file helper and the analytics helper. It adds an EventsMediator and a
 * RequestQueue only if no subscriber of that exact type exists yet. It then starts the Start view
 * model's login flow and shows the Start pane. Later pane changes arrive as ViewChangePublishPane
 * messages, which look up the target view model by enum value.
 */
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.Logging;
using Unity;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
	public class PublishMainViewModel : BaseViewModel, IViewChangePublishPane, ISubscriber
	{
		private ISubscriber _currentView;
		/// <summary>
		/// One view model per pane, resolved once here; CurrentView is set only to values taken
		/// from this map.
		/// </summary>
		private readonly Dictionary<PublishPaneView, ISubscriber> _viewModels = new Dictionary<PublishPaneView, ISubscriber>();
		public ISubscriber CurrentView
		{
			get => _currentView;
			private set => SetField(ref _currentView, value);
		}

		public PublishMainViewModel(IAnalyticsHelper analyticsHelper, IBimFileHelper bimFileHelper, ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
		{
			try
			{
				// This instance subscribes first, so it can receive the pane changes that the
				// child view models publish during setup.
				PubSub.Instance.Subscribe(this);
				//add subscribers manually as they follow an observer pattern
				_viewModels.Add(PublishPaneView.AddSheet, IoCContainer.Instance.Container.Resolve<AddSheetsViewModel>());
				_viewModels.Add(PublishPaneView.AddViewpoint, IoCContainer.Instance.Container.Resolve<AddViewpointsViewModel>());
				_viewModels.Add(PublishPaneView.CalibrateSheet, IoCContainer.Instance.Container.Resolve<CalibrateViewModel>());
				_viewModels.Add(PublishPaneView.Models, IoCContainer.Instance.Container.Resolve<ModelsListViewModel>());
				_viewModels.Add(PublishPaneView.Publish, IoCContainer.Instance.Container.Resolve<PublishViewModel>());
				_viewModels.Add(PublishPaneView.PublishConfirm, IoCContainer.Instance.Container.Resolve<PublishConfirmViewModel>());
				_viewModels.Add(PublishPaneView.PublishProcess, IoCContainer.Instance.Container.Resolve<PublishProcessViewModel>());
				_viewModels.Add(PublishPaneView.PublishVersionOrEdit, IoCContainer.Instance.Container.Resolve<PublishEditViewModel>());
				_viewModels.Add(PublishPaneView.Start, IoCContainer.Instance.Container.Resolve<PublishStartViewModel>());
				_viewModels.Add(PublishPaneView.UploadFile, IoCContainer.Instance.Container.Resolve<UploadFileViewModel>());

				foreach (var viewModel in _viewModels)
				{
					PubSub.Instance.Subscribe(viewModel.Value);
				}

				//grabbing the lazyloader from the constructor orders the dependency injection so the Instance is set
				PubSub.Instance.Subscribe(lazyLoader);
				PubSub.Instance.Subscribe(bimFileHelper);
				PubSub.Instance.Subscribe(analyticsHelper);

				// This snapshot is taken before the mediator or queue is added, and both checks
				// below read it. The checks compare exact types, so subclasses do not count as
				// present.
				var subscribers = PubSub.Instance.GetSubscribers();

				//If no EventsMediator exists, one must be added to bubble up events
				if (subscribers.All(i => i.GetType() != typeof(EventsMediator)))
				{
					var eventsMediator = IoCContainer.Instance.Container.Resolve<EventsMediator>();
					PubSub.Instance.Subscribe(eventsMediator);
				}

				//If no RequestQueue exists, one must be added to allow for api requests
				if (subscribers.All(i => i.GetType() != typeof(RequestQueue)))
				{
					var requestQueue = IoCContainer.Instance.Container.Resolve<RequestQueue>();
					PubSub.Instance.Subscribe(requestQueue);
				}

				((PublishStartViewModel) _viewModels[PublishPaneView.Start]).LoginFlow();
				ViewChangePublishPane(PublishPaneView.Start);
			}
			catch (System.Exception e)
			{
				// Any setup failure is logged and swallowed. Registration may then be partial, and
				// CurrentView may still be null.
				_logger.Error("Exception bubbled to PublishMainViewModel:", e);
			}
		}

		public void ViewChangePublishPane(PublishPaneView paneView)
		{
			// Reverse lookup used only for the log line. When CurrentView is null, FirstOrDefault
			// yields a default pair, so the logged old view is the enum's default value.
			var oldView = _viewModels.FirstOrDefault(x => x.Value == CurrentView).Key;
			_logger.Verbose($"Publish pane view changed from {oldView} to {paneView}");
			// A pane value missing from the map throws KeyNotFoundException.
			CurrentView = _viewModels[paneView];
		}
	}
}
