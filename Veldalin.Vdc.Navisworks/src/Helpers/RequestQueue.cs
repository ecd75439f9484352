/*
 * Sends requests to the Veldalin service one at a time. Each public request method queues a
 * notification tag with its argument and then tries to dispatch. ProcessNextQueueItem takes one
 * item off the queue, hands it to a newly created mediator and then waits until a matching On...
 * callback reports the outcome. A callback puts a failed item back at the end of the queue and
 * calls QueueItemProcessed, which frees the queue. After a failure the queue is held behind a
 * footer retry prompt until the user chooses Retry all. Nothing is dispatched until a bim file has
 * arrived through OnGetBimFile or OnPostBimFile.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.Helpers
{
    /// <summary>
    /// Implements both the request interfaces and their completion callbacks, so one instance both
    /// accepts work and learns whether each dispatched item succeeded.
    /// </summary>
    public class RequestQueue :
        IDeleteIssue,
        ISubscriber,
        IDeleteBimPlan,
        IDeleteBimLevel,
        IOnDeleteIssue,
        IOnDeleteBimLevel,
        IOnDeleteBimPlan,
        IOnGetBimFile,
        IOnPostBimFile,
        IOnPostBimPlan,
        IOnPatchIssue,
        IOnPatchBimLevel,
        IOnPostIssue,
        IOnPostObservation,
        IOnPostRfi,
        IOnPostBimLevels,
        IOnPostBimPlans,
        IOnSyncIssues,
        IOnUploadPaths,
        IOnUploadPath,
        IPatchIssue,
        IPatchBimLevel,
        IPostIssue,
        IPostObservation,
        IPostRfi,
        IPostBimLevel,
        IPostBimPlan,
        IPostBimLevels,
        IPostBimPlans,
        ISyncIssues,
        IUploadPaths,
        IUploadPath
    {
        /// <summary>
        /// Each entry pairs a request kind with its argument boxed as object. The dispatch switch
        /// casts the argument back by kind, so the argument type queued must match its tag or the
        /// cast throws.
        /// </summary>
        private readonly Queue<Tuple<Notification, object>> _queue = new Queue<Tuple<Notification, object>>();
        /// <summary>
        /// True from dispatch until QueueItemProcessed runs, so only one item is ever outstanding.
        /// </summary>
        private bool _isProcessing;
        /// <summary>
        /// Set after a failed item. While it is true, a dispatch attempt shows the retry prompt
        /// instead of sending anything.
        /// </summary>
        private bool _retry;
        /// <summary>
        /// Null until a bim file callback succeeds. Its company and project ids address most
        /// requests, and it gates all dispatch.
        /// </summary>
        private BimFile _bimFile;
        /// <summary>
        /// A single prompt instance is kept so that the object added to the footer is the same one
        /// OnRetry later removes.
        /// </summary>
        private readonly FooterItemViewModel _retryPrompt;
        private readonly ILazyLoader lazyLoader;

        public RequestQueue(ILazyLoader lazyLoader)
        {
            this.lazyLoader = lazyLoader;

            _retryPrompt = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorSendUpdatesToVeldalin,
                ButtonText = Resources.RetryAll,
                Action = OnRetry,
            };
        }

        public void DeleteIssue(CoordinationIssue issue)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.DeleteIssue, issue));
            ProcessNextQueueItem();
        }

        public void DeleteBimLevel(long levelId)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.DeleteBimLevel, levelId));
            ProcessNextQueueItem();
        }

        public void DeleteBimPlan(long bimPlanId)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.DeleteBimPlan, bimPlanId));
            ProcessNextQueueItem();
        }

        public void PatchIssue(CoordinationIssuePatch issue)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PatchIssue, issue));
            ProcessNextQueueItem();
        }

        public void PatchBimLevel(BimLevel bimLevel)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PatchBimLevel, bimLevel));
            ProcessNextQueueItem();
        }

        public void PostIssue(CoordinationIssue issue)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostIssue, issue));
            ProcessNextQueueItem();
        }

        public void PostObservation(VeldalinObservation observation)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostObservation, observation));
            ProcessNextQueueItem();
        }

        public void PostRfi(VeldalinRfi rfi)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostRfi, rfi));
            ProcessNextQueueItem();
        }

        public void PostBimLevel(BimLevel level)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostBimLevel, level));
            ProcessNextQueueItem();
        }

        public void PostBimPlan(BimPlan plan)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostBimPlan, plan));
            ProcessNextQueueItem();
        }

        public void UploadPaths(string[] paths)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.UploadPaths, paths));
            ProcessNextQueueItem();
        }

        public void UploadPath(string path)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.UploadPath, path));
            ProcessNextQueueItem();
        }

        public void SyncIssues(CoordinationIssue[] issues)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.SyncIssues, issues));
            ProcessNextQueueItem();
        }

        /// <summary>
        /// Sends at most one queued item per call and returns early when busy, when no bim file is
        /// known or when the queue is empty. For example, if A and B are queued and A fails, A is
        /// queued again behind B, the prompt appears, and Retry all then sends B followed by A.
        /// </summary>
        private void ProcessNextQueueItem()
        {
            if (_isProcessing || !(_bimFile is object) || _queue.Count <= 0)
            {
                return;
            }

            // Every attempt made in the retry state publishes the prompt again, including the one
            // triggered by a new request.
            if (_retry)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _retryPrompt);
                return;
            }

            // Busy is set before the mediator call so that callbacks, and any requests queued
            // meanwhile, cannot start a second dispatch.
            var (notification, args) = _queue.Dequeue();
            _isProcessing = true;
            switch (notification)
            {
                case Notification.DeleteIssue:
                    new IssuesMediator().DeleteIssue(_bimFile.CompanyId, (CoordinationIssue)args);
                    break;

                case Notification.DeleteBimLevel:
                    // Level and plan requests take their ids from the lazy loader's bim file,
                    // although dispatch still requires _bimFile to be set.
                    new BimLevelsMediator().DeleteBimLevel(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, (long)args);
                    break;

                case Notification.DeleteBimPlan:
                    new BimPlansMediator().DeleteBimPlan(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, (long)args);
                    break;

                case Notification.PatchIssue:
                    new IssuesMediator().PatchIssue(_bimFile.CompanyId, _bimFile.ProjectId, (CoordinationIssuePatch)args);
                    break;

                case Notification.PatchBimLevel:
                    new BimLevelsMediator().PatchBimLevel(_bimFile.CompanyId, _bimFile.ProjectId, (BimLevel)args);
                    break;

                case Notification.PostIssue:
                    new IssuesMediator().PostIssue(_bimFile.CompanyId, _bimFile.ProjectId, (CoordinationIssue)args);
                    break;

                case Notification.PostObservation:
                    // The returned task is not awaited, so the queue stays busy until a completion
                    // callback calls QueueItemProcessed.
                    new ObservationsMediator().PostObservationAsync(_bimFile.CompanyId, _bimFile.ProjectId, (VeldalinObservation)args).IgnoreExceptions();
                    break;

                case Notification.PostRfi:
                    new RfiMediator().PostRfi(_bimFile.CompanyId, _bimFile.ProjectId, (VeldalinRfi)args);
                    break;

                case Notification.PostBimLevel:
                    // A single level goes through the batch call as a one-element array.
                    new BimLevelsMediator().PostBimLevelBatch(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, new[] { (BimLevel)args });
                    break;

                case Notification.PostBimPlan:
                    new BimPlansMediator().PostBimPlan(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, (BimPlan)args);
                    break;

                case Notification.PostBimLevels:
                    new BimLevelsMediator().PostBimLevelBatch(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, (BimLevel[])args);
                    break;

                case Notification.PostBimPlans:
                    new BimPlansMediator().PostBimPlans(lazyLoader.BimFile.CompanyId, lazyLoader.BimFile.ProjectId, (BimPlan[])args);
                    break;

                case Notification.SyncIssues:
                    new IssuesMediator().SyncIssues(_bimFile.CompanyId, _bimFile.ProjectId, (CoordinationIssue[])args);
                    break;

                case Notification.UploadPaths:
                    new S3Mediator().UploadPaths(_bimFile.CompanyId, _bimFile.ProjectId, (string[])args);
                    break;

                case Notification.UploadPath:
                    // Single uploads always use a PNG content type and a fixed snapshot file name.
                    new S3Mediator().UploadPath(_bimFile.CompanyId, _bimFile.ProjectId, (string)args, "image/png", "snapshot.png");
                    break;
            }
        }

        /// <summary>
        /// Clears the retry state and removes the prompt before resuming, so the next dispatch
        /// sends work instead of showing the prompt again.
        /// </summary>
        private void OnRetry()
        {
            _retry = false;
            PubSub.Instance.Publish(Notification.MessageRemove, _retryPrompt);
            ProcessNextQueueItem();
        }

        /// <summary>
        /// A failure only sets the retry flag. Clearing busy and trying the next item then shows
        /// the prompt, which stops further work until the user retries.
        /// </summary>
        private void QueueItemProcessed(bool success)
        {
            if (!success)
            {
                _retry = true;
            }

            _isProcessing = false;
            ProcessNextQueueItem();
        }

        /// <summary>
        /// The failed item is queued again before QueueItemProcessed runs. That enqueue cannot
        /// dispatch while busy is still set, so the item waits at the end of the queue.
        /// </summary>
        public void OnDeleteBimLevel(long levelId, bool success)
        {
            if (!success)
            {
                DeleteBimLevel(levelId);
            }

            QueueItemProcessed(success);
        }

        public void OnDeleteBimPlan(long bimPlanId, bool success)
        {
            if (!success)
            {
                DeleteBimPlan(bimPlanId);
            }

            QueueItemProcessed(success);
        }

        public void OnDeleteIssue(CoordinationIssue issue, bool success)
        {
            if (!success)
            {
                DeleteIssue(issue);
            }

            QueueItemProcessed(success);
        }

        public void OnPatchIssue(CoordinationIssuePatch issue, bool success)
        {
            if (!success)
            {
                PatchIssue(issue);
            }

            QueueItemProcessed(success);
        }

        public void OnPatchBimLevel(BimLevel bimLevel, bool success)
        {
            if (!success)
            {
                PatchBimLevel(bimLevel);
            }

            QueueItemProcessed(success);
        }

        public void OnPostIssue(CoordinationIssue issue, bool success)
        {
            if (!success)
            {
                PostIssue(issue);
            }

            QueueItemProcessed(success);
        }

        public void OnPostObservation(VeldalinObservation observation, bool success)
        {
            if (!success)
            {
                PostObservation(observation);
            }

            QueueItemProcessed(success);
        }

        public void OnPostRfi(VeldalinRfi rfi, bool success)
        {
            if (!success)
            {
                PostRfi(rfi);
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// The dictionary's keys are queued again as the paths. A null or empty dictionary queues
        /// nothing, though a failure still raises the retry prompt.
        /// </summary>
        public void OnUploadPaths(Dictionary<string, string> uuids, bool success)
        {
            if (!success && uuids != null && uuids.Any())
            {
                UploadPaths(uuids.Keys.ToArray());
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// A failed single upload is queued again and reported as a success. No retry prompt
        /// appears, and the path is tried again once the items ahead of it have run.
        /// </summary>
        public void OnUploadPath(string path, string uuid, bool success)
        {
            if (!success)
            {
                UploadPath(path);
                QueueItemProcessed(true);
                return;
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// Failures are queued again whatever the overall flag says, while only that flag decides
        /// whether the retry prompt appears.
        /// </summary>
        public void OnSyncIssues(CoordinationIssue[] successes, CoordinationIssue[] failures, bool success)
        {
            if (failures.Length > 0)
            {
                SyncIssues(failures);
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// Only a successful result replaces the bim file. This callback does not dispatch, so
        /// items queued earlier wait for the next request or completion.
        /// </summary>
        public void OnGetBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
            }
        }

        /// <summary>
        /// Like OnGetBimFile, a failed result leaves any earlier bim file in place and starts no
        /// dispatch.
        /// </summary>
        public void OnPostBimFile(BimFile bimFile, bool success)
        {
            if (success)
            {
                _bimFile = bimFile;
            }
        }

        /// <summary>
        /// Also used by OnPostBimLevels to queue the failed part of a batch as a new batch.
        /// </summary>
        public void PostBimLevels(BimLevel[] levels)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostBimLevels, levels));
            ProcessNextQueueItem();
        }

        public void PostBimPlans(BimPlan[] plans)
        {
            _queue.Enqueue(new Tuple<Notification, object>(Notification.PostBimPlans, plans));
            ProcessNextQueueItem();
        }

        public void OnPostBimLevels(BimLevel[] result, BimLevel[] errors, bool success)
        {
            // The failed levels are queued again as a new batch. A request that failed before
            // reaching the service reports null errors and re-queues nothing; success alone
            // decides whether a retry is needed.
            if (errors?.Length > 0)
            {
                PostBimLevels(errors);
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// Only the failed plans are sent again, as a new batch. Plans that succeeded are not
        /// resent, while success alone decides whether a retry is needed.
        /// </summary>
        public void OnPostBimPlans(BimPlan[] plans, BimPlan[] errors, bool success)
        {
            if (errors.Length > 0)
            {
                PostBimPlans(errors);
            }

            QueueItemProcessed(success);
        }

        /// <summary>
        /// A failed plan is queued again and sets the retry state, so it waits behind the prompt
        /// like every other failed request.
        /// </summary>
        public void OnPostBimPlan(BimPlan bimPlan, bool success)
        {
            if (!success)
            {
                PostBimPlan(bimPlan);
            }

            QueueItemProcessed(success);
        }
    }
}
