/*
 * Shows footer notifications with at most one entry per message text at a time, and removes each
 * one when it is dismissed or, for timed items, after seven seconds. MessageAdd and MessageRemove
 * share the _counts map, keyed by Message, to keep that one-per-message rule. A timed add awaits
 * RemoveAfterTimeout, which goes through MessageRemove only if the item is still shown.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Revit.Helpers;

namespace Veldalin.Vdc.Revit.ViewModels
{
    public class FooterViewModel : IMessageAdd, IMessageRemove
    {
        public ObservableCollection<FooterItemViewModel> Notifications { get; } = new ObservableCollection<FooterItemViewModel>();
        public RelayCommand FooterButtonClick { get; }

        public string PathErrorSmall { get; }
        public string PathSpinnerSmall { get; }
        public string PathSuccessSmall { get; }

        /// <summary>
        /// Count per message text; the guard in MessageAdd keeps each value at 0 or 1.
        /// </summary>
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        public FooterViewModel()
        {
            PathSpinnerSmall = Constants.ImagePath.SpinnerSmall;
            PathErrorSmall = Constants.ImagePath.ErrorSmall;
            PathSuccessSmall = Constants.ImagePath.SuccessSmall;

            FooterButtonClick = new RelayCommand(param =>
            {
                OnFooterButtonClick((FooterItemViewModel)param);
            });
        }
        public void OnFooterButtonClick(FooterItemViewModel model)
        {
            // Runs the item's own Action, such as a dismiss handler that publishes the item's
            // removal.
            model.Action.Invoke();
        }

        public async void MessageAdd(FooterItemViewModel model)
        {
            if (!_counts.ContainsKey(model.Message))
            {
                _counts[model.Message] = 0;
            }

            // A second add with the same message is ignored while the first is shown, so a
            // repeated failure appears as one entry.
            if (_counts[model.Message] > 0)
            {
                return;
            }

            _counts[model.Message]++;

            Notifications.Add(model);

            if (model.Timeout)
            {
                await RemoveAfterTimeout(model);
            }
        }

        public void MessageRemove(FooterItemViewModel model)
        {
            if (!_counts.ContainsKey(model.Message))
            {
                return;
            }

            _counts[model.Message]--;

            // Clamping back to 0 stops a remove without a matching add from leaving a negative
            // count. Removing an item that is not in the list does nothing.
            if (_counts[model.Message] <= 0)
            {
                _counts[model.Message] = 0;
                Notifications.Remove(model);
            }
        }

        private async Task RemoveAfterTimeout(FooterItemViewModel model)
        {
            await Task.Delay(7000);

            // Items the user has already dismissed are skipped.
            if (Notifications.Contains(model))
            {
                MessageRemove(model);
            }
        }
    }
}
