namespace Veldalin.Vdc.Navisworks.ViewModelsActivity
{
    using Veldalin.Vdc.Navisworks.Helpers;
    using Veldalin.Vdc.Navisworks.ViewModels;
    using Veldalin.Vdc.Utilities;
    using Veldalin.Vdc.Utilities.Logging;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Threading.Tasks;

    /// <summary>
    /// The Footer's Activity Viewmodel which displays all general activity requests, responses, and errors.
    /// </summary>
    public class ActivityFooterViewModel : BaseViewModel, IMessageAddActivity, IMessageRemoveActivity
    {
        /// <summary>
        /// Gets the Collection of Messages display in the Footer.
        /// </summary>
        public ObservableCollection<FooterItemViewModel> Notifications { get; } = new ObservableCollection<FooterItemViewModel>();

        /// <summary>
        /// Defines the command to be called when the Button in the Footer is clicked.
        /// </summary>
        public RelayCommand FooterButtonClick { get; }

        /// <summary>
        /// Keyed by message text, so two notifications with the same text count as one entry in the
        /// footer.
        /// </summary>
        private readonly Dictionary<string, int> counts = new Dictionary<string, int>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivityFooterViewModel"/> class.
        /// </summary>
        /// <param name="lazyLoader">The Lazy Loader to publish requests and responses to the Veldalin API.</param>
        /// <param name="logger">The Veldalin Logger to record events.</param>
        public ActivityFooterViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger)
            : base(lazyLoader, logger)
        {
            // The command parameter must be a FooterItemViewModel; any other type throws an
            // invalid cast when the button is clicked.
            FooterButtonClick = new RelayCommand(param => OnFooterButtonClick((FooterItemViewModel)param));
        }

        /// <summary>
        /// Calls the function of the Item's button that was clicked.
        /// </summary>
        /// <param name="model">The ViewModel that was clicked.</param>
        public void OnFooterButtonClick(FooterItemViewModel model)
        {
            // Items that carry no action, such as a loading notice, do nothing when their button
            // is clicked.
            model.Action?.Invoke();
        }

        /// <summary>
        /// Adds a Notification to the display on the main presenter thread.
        /// </summary>
        /// <param name="model">The notification (activity) to add.</param>
        public async void MessageAddActivity(FooterItemViewModel model)
        {
            // Check for duplicate messages
            if (!counts.ContainsKey(model.Message))
            {
                counts[model.Message] = 0;
            }

            // A message whose text is already on display is dropped, so repeated errors do not
            // stack up in the footer.
            if (counts[model.Message] > 0)
            {
                return;
            }

            counts[model.Message]++;
            Notifications.Add(model);

            if (model.Timeout)
            {
                // async void means an exception thrown after the delay is not seen by the
                // publisher.
                await RemoveAfterTimeout(model);
            }
        }

        /// <summary>
        /// Removes a Notification frm the display on the main presenter thread.
        /// </summary>
        /// <param name="model">The notification (activity) to remove.</param>
        public void MessageRemoveActivity(FooterItemViewModel model)
        {
            // Removing a message that was never added does nothing.
            if (!counts.ContainsKey(model.Message))
            {
                return;
            }

            counts[model.Message]--;

            // The count is floored at zero, so a second removal of the same message cannot drive
            // it negative and block a later add.
            if (counts[model.Message] <= 0)
            {
                counts[model.Message] = 0;
                // The item is removed by reference; a different model with the same text leaves
                // the displayed item in place, even though its count is now zero.
                Notifications.Remove(model);
            }
        }

        private async Task RemoveAfterTimeout(FooterItemViewModel model)
        {
            // Default 4 seconds
            await Task.Delay(4000);
            // A message removed by hand before the delay ends is left alone, so the timer cannot
            // reset the count of a newer item with the same text.
            if (Notifications.Contains(model))
            {
                MessageRemoveActivity(model);
            }
        }
    }
}
