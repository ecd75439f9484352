/*
 * Shows publish progress in one pane: each lifecycle callback clears the UI with ResetUi and then
 * sets the text lines, the image and the single button. Start and upload show progress text.
 * Complete shows success and marks the publish finished. Error logs, tracks and reports the code
 * before offering the button. Clicking the button returns to a pane and reloads models when
 * finished, otherwise it publishes a cancel request; ModelViewChange records which pane to return
 * to.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    public class PublishProcessViewModel : Veldalin.Vdc.Navisworks.ViewModels.BaseViewModel, IModelViewChange, IPublishCancel, IPublishComplete, IPublishError, IPublishStart, IPublishUpload
    {
        public RelayCommand ButtonClick { get; }
        /// <summary>
        /// Set only when navigating to PublishProcess, giving cancel and retry their return target.
        /// </summary>
        private PublishPaneView _navigatedFromView;
        private readonly IAnalyticsHelper _analyticsHelper;

        private string _buttonText;
        public string ButtonText
        {
            get => _buttonText;
            set => SetField(ref _buttonText, value);
        }

        private string _processViewImg;
        public string ProcessViewImg
        {
            get => _processViewImg;
            set => SetField(ref _processViewImg, value);
        }

        private bool _showButton;
        public bool ShowButton
        {
            get => _showButton;
            set => SetField(ref _showButton, value);
        }

        private bool _showImage;
        public bool ShowImage
        {
            get => _showImage;
            set => SetField(ref _showImage, value);
        }

        private bool _showSpinner;
        public bool ShowSpinner
        {
            get => _showSpinner;
            set => SetField(ref _showSpinner, value);
        }

        private string _textLine1;
        public string TextLine1
        {
            get => _textLine1;
            set => SetField(ref _textLine1, value);
        }

        private string _textLine2;
        public string TextLine2
        {
            get => _textLine2;
            set => SetField(ref _textLine2, value);
        }

        /// <summary>
        /// True only between PublishComplete and the next ResetUi; it decides what OnButtonClick
        /// does.
        /// </summary>
        private bool PublishFinished { get; set; }
        public PublishProcessViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger, IAnalyticsHelper analyticsHelper) : base(lazyLoader, logger)
        {
            _analyticsHelper = analyticsHelper;
            ButtonClick = new RelayCommand(_ => OnButtonClick());
        }

        /// <summary>
        /// ButtonText is left untouched, so each caller sets its own label.
        /// </summary>
        private void ResetUi()
        {
            TextLine1 = string.Empty;
            TextLine2 = string.Empty;
            ShowButton = false;
            ShowSpinner = false;
            ShowImage = false;
            ProcessViewImg = "Success";
            PublishFinished = false;
        }

        public void PublishCancel()
        {
            ResetUi();
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
        }

        public void PublishComplete()
        {
            ResetUi();
            TextLine1 = Resources.SuccessfullyPublishedModel;
            ShowImage = true;
            ProcessViewImg = "Success";
            ButtonText = Resources.Done;
            ShowButton = true;
            PublishFinished = true;
        }

        /// <summary>
        /// The analytics call is awaited first, so the error text appears once tracking finishes.
        /// The exception is thrown and caught so BugsnagHelper receives one with a populated stack
        /// trace.
        /// </summary>
        public async void PublishError(int errorCode)
        {
            await _analyticsHelper.TrackEventAsync(lazyLoader.BimFile.CompanyId, AnalyticKeys.Publish.FailedKey, new Dictionary<string, object>
            {
                {"error_code", errorCode }
            });

            ResetUi();
            TextLine1 = Resources.ErrorPublishModel;
            TextLine2 = $"{Resources.ContactVeldalinSupport} ({Resources.Error} {errorCode})";
            ShowImage = true;
            ProcessViewImg = "Error";
            ButtonText = Resources.Retry;
            ShowButton = true;
            _logger.Error($"Error: {errorCode}");

            try
            {
                throw new System.Exception($"Publish Error: {errorCode}");
            }
            catch (System.Exception error)
            {
                BugsnagHelper.Error(error);
            }
        }

        /// <summary>
        /// The button label is set to Cancel while the button stays hidden.
        /// </summary>
        public void PublishStart()
        {
            ResetUi();
            TextLine1 = Resources.PublishingModelLine1;
            ShowSpinner = false;
            ShowButton = false;
            ButtonText = Resources.Cancel;
        }

        /// <summary>
        /// Only the second line changes, so the first line and the button state from PublishStart
        /// remain.
        /// </summary>
        public void PublishUpload()
        {
            TextLine2 = $"{Resources.Uploading}...";
        }

        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if (modelViewChangeEventData.NavigatingTo != PublishPaneView.PublishProcess) return;
            _navigatedFromView = modelViewChangeEventData.NavigatingFrom;
        }

        /// <summary>
        /// After a finished publish, the pane resets and returns to Models when the button reads
        /// Done, otherwise to the recorded origin. The model list is then cleared and reloaded.
        /// Before that point the click only publishes a cancel request.
        /// </summary>
        private void OnButtonClick()
        {
            if (PublishFinished)
            {
                ResetUi();
                PubSub.Instance.Publish(Notification.ViewChangePublishPane, ButtonText == Resources.Done ? PublishPaneView.Models : _navigatedFromView);
                lazyLoader.ClearBimModels();
                lazyLoader.LazyLoadBimModels();
                return;
            }

            PubSub.Instance.Publish(Notification.PublishCancel);
        }
    }
}
