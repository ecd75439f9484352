/*
 * Bridges the UI and the coordination-issues service: each request method opens a pipe client with
 * this object as its callback target, stores it in _clients under a Method key, and forwards the
 * call. The matching On* callback closes that client through PipeFactory.EnsureClose and
 * republishes the result on PubSub for subscribers. Writes also show a loading footer message and
 * swap it for a success message when the service reports success. If opening or calling the client
 * throws, the request logs the exception and calls its own callback with a failure result, so
 * subscribers always get a reply. SyncIssues and OnSyncIssues loop over fixed-size batches, using
 * the shared waiting, success and failure lists as state between calls.
 */
using Veldalin.Vdc.Navisworks.CoordinationIssuesService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Implements the service callback interface, so every On* method here is invoked either by the
    /// pipe with the service's answer or directly by the matching request's catch block.
    /// </summary>
    public class IssuesMediator : MediatorBase, ICoordinationIssuesServiceCallback
    {
        /// <summary>
        /// Company and project of the sync run in progress, saved on its first batch so
        /// OnSyncIssues can request the following batches.
        /// </summary>
        long _companyId;
        long _projectId;
        /// <summary>
        /// One client per kind of request. Dictionary.Add throws while an entry for that kind is
        /// still present, so a second request of the same kind before its callback has run falls
        /// into the catch path and reports failure.
        /// </summary>
        readonly Dictionary<Method, CoordinationIssuesServiceClient> _clients = new Dictionary<Method, CoordinationIssuesServiceClient>();

        /// <summary>
        /// Issues of the current sync run not yet answered by the service; a non-empty list means a
        /// run is in progress.
        /// </summary>
        readonly List<CoordinationIssue> _waitingToSyncIssues = new List<CoordinationIssue> { };
        readonly List<CoordinationIssue> _successIssues = new List<CoordinationIssue> { };
        readonly List<CoordinationIssue> _failedIssues = new List<CoordinationIssue> { };

        /// <summary>
        /// Batch size for SyncIssues: 45 issues go out as batches of 20, 20 and 5.
        /// </summary>
        readonly int _takeAmount = 20;

        /// <summary>
        /// Footer messages are kept as instances because MessageRemove is published with the same
        /// object that MessageAdd published earlier.
        /// </summary>
        readonly FooterItemViewModel _creating = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = $"{Resources.Creating}..." };
        readonly FooterItemViewModel _created = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = Resources.IssueCreatedSuccessfully, Timeout = true };

        readonly FooterItemViewModel _deleting = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = $"{Resources.Deleting}..." };
        readonly FooterItemViewModel _deleted = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = Resources.IssueDeletedSuccessfully, Timeout = true };

        readonly FooterItemViewModel _updating = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = $"{Resources.Updating}..." };
        readonly FooterItemViewModel _updated = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = Resources.IssueUpdatedSuccessfully, Timeout = true };

        readonly FooterItemViewModel _syncing = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = $"{Resources.CreatingIssues}..." };
        readonly FooterItemViewModel _synced = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = Resources.SuccessfullyCreatedNewIssues, Timeout = true };

        readonly FooterItemViewModel _exporting = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = $"{Resources.Exporting}..." };
        /// <summary>
        /// Assigned in the constructor rather than inline: their Action points at the instance
        /// method OnExportDismiss, and a field initializer cannot refer to instance members.
        /// </summary>
        readonly FooterItemViewModel _exported;
        readonly FooterItemViewModel _exportFailed;

        public IssuesMediator()
        {
            _exported = new FooterItemViewModel { Icon = FooterItemIcon.Success, Message = $"{Resources.ReportGenerateEmailWhenReady}", ButtonText = Resources.OK, Action = OnExportDismiss };
            _exportFailed = new FooterItemViewModel { Icon = FooterItemIcon.Error, Message = $"{Resources.ErrorGeneratingReport} {Resources.PleaseContactIfPersists}", ButtonText = Resources.OK, Action = OnExportDismiss };
        }

        /// <summary>
        /// Sends the single-issue request; the answer arrives later in OnGetIssue. On any
        /// exception, subscribers receive a null issue with success false.
        /// </summary>
        public void GetIssue(long companyId, long projectId, long issueId)
        {
            try
            {
                _clients.Add(Method.OnGetIssue, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnGetIssue].GetIssue(companyId, projectId, issueId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetIssue(null, false);
            }
        }

        /// <summary>
        /// Unlike the other callbacks, closing the client is wrapped in its own try/catch, so a
        /// close failure is logged and the issue is still published.
        /// </summary>
        public void OnGetIssue(CoordinationIssue issue, bool success)
        {
            try
            {
                PipeFactory.EnsureClose(_clients, Method.OnGetIssue);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
            }

            PubSub.Instance.Publish(Notification.OnGetIssue, issue, success);
        }

        /// <summary>
        /// The filter list is copied to an array for the service call; a null list throws inside
        /// the try and is reported as a failed, empty result.
        /// </summary>
        public void GetIssues(long companyId, long projectId, List<CoordinationIssueFilterItem> sources)
        {
            try
            {
                _clients.Add(Method.OnGetIssues, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnGetIssues].GetIssues(companyId, projectId, sources.ToArray());
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetIssues(new CoordinationIssue[] { }, false);
            }
        }

        /// <summary>
        /// Closes before publishing, so a subscriber that immediately requests issues again can Add
        /// a new OnGetIssues client.
        /// </summary>
        public void OnGetIssues(CoordinationIssue[] issues,  bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetIssues);

            PubSub.Instance.Publish(Notification.OnGetIssues, issues, success);
        }

        /// <summary>
        /// Asks the service for the given issue ids within one issue file; failures publish an
        /// empty array.
        /// </summary>
        public void SelectIssues(long companyId, long projectId, long coordinationIssueFileId, List<long> ids)
        {
            try
            {
                _clients.Add(Method.OnSelectIssues, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnSelectIssues].SelectIssues(companyId, projectId, coordinationIssueFileId, ids.ToArray());
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnSelectIssues(new CoordinationIssue[] { }, false);
            }
        }

        public void OnSelectIssues(CoordinationIssue[] issues, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnSelectIssues);

            PubSub.Instance.Publish(Notification.OnSelectIssues, issues, success);
        }

        /// <summary>
        /// The creating message is published before the try so that the failure path's OnPostIssue
        /// always has a message to remove.
        /// </summary>
        public void PostIssue(long companyId, long projectId, CoordinationIssue issue)
        {
            PubSub.Instance.Publish(Notification.MessageAdd, _creating);

            try
            {
                _clients.Add(Method.OnPostIssue, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnPostIssue].PostIssue(companyId, projectId, issue);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnPostIssue(issue, false);
            }
        }

        /// <summary>
        /// Publishes the result before closing the client, and adds the created message only on
        /// success; on failure the loading message just disappears.
        /// </summary>
        public void OnPostIssue(CoordinationIssue issue, bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _creating);
            PubSub.Instance.Publish(Notification.OnPostIssue, issue, success);

            if (success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _created);
            }

            PipeFactory.EnsureClose(_clients, Method.OnPostIssue);
        }

        /// <summary>
        /// Same flow as PostIssue, but the body is a patch object and the callback echoes that
        /// patch back to subscribers.
        /// </summary>
        public void PatchIssue(long companyId, long projectId, CoordinationIssuePatch issue)
        {
            PubSub.Instance.Publish(Notification.MessageAdd, _updating);

            try
            {
                _clients.Add(Method.OnPatchIssue, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnPatchIssue].PatchIssue(companyId, projectId, issue);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnPatchIssue(issue, false);
            }
        }

        public void OnPatchIssue(CoordinationIssuePatch issue, bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _updating);
            PubSub.Instance.Publish(Notification.OnPatchIssue, issue, success);

            if (success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _updated);
            }

            PipeFactory.EnsureClose(_clients, Method.OnPatchIssue);
        }

        /// <summary>
        /// Takes no project id; the service call receives only the company and the issue itself.
        /// </summary>
        public void DeleteIssue(long companyId, CoordinationIssue issue)
        {
            PubSub.Instance.Publish(Notification.MessageAdd, _deleting);

            try
            {
                _clients.Add(Method.OnDeleteIssue, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnDeleteIssue].DeleteIssue(companyId, issue);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnDeleteIssue(issue, false);
            }
        }

        public void OnDeleteIssue(CoordinationIssue issue, bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _deleting);
            PubSub.Instance.Publish(Notification.OnDeleteIssue, issue, success);

            if (success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _deleted);
            }

            PipeFactory.EnsureClose(_clients, Method.OnDeleteIssue);
        }

        /// <summary>
        /// Filter requests store their clients under OnFilterIssue* keys, while their answers come
        /// through the OnGetFilter* callbacks at the end of the class, which close those same keys.
        /// </summary>
        public void FilterIssueAssignee(long companyId, long projectId, long bimfileId)
        {
            try
            {
                _clients.Add(Method.OnFilterIssueAssignee, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnFilterIssueAssignee].GetFilterAssignees(companyId, projectId, bimfileId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetFilterAssignees(Array.Empty<CoordinationIssueFilterItem>(), false);
            }
        }

        public void FilterIssueLocation(long companyId, long projectId, long bimfileId)
        {
            try
            {
                _clients.Add(Method.OnFilterIssueLocation, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnFilterIssueLocation].GetFilterLocation(companyId, projectId, bimfileId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetFilterLocations(Array.Empty<CoordinationIssueFilterItem>(), false);
            }
        }

        public void FilterIssueSource(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnFilterIssueSource, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnFilterIssueSource].GetFilterSources(companyId, projectId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetFilterSources(Array.Empty<CoordinationIssueFilterItem>(), false);
            }
        }

        /// <summary>
        /// Starts or continues a batched sync. On the first call the waiting list is empty, so all
        /// given issues are queued, earlier results are cleared and the ids are saved. On recursive
        /// calls from OnSyncIssues the list is not empty and the issues argument is not queued
        /// again, because it is already the head of the list.
        /// </summary>
        public void SyncIssues(long companyId, long projectId, CoordinationIssue[] issues)
        {
            PubSub.Instance.Publish(Notification.MessageAdd, _syncing);

            try
            {
                if (!_waitingToSyncIssues.Any())
                {
                    _waitingToSyncIssues.AddRange(issues);
                    _failedIssues.Clear();
                    _successIssues.Clear();

                    _companyId = companyId;
                    _projectId = projectId;
                }

                _clients.Add(Method.OnSyncIssues, PipeFactory.CreateCoordinationIssuesPipe(this));
                // Sends only the first _takeAmount waiting issues; the rest wait for later rounds
                // driven by OnSyncIssues.
                _clients[Method.OnSyncIssues].SyncIssues(companyId, projectId, _waitingToSyncIssues.Take(_takeAmount).ToArray());
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                // Every issue passed in is reported as failed. On the first call that is the whole
                // set, so the run ends at once; on a later round it is the current batch, so the
                // loop moves on to the remaining issues.
                OnSyncIssues(new CoordinationIssue[] { }, issues, false);
            }
        }

        /// <summary>
        /// Collects each batch's results and, while issues remain, sends the next batch.
        /// Subscribers get one OnSyncIssues notification only at the end, with every success and
        /// failure of the run.
        /// </summary>
        public void OnSyncIssues(CoordinationIssue[] successes, CoordinationIssue[] failures, bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _syncing);

            _failedIssues.AddRange(failures);
            _successIssues.AddRange(successes);

            // Answered issues leave the waiting list by Guid. An issue that comes back in neither
            // array stays and is sent again in the next batch.
            foreach (var _fIssue in failures)
            {
                _waitingToSyncIssues.RemoveAll(i => i.Guid == _fIssue.Guid);
            }

            foreach (var _sIssue in successes)
            {
                _waitingToSyncIssues.RemoveAll(i => i.Guid == _sIssue.Guid);
            }

            if (_waitingToSyncIssues.Count > 0)
            {
                // The client for this batch must be closed before recursing, because SyncIssues
                // adds a new client under the same OnSyncIssues key.
                PipeFactory.EnsureClose(_clients, Method.OnSyncIssues);

                SyncIssues(_companyId, _projectId, _waitingToSyncIssues.Take(_takeAmount).ToArray());
            }
            else 
            {
                _waitingToSyncIssues.Clear();

                // The success flag published here belongs to the last batch only. Earlier failed
                // batches show up through the failures array instead.
                PubSub.Instance.Publish(Notification.OnSyncIssues, _successIssues.ToArray(), _failedIssues.ToArray(), success);

                // The synced message needs both a successful last batch and no failed issue in the
                // whole run.
                if (success && _failedIssues.Count == 0) 
                {
                    PubSub.Instance.Publish(Notification.MessageAdd, _synced);
                }

                PipeFactory.EnsureClose(_clients, Method.OnSyncIssues);
            }
        }

        public void GetAssignees(long companyId, long projectId)
        {
            try
            {
                _clients.Add(Method.OnGetAssignees, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnGetAssignees].GetAssignees(companyId, projectId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetAssignees(new CoordinationIssueUser[] { }, false);
            }
        }

        /// <summary>
        /// Turns service users into VeldalinUser objects. A user with Name "Site Lead" and
        /// CompanyName "Steelworks" gets NameAndCompany "Site Lead (Steelworks)".
        /// </summary>
        public void OnGetAssignees(CoordinationIssueUser[] users, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetAssignees);

            var _users = new VeldalinUser[] { };

            // On failure the users argument is not read, so the failure path's empty array and any
            // service answer give the same empty result.
            if (success) 
            {
                _users = users.Select(user => new VeldalinUser
                { 
                    Id = user.Id, 
                    Name = user.Name, 
                    Company = user.CompanyName, 
                    NameAndCompany = $"{user.Name} ({user.CompanyName})" 
                }).ToArray();
            }

            PubSub.Instance.Publish(Notification.OnGetAssignees, _users, success);
        }

        /// <summary>
        /// Looks up the companies that issues can be assigned to, scoped to a company, a project
        /// and a BIM file.
        /// </summary>
        public void GetAssigneeCompanies(long companyId, long projectId, long bimFileId)
        {
            try
            {
                _clients.Add(Method.OnGetAssigneeCompanies, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnGetAssigneeCompanies].GetAssigneeCompanies(companyId, projectId, bimFileId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnGetAssigneeCompanies(new CoordinationIssueCompany[] { }, false);
            }
        }

        public void OnGetAssigneeCompanies(CoordinationIssueCompany[] companies, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnGetAssigneeCompanies);

            VeldalinCompany[] _companies = new VeldalinCompany[] { };

            if (success)
            {
                // The service gives company ids as strings: "1234" becomes 1234, while an id that
                // is not numeric or is null becomes -1.
                _companies = companies.Select(company => new VeldalinCompany 
                { 
                    Id = long.TryParse(company.Id, out long _id) ? _id : -1, 
                    Name = company.Name 

                }).ToArray();
            }

            PubSub.Instance.Publish(Notification.OnGetAssigneeCompanies, _companies, success);
        }

        /// <summary>
        /// Links an RFI to an issue, passing the rfiId as the linked item id with the fixed item
        /// type "rfi".
        /// </summary>
        public void LinkItem(long companyId, long projectId, long issueId, long rfiId)
        {
            try
            {
                _clients.Add(Method.OnLinkItem, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnLinkItem].LinkItem(companyId, projectId, issueId, rfiId, "rfi");
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnLinkItem(null, false);
            }
        }

        /// <summary>
        /// On the failure path linkedItem is null, so subscribers must check success before using
        /// it.
        /// </summary>
        public void OnLinkItem(CoordinationIssueLinkedItem linkedItem, bool success)
        {
            PubSub.Instance.Publish(Notification.OnLinkItem, linkedItem, success);

            PipeFactory.EnsureClose(_clients, Method.OnLinkItem);
        }

        /// <summary>
        /// Export only starts a report on the service side; the success message tells the user the
        /// report arrives by email.
        /// </summary>
        public void ExportPdf(long companyId, long projectId, long coordinationIssueFileId)
        {
            PubSub.Instance.Publish(Notification.MessageAdd, _exporting);

            try
            {
                _clients.Add(Method.OnExportPdf, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnExportPdf].ExportPdf(companyId, projectId, coordinationIssueFileId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnExportPdf(false);
            }
        }

        /// <summary>
        /// Shows the exported or failed message, each with an OK button; unlike the other success
        /// messages, neither sets Timeout.
        /// </summary>
        public void OnExportPdf(bool success)
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _exporting);

            if (success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _exported);
            }
            else
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _exportFailed);
            }

            PipeFactory.EnsureClose(_clients, Method.OnExportPdf);
        }

        /// <summary>
        /// Shared by both export messages, so it removes both; only the one actually shown has any
        /// effect.
        /// </summary>
        void OnExportDismiss()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _exportFailed);
            PubSub.Instance.Publish(Notification.MessageRemove, _exported);
        }

        /// <summary>
        /// Assigns a user to an issue; failures publish a null assignment.
        /// </summary>
        public void PostIssueAssignment(long companyId, long projectId, long issueId, long assigneeId)
        {
            try
            {
                _clients.Add(Method.OnPostIssueAssignment, PipeFactory.CreateCoordinationIssuesPipe(this));
                _clients[Method.OnPostIssueAssignment].PostIssueAssignment(companyId, projectId, issueId, assigneeId);
            }
            catch (Exception exception)
            {
                LogMediatorException(exception);
                OnPostIssueAssignment(null, false);
            }
        }

        public void OnPostIssueAssignment(CoordinationIssueAssignment coordinationIssueAssignment, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostIssueAssignment);

            PubSub.Instance.Publish(Notification.OnPostIssueAssignment, coordinationIssueAssignment, success);
        }

        /// <summary>
        /// Answers FilterIssueAssignee: closes its client, then passes the filter items on
        /// unchanged.
        /// </summary>
        public void OnGetFilterAssignees(CoordinationIssueFilterItem[] items, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnFilterIssueAssignee);

            PubSub.Instance.Publish(Notification.OnGetFilterAssignees, items, success);
        }

        public void OnGetFilterLocations(CoordinationIssueFilterItem[] items, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnFilterIssueLocation);

            PubSub.Instance.Publish(Notification.OnGetFilterLocations, items, success);
        }

        public void OnGetFilterSources(CoordinationIssueFilterItem[] items, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnFilterIssueSource);

            PubSub.Instance.Publish(Notification.OnGetFilterSources, items, success);
        }

        /// <summary>
        /// Keys for _clients, one per request kind. Each key is named after the callback that
        /// closes its client.
        /// </summary>
        enum Method
        {
            OnDeleteIssue,
            OnExportPdf,
            OnFilterIssueAssignee,
            OnFilterIssueLocation,
            OnFilterIssueSource,
            OnGetAssignees,
            OnGetAssigneeCompanies,
            OnGetIssue,
            OnGetIssues,
            OnLinkItem,
            OnPatchIssue,
            OnPostIssue,
            OnPostIssueAssignment,
            OnSelectIssues,
            OnSyncIssues
        }
    }
}
