/*
 * Plain data carriers that publish-pane view models pass to each other when they switch views. A
 * ModelViewChangeEventData names the source and target views and carries one of the parameter
 * classes below as an untyped object. A receiver such as PublishConfirmViewModel ignores events
 * not aimed at its own view and reads the parameter only when it has the type it expects. Every
 * collection property is get-only and starts empty, so a sender fills it with Add instead of
 * assigning a list, and a receiver never finds it null.
 */
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System.Collections.Generic;

namespace Veldalin.Vdc.Navisworks.ViewModelsPublish
{
    /// <summary>
    /// Model view change event data
    /// </summary>
    public class ModelViewChangeEventData
    {
        /// <summary>
        /// PublishConfirmViewModel stores this value so that its Back command returns to whichever
        /// view sent the event.
        /// </summary>
        public PublishPaneView NavigatingFrom { get; set; }
        /// <summary>
        /// Receivers compare this with their own view and drop the event on a mismatch, keeping
        /// whatever state they already hold.
        /// </summary>
        public PublishPaneView NavigatingTo { get; set; }
        /// <summary>
        /// Untyped, so it must be the class the target expects (a ConfirmViewNavigationParameter
        /// for PublishConfirm); any other type or null is ignored without an error.
        /// </summary>
        public object Parameter { get; set; }
    }

    /// <summary>
    /// Model view navigation parameter
    /// </summary>
    public class ModelViewNavigationParameter
    {
        public BimModel BimModel { get; set; }
        /// <summary>
        /// The confirm view sets this to true when it moves on to PublishVersionOrEdit after the
        /// user confirms a new version.
        /// </summary>
        public bool IsPublishVersionView { get; set; }
    }

    /// <summary>
    /// Create view navigation parameter
    /// </summary>
    public class CreateViewNavigationParameter
    {
        public BimModel BimModel { get; set; }
        public BimViewpoint HomeViewpoint { get; set; }
        public bool IsPublishingNewModel { get; set; }
        public Boundary MinBoundary { get; set; }
        public Boundary MaxBoundary { get; set; }
        public Boundary Rotation { get; set; }
        public Status Status { get; set; }
        /// <summary>
        /// These lists start empty and cannot be replaced, so callers add items to them.
        /// </summary>
        public List<BimPlanItemViewModel> Plans { get; } = new List<BimPlanItemViewModel>();
        public List<Models.ViewpointItemModel> Viewpoints { get; } = new List<Models.ViewpointItemModel>();
    }

    /// <summary>
    /// Edit view navigation parameter
    /// </summary>
    public class EditViewNavigationParameter
    {
        /// <summary>
        /// Nothing here computes these flags or lists; the sender must keep them consistent with
        /// the revision properties it sets.
        /// </summary>
        public bool IsHomeViewpointChanged { get; set; }
        public bool IsStatusChanged { get; set; }
        public bool IsSheetDataChanged { get; set; }
        public bool IsViewpointsDataChanged { get; set; }

        public BimModel CurrentBimModel { get; set; }
        public BimModelRevision CurrentBimModelRevision { get; set; }
        public BimModelRevision UpdatedBimModelRevision { get; set; }
        public BimViewpoint HomeViewpoint { get; set; }
        public List<BimPlanItemViewModel> BimPlansAdded { get; } = new List<BimPlanItemViewModel>();
        public List<BimPlanItemViewModel> BimPlansDeleted { get; } = new List<BimPlanItemViewModel>();
        public List<BimViewpoint> DeletedViewpointsToAssociate { get; } = new List<BimViewpoint>();
        public List<BimViewpoint> DeletedViewpointsToDisassociate { get; } = new List<BimViewpoint>();
        public List<Models.ViewpointItemModel> Viewpoints { get; } = new List<Models.ViewpointItemModel>();
        public List<Models.ViewpointItemModel> ViewpointsAdded { get; } = new List<Models.ViewpointItemModel>();
        public List<Models.ViewpointItemModel> ViewpointsDeleted { get; } = new List<Models.ViewpointItemModel>();
    }

    /// <summary>
    /// Confirm view navigation parameter
    /// </summary>
    public class ConfirmViewNavigationParameter
    {
        public BimModel BimModel { get; set; }
        /// <summary>
        /// Its Id is used to find and delete the matching file extraction on Continue, so it must
        /// be set before that command runs.
        /// </summary>
        public BimModelRevision Revision { get; set; }
    }

    /// <summary>
    /// Update view navigation parameter
    /// </summary>
    public class UpdateViewNavigationParameter
    {
        public BimModel BimModel { get; set; }
        public BimViewpoint HomeViewpoint { get; set; }
        public bool IsLocalPublish { get; set; }
        public Status Status { get; set; }
        public List<BimPlanItemViewModel> Plans { get; } = new List<BimPlanItemViewModel>();
        public List<BimViewpoint> DeletedBimViewpoints { get; } = new List<BimViewpoint>();
        public List<Models.ViewpointItemModel> Viewpoints { get; } = new List<Models.ViewpointItemModel>();
    }
}
