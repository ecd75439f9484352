/*
 * Keeps the footer's notification list, showing each message text at most once and dropping it
 * four seconds later when the item asks for a timeout. Items come in through MessageAdd and leave
 * through MessageRemove or the timer, and the button command runs the clicked item's own Action.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Navisworks.ViewModels
{
    public class FooterItemViewModel
    {
        public FooterItemIcon Icon { get; set; }
        public string Message { get; set; }
        public string ButtonText { get; set; }
        public Action Action;
        public bool Timeout;
    }

    public class FooterViewModel : BaseViewModel, IMessageAdd, ISubscriber, IMessageRemove
    {
        public RelayCommand FooterButtonClick { get; }
        public ObservableCollection<FooterItemViewModel> Notifications { get; } = new ObservableCollection<FooterItemViewModel>();
        /// <summary>
        /// Keyed by Message text rather than by item instance. The value is only ever 0 or 1 after
        /// a call, because MessageAdd increments only from 0.
        /// </summary>
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        public FooterViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            FooterButtonClick = new RelayCommand(param => OnFooterButtonClick((FooterItemViewModel)param));
        }

        public void OnFooterButtonClick(FooterItemViewModel model)
        {
            model.Action.Invoke();
        }

        public async void MessageAdd(FooterItemViewModel model)
        {
            if (!_counts.ContainsKey(model.Message))
            {
                _counts[model.Message] = 0;
            }
            
            if (_counts[model.Message] > 0) { return; }

            _counts[model.Message]++;
            Notifications.Add(model);
            
            if (model.Timeout)
            {
                // The await follows the Add, so the item shows at once and MessageRemove runs four
                // seconds later.
                await RemoveAfterTimeout(model);
            }
        }

        public void MessageRemove(FooterItemViewModel model)
        {
            if(!_counts.ContainsKey(model.Message))
            {
                return;
            }

            _counts[model.Message]--;
            // Removal matches by text, so it removes whichever shown item has that message.
            // Example: an extra remove drives the count from 0 to -1, it is clamped back to 0, and
            // nothing is found to remove.
            if (_counts[model.Message] <= 0)
            {
                _counts[model.Message] = 0;
                Notifications.Remove(Notifications.FirstOrDefault(m => m.Message == model.Message));
            }
        }

        private async Task RemoveAfterTimeout(FooterItemViewModel model)
        {
            await Task.Delay(TimeSpan.FromSeconds(4));
            MessageRemove(model);
        }
    }
}
