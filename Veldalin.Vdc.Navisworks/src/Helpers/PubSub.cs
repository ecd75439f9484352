/*
 * Keeps one process-wide set of subscriber objects and sends typed notifications to them. For each
 * registered subscriber, Publish casts the subscriber to the interface that matches a Notification
 * value, casts up to three untyped arguments to that method's parameter types, and calls it;
 * subscribers without the interface are skipped. Subscribe, both GetSubscribers overloads and both
 * Publish overloads take one shared lock, so registration and delivery never overlap across
 * threads. The second Publish overload sends only to subscribers whose exact runtime type is in a
 * given array, and it handles a smaller set of notifications. A failure during delivery is logged
 * and rethrown to the publisher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Models;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Navisworks.ViewModelsPublish;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    // https://stackoverflow.com/questions/13877600/proper-way-to-implement-singleton-in-net-4-5-8
    public sealed class PubSub
    {
        /// <summary>
        /// Lazy&lt;T&gt; built with only a factory uses the thread-safe execution-and-publication
        /// mode, so the private constructor runs exactly once, on the first read of Instance, even
        /// if several threads read it at the same time.
        /// </summary>
        private static readonly Lazy<PubSub> Lazy = new Lazy<PubSub>(() => new PubSub());
        /// <summary>
        /// Every caller gets this same object, and with it the one subscriber set.
        /// </summary>
        public static PubSub Instance => Lazy.Value;
        /// <summary>
        /// Holds each subscriber once: HashSet.Add ignores an object the set already holds by its
        /// equality, so subscribing the same object twice still gives one call per Publish. A
        /// HashSet keeps no defined order, so the order in which subscribers are called is not
        /// defined either.
        /// </summary>
        private readonly HashSet<ISubscriber> _subscribers = new HashSet<ISubscriber>();
        /// <summary>
        /// Guards every read and write of _subscribers in this class. It is static while the set
        /// belongs to the instance, but only one instance is ever created, so there is exactly one
        /// lock for one set.
        /// </summary>
        private static readonly object _lock = new object();

        /// <summary>
        /// Private, so the only instance is the one Lazy builds.
        /// </summary>
        private PubSub()
        {
        }

        /// <summary>
        /// Causes the notification subscriber to be registered and called when the notification is published
        /// </summary>
        public void Subscribe(ISubscriber subscriber)
        {
            // A Subscribe call from another thread waits here until any Publish in progress has
            // finished its whole loop, because Publish holds this lock throughout. A call made
            // from inside a handler on the publishing thread goes straight through, because a C#
            // lock can be taken again by the thread that already owns it.
            lock (_lock)
            {
                // Changing a HashSet while another thread enumerates it makes that enumeration
                // throw InvalidOperationException, and the lock keeps the two from overlapping.
                _subscribers.Add(subscriber);
            }
        }

        /// <summary>
        /// Get a list of subscribers
        /// </summary>
        public IList<ISubscriber> GetSubscribers()
        {
            // Returns a snapshot instead of the live set, so callers can enumerate the result
            // while other code subscribes.
            lock (_lock)
            {
                // source is the live set itself, so the copy has to be made before the lock is
                // released to reflect one consistent moment.
                var source = _subscribers;
                // Sizing the list to Count up front lets AddRange fill it without growing the
                // backing array.
                var list = new List<ISubscriber>(source.Count);
                list.AddRange(source);
                // Later changes to the returned list do not touch the registered set, and later
                // subscriptions do not appear in this list.
                return list;
            }
        }

        /// <summary>
        /// Get a list of subscribers by type
        /// </summary>
        /// <param name="types"></param>
        public IList<ISubscriber> GetSubscribers(Type[] types)
        {
            // Matches on exact runtime type, because Contains compares Type objects by equality. A
            // subscriber whose class derives from a listed type does not match, and neither does
            // one listed only by an interface type. For example, with types { typeof(A) }, an
            // instance of class B : A is left out.
            lock (_lock)
            {
                // ToList runs the deferred LINQ query at once, while the lock is still held, so
                // the result is a copy and the filter never runs later outside the lock.
                return _subscribers.Where(s => types.Contains(s.GetType())).ToList();
            }
        }

        /// <summary>
        /// Publishes a notification to all interested subscribers
        /// </summary>
        public void Publish(Notification notification, object a = null, object b = null, object c = null)
        {
            // The try covers the whole delivery. Any failure is logged with its stack trace before
            // it reaches the caller, whether it is an unknown notification, an argument cast that
            // fails, or an exception thrown by a handler.
            try
            {
                // Holding the lock for the entire loop delays Subscribe and GetSubscribers calls
                // from other threads until every subscriber has been called, so handlers always
                // run with the lock held.
                lock (_lock)
                {
                    // Iterates a copy from GetSubscribers rather than _subscribers itself. A
                    // handler that calls Subscribe on this thread can therefore add to the set
                    // without breaking this loop's enumerator, though the new subscriber is not
                    // called for the notification in progress. The nested lock inside
                    // GetSubscribers is taken again by the same thread, which the lock allows.
                    foreach (var subscriber in GetSubscribers())
                    {
                        // The switch runs once per subscriber. In each case, as gives null when
                        // the subscriber lacks that interface, and ?. then skips the whole call,
                        // including the casts of its arguments. A wrong argument type therefore
                        // only throws when at least one registered subscriber implements the
                        // interface. With no subscribers nothing in this switch runs at all, not
                        // even the default case.
                        switch (notification)
                        {
                            // A cast to a reference type lets null through, so
                            // Publish(Notification.AddActivity) with no argument passes null to
                            // each IAddActivity handler.
                            case Notification.AddActivity:
                                (subscriber as IAddActivity)?.AddActivity((VeldalinActivity)a);
                                break;
                            case Notification.AddRfiDrawings:
                                (subscriber as IAddRfiDrawings)?.AddRfiDrawings((VeldalinDrawing[])a);
                                break;
                            case Notification.AddSheets:
                                (subscriber as IAddSheets)?.AddSheets((VeldalinDrawing)a, (BimLevel)b);
                                break;
                            case Notification.AddViewpoints:
                                (subscriber as IAddViewpoints)?.AddViewpoints((ViewpointItemModel[])a);
                                break;
                            case Notification.ApplyFilter:
                                (subscriber as IApplyFilter)?.ApplyFilter((Filter)a);
                                break;
                            case Notification.CalibrateCancel:
                                (subscriber as ICalibrateCancel)?.CalibrateCancel((CalibrationSource)a);
                                break;
                            case Notification.CalibrateEnd:
                                (subscriber as ICalibrateEnd)?.CalibrateEnd((CalibrationSource)a, (Point2D)b, (Point2D)c);
                                break;
                            // Both notifications reach the same method with the same argument, so
                            // an ICalibrateStart subscriber cannot tell which of the two was
                            // published.
                            case Notification.CalibrateStart:
                            case Notification.CalibrateStartWithToolSet:
                                (subscriber as ICalibrateStart)?.CalibrateStart((CalibrationSource)a);
                                break;
                            case Notification.CalibrateResult:
                                (subscriber as ICalibrateResult)?.CalibrateResult((CalibrationSource)a, (Point2D)b, (Point2D)c);
                                break;
                            case Notification.CreateCommentViewpoint:
                                (subscriber as ICreateCommentViewpoint)?.CreateCommentViewpoint((string)a, (MentionableComment)b);
                                break;
                            case Notification.EditActivity:
                                (subscriber as IEditActivity)?.EditActivity((VeldalinActivity)a);
                                break;
                            // Notifications without a payload never read a, b or c, so any values
                            // passed with them are dropped without a check.
                            case Notification.FileNameChanged:
                                (subscriber as IFileNameChanged)?.FileNameChanged();
                                break;
                            case Notification.DeleteIssue:
                                (subscriber as IDeleteIssue)?.DeleteIssue((CoordinationIssue)a);
                                break;
                            // Unboxing needs the exact boxed type, so a must hold a boxed long.
                            // Publish(Notification.DeleteBimLevel, 5) throws InvalidCastException
                            // because the literal 5 boxes as int, while 5L works. The same rule
                            // applies to every long, bool, int and double argument below. A null
                            // in one of those slots throws NullReferenceException instead of
                            // passing a default value.
                            case Notification.DeleteBimLevel:
                                (subscriber as IDeleteBimLevel)?.DeleteBimLevel((long)a);
                                break;
                            case Notification.DeleteBimPlan:
                                (subscriber as IDeleteBimPlan)?.DeleteBimPlan((long)a);
                                break;
                            case Notification.DrawingWindowCloseClick:
                                (subscriber as IDrawingWindowCloseClick)?.DrawingWindowCloseClick();
                                break;
                            case Notification.ListIssueSelect:
                                (subscriber as IListIssueSelect)?.ListIssueSelect((CoordinationIssue)a);
                                break;
                            // An array cast accepts the exact element type, or a derived reference
                            // element type through array covariance. A List holding the same items
                            // throws InvalidCastException.
                            case Notification.OnGetBimModelRevisionPlans:
                                (subscriber as IOnGetBimModelRevisionPlans)?.OnGetBimModelRevisionPlans((BimModelRevisionPlan[])a, (bool)b);
                                break;
                            // Uses all three slots: plans in a, level ids in b and the flag in c.
                            // Leaving c out means unboxing a null bool, which throws.
                            case Notification.OnGetBimModelRevisionPlansByLevelId:
                                (subscriber as IOnGetBimModelRevisionPlansByLevelId)?.OnGetBimModelRevisionPlansByLevelId((BimModelRevisionPlan[])a, (long[])b, (bool)c);
                                break;
                            case Notification.GetIssue:
                                (subscriber as IGetIssue)?.GetIssue();
                                break;
                            case Notification.MessageAdd:
                                (subscriber as IMessageAdd)?.MessageAdd((FooterItemViewModel)a);
                                break;
                            case Notification.MessageAddActivity:
                                (subscriber as IMessageAddActivity)?.MessageAddActivity((FooterItemViewModel)a);
                                break;
                            case Notification.MessageAddPublish:
                                (subscriber as IMessageAddPublish)?.MessageAddPublish((FooterItemViewModel)a);
                                break;
                            case Notification.MessageAddSettings:
                                (subscriber as IMessageAddSettings)?.MessageAddSettings((FooterItemViewModel)a);
                                break;
                            case Notification.MessageGetBimFile:
                                (subscriber as IMessageGetBimFile)?.MessageGetBimFile((BimFileProcessResult)a);
                                break;
                            case Notification.MessageRemove:
                                (subscriber as IMessageRemove)?.MessageRemove((FooterItemViewModel)a);
                                break;
                            case Notification.MessageRemoveActivity:
                                (subscriber as IMessageRemoveActivity)?.MessageRemoveActivity((FooterItemViewModel)a);
                                break;
                            case Notification.MessageRemovePublish:
                                (subscriber as IMessageRemovePublish)?.MessageRemovePublish((FooterItemViewModel)a);
                                break;
                            case Notification.MessageRemoveSettings:
                                (subscriber as IMessageRemoveSettings)?.MessageRemoveSettings((FooterItemViewModel)a);
                                break;
                            case Notification.ModelChanged:
                                (subscriber as IModelChanged)?.ModelChanged((string)a);
                                break;
                            case Notification.ModelViewChange:
                                (subscriber as IModelViewChange)?.ModelViewChange((ModelViewChangeEventData)a);
                                break;
                            case Notification.OnCheckTokenFileExists:
                                (subscriber as IOnCheckTokenFileExists)?.OnCheckTokenFileExists((bool)a);
                                break;
                            case Notification.OnDeleteIssue:
                                (subscriber as IOnDeleteIssue)?.OnDeleteIssue((CoordinationIssue)a, (bool)b);
                                break;
                            case Notification.OnDeleteBimFile:
                                (subscriber as IOnDeleteBimFile)?.OnDeleteBimFile((bool)a);
                                break;
                            case Notification.OnDeleteBimLevel:
                                (subscriber as IOnDeleteBimLevel)?.OnDeleteBimLevel((long)a, (bool)b);
                                break;
                            case Notification.OnDeleteBimModel:
                                (subscriber as IOnDeleteBimModel)?.OnDeleteBimModel((bool)a);
                                break;
                            case Notification.OnDeleteBimModelRevisionPlan:
                                (subscriber as IOnDeleteBimModelRevisionPlan)?.OnDeleteBimModelRevisionPlan((long)a, (bool)b);
                                break;
                            case Notification.OnDeleteBimPlan:
                                (subscriber as IOnDeleteBimPlan)?.OnDeleteBimPlan((long)a, (bool)b);
                                break;
                            case Notification.OnDeleteComment:
                                (subscriber as IOnDeleteComment)?.OnDeleteComment((long)a, (bool)b);
                                break;
                            case Notification.OnDeleteBimViewpointAssociation:
                                (subscriber as IOnDeleteBimViewpointAssociation)?.OnDeleteBimViewpointAssociation((VeldalinItem)a, (bool)b);
                                break;
                            case Notification.OnGetAssignees:
                                (subscriber as IOnGetAssignees)?.OnGetAssignees((VeldalinUser[])a, (bool)b);
                                break;
                            case Notification.OnGetAssigneeCompanies:
                                (subscriber as IOnGetAssigneeCompanies)?.OnGetAssigneeCompanies((VeldalinCompany[])a, (bool)b);
                                break;
                            case Notification.OnGetBimModelRevisionViewpoints:
                                (subscriber as IOnGetBimModelRevisionViewpoints)?.OnGetBimModelRevisionViewpoints((BimModelRevisionViewpoint[])a, (bool)b);
                                break;
                            case Notification.OnGetBimViewFolders:
                                (subscriber as IOnGetBimViewFolders)?.OnGetBimViewFolders((BimViewFolder[])a, (bool)b);
                                break;
                            case Notification.OnGetCompanies:
                                (subscriber as IOnGetCompanies)?.OnGetCompanies((VeldalinCompany[])a, (bool)b);
                                break;
                            case Notification.OnGetCompany:
                                (subscriber as IOnGetCompany)?.OnGetCompany((VeldalinCompany)a, (bool)b);
                                break;
                            case Notification.OnGetIssueFeed:
                                (subscriber as IOnGetIssueFeed)?.OnGetIssueFeed((VeldalinActivity[])a, (bool)b);
                                break;
                            case Notification.OnGetMentionableUsers:
                                (subscriber as IOnGetMentionableUsers)?.OnGetMentionableUsers((VeldalinUser[])a, (bool)b);
                                break;
                            // This payload must be a List<VeldalinObservationAssignee> or a
                            // subclass of it. Most collection payloads in this switch are arrays,
                            // but an array here throws InvalidCastException.
                            case Notification.OnGetObservationAssignees:
                                (subscriber as IOnGetObservationAssignees)?.OnGetObservationAssignees((List<VeldalinObservationAssignee>)a, (bool)b);
                                break;
                            case Notification.OnGetObservationTypes:
                                (subscriber as IOnGetObservationTypes)?.OnGetObservationTypes((List<VeldalinObservationType>)a, (bool)b);
                                break;
                            case Notification.OnGetProjectFeed:
                                (subscriber as IOnGetProjectFeed)?.OnGetProjectFeed((VeldalinActivity[])a, (bool)b);
                                break;
                            case Notification.OnGetDrawings:
                                (subscriber as IOnGetDrawings)?.OnGetDrawings((VeldalinDrawing[])a, (bool)b, (bool)c);
                                break;
                            case Notification.OnGetDrawingAreas:
                                (subscriber as IOnGetDrawingAreas)?.OnGetDrawingAreas((VeldalinDrawingArea[])a, (bool)b);
                                break;
                            case Notification.OnGetEvents:
                                (subscriber as IOnGetEvents)?.OnGetEvents((VeldalinEvent[])a, (bool)b);
                                break;
                            case Notification.OnGetBimFile:
                                (subscriber as IOnGetBimFile)?.OnGetBimFile((BimFile)a, (bool)b);
                                break;
                            case Notification.OnGetBimModels:
                                (subscriber as IOnGetBimModels)?.OnGetBimModels((BimModel[])a, (bool)b);
                                break;
                            case Notification.OnGetBimLevels:
                                (subscriber as IOnGetBimLevels)?.OnGetBimLevels((BimLevel[])a, (bool)b);
                                break;
                            case Notification.OnGetFilterAssignees:
                                (subscriber as IOnGetFilterAssignees)?.OnGetFilterAssignees((CoordinationIssueFilterItem[])a, (bool)b);
                                break;
                            case Notification.OnGetFilterLocations:
                                (subscriber as IOnGetFilterLocations)?.OnGetFilterLocations((CoordinationIssueFilterItem[])a, (bool)b);
                                break;
                            case Notification.OnGetFilterSources:
                                (subscriber as IOnGetFilterSources)?.OnGetFilterSources((CoordinationIssueFilterItem[])a, (bool)b);
                                break;
                            case Notification.OnGetIssue:
                                (subscriber as IOnGetIssue)?.OnGetIssue((CoordinationIssue)a, (bool)b);
                                break;
                            case Notification.OnGetIssues:
                                (subscriber as IOnGetIssues)?.OnGetIssues((CoordinationIssue[])a, (bool)b);
                                break;
                            case Notification.OnGetLocations:
                                (subscriber as IOnGetLocations)?.OnGetLocations((VeldalinLocation[])a, (bool)b);
                                break;
                            case Notification.OnGetProject:
                                (subscriber as IOnGetProject)?.OnGetProject((VeldalinProject)a, (bool)b);
                                break;
                            case Notification.OnGetProjects:
                                (subscriber as IOnGetProjects)?.OnGetProjects((VeldalinProject[])a, (bool)b);
                                break;
                            case Notification.OnGetProjectConfiguration:
                                (subscriber as IOnGetProjectConfiguration)?.OnGetProjectConfiguration((VeldalinProjectConfiguration)a, (bool)b);
                                break;
                            case Notification.OnGetRfi:
                                (subscriber as IOnGetRfi)?.OnGetRfi((VeldalinRfi)a, (bool)b);
                                break;
                            case Notification.OnGetRfis:
                                (subscriber as IOnGetRfis)?.OnGetRfis((VeldalinRfi[])a, (bool)b);
                                break;
                            case Notification.OnGetRfiManagers:
                                (subscriber as IOnGetRfiManagers)?.OnGetRfiManagers((VeldalinRfiUser[])a, (bool)b);
                                break;
                            case Notification.OnGetTrades:
                                (subscriber as IOnGetTrades)?.OnGetTrades((VeldalinTrade[])a, (bool)b);
                                break;
                            case Notification.OnGetUser:
                                (subscriber as IOnGetUser)?.OnGetUser((VeldalinUser)a, (bool)b);
                                break;
                            case Notification.OnLinkItem:
                                (subscriber as IOnLinkItem)?.OnLinkItem((CoordinationIssueLinkedItem)a, (bool)b);
                                break;
                            case Notification.OnPatchIssue:
                                (subscriber as IOnPatchIssue)?.OnPatchIssue((CoordinationIssuePatch)a, (bool)b);
                                break;
                            case Notification.OnPatchBimLevel:
                                (subscriber as IOnPatchBimLevel)?.OnPatchBimLevel((BimLevel)a, (bool)b);
                                break;
                            case Notification.OnPatchBimModelRevision:
                                (subscriber as IOnPatchBimModelRevision)?.OnPatchBimModelRevision((BimModelRevision)a, (bool)b);
                                break;
                            case Notification.OnPatchComment:
                                (subscriber as IOnPatchComment)?.OnPatchComment((VeldalinComment)a, (bool)b);
                                break;
                            case Notification.OnPostIssue:
                                (subscriber as IOnPostIssue)?.OnPostIssue((CoordinationIssue)a, (bool)b);
                                break;
                            case Notification.OnPostIssueAssignment:
                                (subscriber as IOnPostIssueAssignment)?.OnPostIssueAssignment((CoordinationIssueAssignment)a, (bool)b);
                                break;
                            case Notification.OnPostNestedBimViewFolders:
                                (subscriber as IOnPostNestedBimViewFolders)?.OnPostNestedBimViewFolders((BimViewFolder[])a, (bool)b);
                                break;
                            case Notification.OnPostBimFile:
                                (subscriber as IOnPostBimFile)?.OnPostBimFile((BimFile)a, (bool)b);
                                break;
                            case Notification.OnPostBimGeometryFileBundle:
                                (subscriber as IOnPostBimGeometryFileBundle)?.OnPostBimGeometryFileBundle((BimGeometryFileBundle)a, (bool)b);
                                break;
                            case Notification.OnPostBimLevel:
                                (subscriber as IOnPostBimLevel)?.OnPostBimLevel((BimLevel)a, (bool)b);
                                break;
                            // Both arrays have the same type and are passed by position, so the
                            // publisher's order of a and b alone decides which array lands in
                            // which parameter. Swapping them compiles and runs without error.
                            case Notification.OnPostBimLevels:
                                (subscriber as IOnPostBimLevels)?.OnPostBimLevels((BimLevel[])a, (BimLevel[])b, (bool)c);
                                break;
                            case Notification.OnPostBimModel:
                                (subscriber as IOnPostBimModel)?.OnPostBimModel((BimModel)a, (bool)b);
                                break;
                            case Notification.OnPostBimModelRevision:
                                (subscriber as IOnPostBimModelRevision)?.OnPostBimModelRevision((BimModelRevision)a, (bool)b);
                                break;
                            case Notification.OnPostBimModelRevisionPlans:
                                (subscriber as IOnPostBimModelRevisionPlans)?.OnPostBimModelRevisionPlans((BimModelRevisionPlan[])a, (bool)b);
                                break;
                            case Notification.OnPostBimPlan:
                                (subscriber as IOnPostBimPlan)?.OnPostBimPlan((BimPlan)a, (bool)b);
                                break;
                            case Notification.OnPostBimPlans:
                                (subscriber as IOnPostBimPlans)?.OnPostBimPlans((BimPlan[])a, (BimPlan[])b, (bool)c);
                                break;
                            case Notification.OnPostBimViewpoint:
                                (subscriber as IOnPostBimViewpoint)?.OnPostBimViewpoint((BimViewpoint)a, (bool)b);
                                break;
                            case Notification.OnPostBimViewpoints:
                                (subscriber as IOnPostBimViewpoints)?.OnPostBimViewpoints((BimViewpoint[])a, (bool)b);
                                break;
                            case Notification.OnPostBimViewpointAssociation:
                                (subscriber as IOnPostBimViewpointAssociation)?.OnPostBimViewpointAssociation((bool)a);
                                break;
                            case Notification.OnPostBimModelRevisionViewpointsAssociation:
                                (subscriber as IOnPostBimModelRevisionViewpointsAssociation)?.OnPostBimModelRevisionViewpointsAssociation((bool)a);
                                break;
                            case Notification.OnPostComment:
                                (subscriber as IOnPostComment)?.OnPostComment((VeldalinComment)a, (bool)b);
                                break;
                            case Notification.OnPostObservation:
                                (subscriber as IOnPostObservation)?.OnPostObservation((VeldalinObservation)a, (bool)b);
                                break;
                            case Notification.OnPostRfi:
                                (subscriber as IOnPostRfi)?.OnPostRfi((VeldalinRfi)a, (bool)b);
                                break;
                            case Notification.OnSelectIssues:
                                (subscriber as IOnSelectIssues)?.OnSelectIssues((CoordinationIssue[])a, (bool)b);
                                break;
                            case Notification.OnSelectFeed:
                                (subscriber as IOnSelectFeed)?.OnSelectFeed((VeldalinActivity[])a, (bool)b);
                                break;
                            // Passes two issue arrays by position, like OnPostBimLevels, with the
                            // flag moved to c.
                            case Notification.OnSyncIssues:
                                (subscriber as IOnSyncIssues)?.OnSyncIssues((CoordinationIssue[])a, (CoordinationIssue[])b, (bool)c);
                                break;
                            // Passes two strings in a and b; either may be null. The flag in c
                            // must be a boxed bool.
                            case Notification.OnUploadPath:
                                (subscriber as IOnUploadPath)?.OnUploadPath((string)a, (string)b, (bool)c);
                                break;
                            // Needs an actual Dictionary<string, string>. Another IDictionary
                            // implementation throws InvalidCastException.
                            case Notification.OnUploadPaths:
                                (subscriber as IOnUploadPaths)?.OnUploadPaths((Dictionary<string, string>)a, (bool)b);
                                break;
                            case Notification.PatchIssue:
                                (subscriber as IPatchIssue)?.PatchIssue((CoordinationIssuePatch)a);
                                break;
                            case Notification.PatchBimLevel:
                                (subscriber as IPatchBimLevel)?.PatchBimLevel((BimLevel)a);
                                break;
                            case Notification.PostIssue:
                                (subscriber as IPostIssue)?.PostIssue((CoordinationIssue)a);
                                break;
                            case Notification.PostObservation:
                                (subscriber as IPostObservation)?.PostObservation((VeldalinObservation)a);
                                break;
                            case Notification.PostRfi:
                                (subscriber as IPostRfi)?.PostRfi((VeldalinRfi)a);
                                break;
                            case Notification.PostBimLevel:
                                (subscriber as IPostBimLevel)?.PostBimLevel((BimLevel)a);
                                break;
                            case Notification.PostBimLevels:
                                (subscriber as IPostBimLevels)?.PostBimLevels((BimLevel[])a);
                                break;
                            case Notification.PostBimPlan:
                                (subscriber as IPostBimPlan)?.PostBimPlan((BimPlan)a);
                                break;
                            case Notification.PostBimPlans:
                                (subscriber as IPostBimPlans)?.PostBimPlans((BimPlan[])a);
                                break;
                            case Notification.ProjectChange:
                                (subscriber as IProjectChange)?.ProjectChange();
                                break;
                            case Notification.PublishCancel:
                                (subscriber as IPublishCancel)?.PublishCancel();
                                break;
                            case Notification.PublishComplete:
                                (subscriber as IPublishComplete)?.PublishComplete();
                                break;
                            // a must hold a boxed int. A boxed long or a boxed double fails to
                            // unbox.
                            case Notification.PublishError:
                                (subscriber as IPublishError)?.PublishError((int)a);
                                break;
                            // Progress must arrive as a boxed double.
                            // Publish(Notification.PublishProgress, 50) throws
                            // InvalidCastException because 50 boxes as int, while 50.0 or 0.5 is
                            // accepted. This method neither checks nor scales the range.
                            case Notification.PublishProgress:
                                (subscriber as IPublishProgress)?.PublishProgress((double)a);
                                break;
                            case Notification.PublishStart:
                                (subscriber as IPublishStart)?.PublishStart();
                                break;
                            case Notification.PublishUpload:
                                (subscriber as IPublishUpload)?.PublishUpload();
                                break;
                            case Notification.RefreshRequest:
                                (subscriber as IRefreshRequest)?.RefreshRequest();
                                break;
                            // When no second argument is given, b is null, and unboxing it to bool
                            // throws NullReferenceException. The flag must therefore always be
                            // supplied.
                            case Notification.RibbonButtonPressed:
                                (subscriber as IRibbonButtonPressed)?.RibbonButtonPressed((string)a, (bool)b);
                                break;
                            case Notification.SaveArchive:
                                (subscriber as ISaveArchive)?.SaveArchive();
                                break;
                            case Notification.SaveModelPicking:
                                (subscriber as ISaveModelPicking)?.SaveModelPicking();
                                break;
                            case Notification.StartPolling:
                                (subscriber as IStartPolling)?.StartPolling();
                                break;
                            case Notification.SyncIssues:
                                (subscriber as ISyncIssues)?.SyncIssues((CoordinationIssue[])a);
                                break;
                            case Notification.UploadPaths:
                                (subscriber as IUploadPaths)?.UploadPaths((string[])a);
                                break;
                            case Notification.UploadPath:
                                (subscriber as IUploadPath)?.UploadPath((string)a);
                                break;
                            case Notification.ViewChange:
                                (subscriber as IViewChange)?.ViewChange((PluginView)a);
                                break;
                            case Notification.ViewChangeActivityPane:
                                (subscriber as IViewChangeActivityPane)?.ViewChangeActivityPane((ActivityPaneView)a);
                                break;
                            case Notification.ViewChangePublishPane:
                                (subscriber as IViewChangePublishPane)?.ViewChangePublishPane((PublishPaneView)a);
                                break;
                            case Notification.ViewChangeSettingsPane:
                                (subscriber as IViewChangeSettingsPane)?.ViewChangeSettingsPane((SettingsPaneView)a);
                                break;
                            // A Notification value with no case here throws on the first
                            // subscriber, so later subscribers are never called. The catch below
                            // logs the exception and rethrows it. Each new Notification member
                            // therefore needs a case here, and also one in the filtered overload
                            // if it is to be published there.
                            default:
                                throw new ArgumentOutOfRangeException(nameof(notification), notification, null);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Logs before rethrowing, so the failure is recorded even if the caller swallows
                // the exception.
                LogHelper.Log.Error("Exception caught in PubSub.Instance.Publish():", exception);
                // throw with no operand keeps the original stack trace. Subscribers after the
                // failing one in this pass do not receive the notification. By this point the lock
                // statement has already released the lock.
                throw;
            }
        }

        /// <summary>
        /// Publishes a notification to a filtered list of interested subscribers
        /// </summary>
        /// <remarks>This is a mirror of the Publish method that allows for registered types filtering.</remarks>
        public void Publish(Notification notification, Type[] registeredTypes, object a = null, object b = null)
        {
            // Same structure as the first overload, but delivery goes only to subscribers whose
            // exact runtime type is in registeredTypes, and only a and b can carry arguments.
            try
            {
                lock (_lock)
                {
                    // A null or empty filter notifies nobody, not everybody: the method returns
                    // without calling any subscriber and without raising an error.
                    if (registeredTypes == null || registeredTypes.Length == 0) return;
                    // GetSubscribers(Type[]) compares exact runtime types, so listing a base class
                    // or an interface selects nothing. The array must name the concrete classes of
                    // the subscribers to reach.
                    foreach (var subscriber in GetSubscribers(registeredTypes))
                    {
                        // Only eight notifications have cases here. Publishing any other one
                        // through this overload, with at least one matching subscriber, ends in
                        // the exception from the default case.
                        switch (notification)
                        {
                            // The casts follow the same rules as in the first overload. The only
                            // difference is which subscribers reach this switch.
                            case Notification.ModelViewChange:
                                (subscriber as IModelViewChange)?.ModelViewChange((ModelViewChangeEventData)a);
                                break;
                            case Notification.OnDeleteBimViewpointAssociation:
                                (subscriber as IOnDeleteBimViewpointAssociation)?.OnDeleteBimViewpointAssociation((VeldalinItem)a, (bool)b);
                                break;
                            case Notification.OnPostBimModelRevisionPlans:
                                (subscriber as IOnPostBimModelRevisionPlans)?.OnPostBimModelRevisionPlans((BimModelRevisionPlan[])a, (bool)b);
                                break;
                            // Takes only a bool in a; anything in b is ignored for this
                            // notification.
                            case Notification.OnPostBimModelRevisionViewpointsAssociation:
                                (subscriber as IOnPostBimModelRevisionViewpointsAssociation)?.OnPostBimModelRevisionViewpointsAssociation((bool)a);
                                break;
                            case Notification.OnPostBimViewpoint:
                                (subscriber as IOnPostBimViewpoint)?.OnPostBimViewpoint((BimViewpoint)a, (bool)b);
                                break;
                            case Notification.OnPostBimViewpointAssociation:
                                (subscriber as IOnPostBimViewpointAssociation)?.OnPostBimViewpointAssociation((bool)a);
                                break;
                            case Notification.OnUploadPaths:
                                (subscriber as IOnUploadPaths)?.OnUploadPaths((Dictionary<string, string>)a, (bool)b);
                                break;
                            case Notification.ViewChangePublishPane:
                                (subscriber as IViewChangePublishPane)?.ViewChangePublishPane((PublishPaneView)a);
                                break;
                            // Reached for notifications that only the unfiltered overload handles,
                            // for example Notification.AddActivity.
                            default:
                                throw new ArgumentOutOfRangeException(nameof(notification), notification, null);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Joins the names of the filter types for the log message, so two listed types
                // named TypeA and TypeB log as "TypeA,TypeB". The message shows which subscribers
                // the call was aimed at.
                var types = registeredTypes?.Select(t => t.Name)?.ToArray() ?? new[] { string.Empty };
                LogHelper.Log.Error($"Exception caught in PubSub.Instance.Publish(): {string.Join(",", types)}", exception);
                // Rethrows with the original stack trace after logging, as the first overload
                // does.
                throw;
            }
        }
    }
}
