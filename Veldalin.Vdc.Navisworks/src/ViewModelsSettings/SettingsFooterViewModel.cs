/*
 * Keeps the list of footer notices shown in the settings pane and invokes a notice's Action when
 * its button is clicked. Adds and removes are counted per Message text, so a notice whose text is
 * already shown is not added again. Notices with Timeout set remove themselves after a delay.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Navisworks.ViewModelsSettings
{
    public class SettingsFooterViewModel : BaseViewModel, IMessageAddSettings, IMessageRemoveSettings
    {
        public ObservableCollection<FooterItemViewModel> Notifications { get; } = new ObservableCollection<FooterItemViewModel>();
        /// <summary>
        /// Keyed by Message text, so different items with the same text count as one. Because an
        /// add only happens while the count is 0, counts stay at 0 or 1.
        /// </summary>
        private readonly Dictionary<string, int> _counts = new Dictionary<string, int>();

        #region Commands

        public RelayCommand FooterButtonClick { get; }
        #endregion

        #region ctor

        public SettingsFooterViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            FooterButtonClick = new RelayCommand(param => OnFooterButtonClick((FooterItemViewModel)param));
        }

        #endregion

        #region commands

        /// <summary>
        /// The command parameter must be a FooterItemViewModel. The cast throws otherwise, and an
        /// item with no Action throws when invoked.
        /// </summary>
        public void OnFooterButtonClick(FooterItemViewModel model)
        {
            model.Action.Invoke();
        }

        #endregion

        #region IMessageAddSettings

        /// <summary>
        /// A message that is already shown is ignored. The first add takes its count from 0 to 1
        /// and appends the item to the list.
        /// </summary>
        public async void MessageAddSettings(FooterItemViewModel model)
        {
            if (!_counts.ContainsKey(model.Message))
            {
                _counts[model.Message] = 0;
            }

            if (_counts[model.Message] > 0)
            {
                return;
            }

            _counts[model.Message]++;
            Notifications.Add(model);

            if (model.Timeout)
            {
                // Timed notices are removed after 4000 ms through the normal remove path. If it
                // was already removed, the timer leaves the list and the count alone.
                await RemoveAfterTimeout(model);
            }
        }

        #endregion

        #region IMessageRemoveSettings

        /// <summary>
        /// Removing a message that was never added does nothing. The count is clamped at 0, so an
        /// extra remove can't make it negative and block later adds.
        /// </summary>
        public void MessageRemoveSettings(FooterItemViewModel model)
        {
            if (!_counts.ContainsKey(model.Message))
            {
                return;
            }

            _counts[model.Message]--;
            if (_counts[model.Message] <= 0)
            {
                _counts[model.Message] = 0;
                Notifications.Remove(model);
            }
        }

        #endregion

        private async Task RemoveAfterTimeout(FooterItemViewModel model)
        {
            const int timeoutMs = 4000;
            await Task.Delay(timeoutMs);
            // The Contains check skips the decrement when the item was already removed by hand.
            if (Notifications.Contains(model))
            {
                MessageRemoveSettings(model);
            }
        }
    }
}
