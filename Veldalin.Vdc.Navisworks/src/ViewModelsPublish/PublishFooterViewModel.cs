/*
 * Shows footer notifications in a collection bound to the UI, with at most one entry per message
 * text at a time. Entries arrive through MessageAddPublish and leave through MessageRemovePublish,
 * and both key on the message string in _counts. An entry with Timeout set removes itself after
 * four seconds through the same removal path. Clicking an entry runs its Action.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
	public class PublishFooterViewModel : BaseViewModel, IMessageAddPublish, ISubscriber, IMessageRemovePublish
	{
		public RelayCommand FooterButtonClick { get; }
		public ObservableCollection<FooterItemViewModel> Notifications { get; } = new ObservableCollection<FooterItemViewModel>();

		/// <summary>
		/// Count of shown entries per message text. Because of the guard in MessageAddPublish, it
		/// only ever holds 0 or 1.
		/// </summary>
		private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

		public PublishFooterViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
		{
			FooterButtonClick = new RelayCommand(param => {
				// The command parameter must be a FooterItemViewModel, or this cast throws
				// InvalidCastException.
				OnFooterButtonClick((FooterItemViewModel) param);
			});
		}

		public void OnFooterButtonClick(FooterItemViewModel model)
		{
			model.Action.Invoke();
		}

		public async void MessageAddPublish(FooterItemViewModel model)
		{
			if (!_counts.ContainsKey(model.Message))
			{
				_counts[model.Message] = 0;
			}

			// A message whose text is already showing is dropped. For example, a second add of the
			// same text finds count 1 and returns here.
			if (_counts[model.Message] > 0)
			{
				return;
			}

			_counts[model.Message]++;
			Notifications.Add(model);
			if (model.Timeout)
			{
				// Awaiting keeps this async void method alive until the timed removal; the
				// publisher does not wait for it.
				await RemoveAfterTimeout(model);
			}
		}

		public void MessageRemovePublish(FooterItemViewModel model)
		{
			if (!_counts.ContainsKey(model.Message))
			{
				return;
			}

			// Decrement, then clamp at zero, so repeated removes of one text leave 0 and a later
			// add of that text still shows.
			_counts[model.Message]--;
			if (_counts[model.Message] <= 0)
			{
				_counts[model.Message] = 0;
				Notifications.Remove(model);
			}
		}

		private async Task RemoveAfterTimeout(FooterItemViewModel model)
		{
			await Task.Delay(4000);
			// Skips entries already removed, for example by an explicit remove before the four
			// seconds pass.
			if (Notifications.Contains(model))
			{
				MessageRemovePublish(model);
			}
		}
	}
}
