/*
 * Handles the confirmation step before a new version of a BIM model is published. ModelViewChange
 * stores the source view, the model and the revision when a ConfirmViewNavigationParameter arrives
 * for the PublishConfirm view, and both commands rely on that call having come first. Back only
 * sends the pane to the stored source view. Continue starts deleting the extraction tied to the
 * stored revision and moves Navisworks to the current revision's first viewpoint. It then switches
 * the pane, starts loading folders, viewpoints and plans, and finally broadcasts a ModelViewChange
 * event that carries the model to the next view.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Linq;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    /// <summary>
    /// Publish confirm view model
    /// </summary>
    public class PublishConfirmViewModel : ViewModels.BaseViewModel, IModelViewChange, ISubscriber
    {
        #region Properties

        /// <summary>
        /// The caller view
        /// </summary>
        private PublishPaneView _navigatedFromView;

        /// <summary>
        /// The current bim model
        /// </summary>
        private BimModel _bimModel;

        /// <summary>
        /// The revision to confirm
        /// </summary>
        private BimModelRevision _bimModelRevision;

        /// <summary>
        /// The back command
        /// </summary>
        public RelayCommand BackClick { get; }

        /// <summary>
        /// The continue command
        /// </summary>
        public RelayCommand ContinueClick { get; }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        public PublishConfirmViewModel(ILazyLoader lazyLoader, IVeldalinLogger logger) : base(lazyLoader, logger)
        {
            // The command parameter is ignored; both handlers work only from state stored by
            // ModelViewChange.
            BackClick = new RelayCommand(_ => OnBackClick());
            ContinueClick = new RelayCommand(_ => OnContinueClick());
        }

        #region IModelViewChange implementation

        /// <summary>
        /// The model view change listener
        /// </summary>
        public void ModelViewChange(ModelViewChangeEventData modelViewChangeEventData)
        {
            if(modelViewChangeEventData.NavigatingTo != PublishPaneView.PublishConfirm)
            {
                return;
            }

            // A parameter of any other type, or null, leaves the earlier model, revision and
            // source view in place.
            if (modelViewChangeEventData.Parameter is ConfirmViewNavigationParameter data)
            {
                _navigatedFromView = modelViewChangeEventData.NavigatingFrom;
                _bimModel = data.BimModel;
                _bimModelRevision = data.Revision;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Callback method for Back button
        /// </summary>
        void OnBackClick()
        {
            _logger.Verbose("Publish version confirm canceled by user");
            // If no event was ever accepted, this field still holds the enum's default value.
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, _navigatedFromView);
        }

        /// <summary>
        /// Deletes the version extraction
        /// so that we can initiate a new extraction
        /// </summary>
        private async void DeleteExtraction()
        {
            // Being async void, this method is not awaited by Continue, which keeps going while
            // the lookup and delete are still pending; any exception here does not reach the
            // caller.
            BimFileExtractionsMediator bimFileExtractionsMediator = new BimFileExtractionsMediator();
            var fileExtractions = await bimFileExtractionsMediator.GetBimFileExtractionsAsync(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, lazyLoader.BimFile.Id);
            // When Data is null the ?. gives null and nothing is deleted; otherwise Find takes the
            // first extraction whose BimModelRevisionId matches the stored revision.
            var currentRevisionExtraction = fileExtractions.Data?.Find((BimFileExtraction extraction) => extraction.BimModelRevisionId == _bimModelRevision.Id);

            if (currentRevisionExtraction != null)
            {
                await bimFileExtractionsMediator.DeleteBimFileExtractionAsync(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, currentRevisionExtraction.Id);
            }
        }

        /// <summary>
        /// Callback method for Continue button
        /// </summary>
        void OnContinueClick()
        {
            _logger.Verbose("Publish version confirmed by user");
            // This call returns at its first await, so the deletion overlaps the navigation and
            // loading below.
            DeleteExtraction();
            MoveToHomeViewPoint();
            // The pane switches views first, and the ModelViewChange event carrying its data is
            // published last.
            PubSub.Instance.Publish(Notification.ViewChangePublishPane, PublishPaneView.PublishVersionOrEdit);
            lazyLoader.LazyLoadBimViewFolders();

            BimViewpointsMediator bimViewpointsMediator = new BimViewpointsMediator();
            // Both loads use the current revision of the stored model, not the Revision passed in
            // the navigation parameter.
            bimViewpointsMediator.GetBimModelRevisionViewpoints(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimModel.CurrentRevision.Id);

            BimModelRevisionPlansMediator bimModelRevisionPlansMediator = new BimModelRevisionPlansMediator();
            bimModelRevisionPlansMediator.GetBimModelRevisionPlans(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, _bimModel.CurrentRevision.Id);

            // NavigatingFrom is set to Models rather than PublishConfirm, so a Back from the next
            // view skips this confirm step.
            ModelViewChangeEventData eventData = new ModelViewChangeEventData
            {
                Parameter = new ModelViewNavigationParameter
                {
                    BimModel = _bimModel,
                    IsPublishVersionView = true
                },
                NavigatingFrom = PublishPaneView.Models,
                NavigatingTo = PublishPaneView.PublishVersionOrEdit
            };

            PubSub.Instance.Publish(Notification.ModelViewChange, eventData);
        }

        /// <summary>
        /// Navigates to the home viewpoint.
        /// </summary>
        private void MoveToHomeViewPoint()
        {
            // This reads the model's current revision, not the confirmed _bimModelRevision, and
            // its Viewpoints list must not be null.
            BimModelRevision bimModelRevision = _bimModel.CurrentRevision;
            // The first viewpoint is treated as the home viewpoint. An empty list gives null, which
            // the null checks below cover.
            BimViewpoint homeViewpoint = bimModelRevision.Viewpoints.FirstOrDefault();
            // With no viewpoint, camera and redline data become empty strings rather than null and
            // are passed on as they are.
            string cameraData = homeViewpoint != null ? homeViewpoint.CameraData : string.Empty;
            // Section data comes from the revision itself, so it is applied even when there is no
            // home viewpoint.
            string sectionsData = NavisworksViews.GetSectionsDataFromRevision(bimModelRevision);
            string redlines = homeViewpoint != null ? homeViewpoint.RedlinesData : string.Empty;
            NavisworksViews.MoveToViewpoint(cameraData, sectionsData, redlines);
        }

        #endregion
    }
}
