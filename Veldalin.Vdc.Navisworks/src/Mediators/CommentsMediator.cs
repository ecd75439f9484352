/*
 * Sends comment operations on coordination issues, plus a lookup of mentionable users, to a
 * comments service over pipes and republishes each reply through PubSub. Each request method
 * stores a new pipe in _clients under its Method key and calls the service; the matching On*
 * callback closes that pipe and publishes the result. Each request method that creates a pipe
 * tracks whether its Add succeeded. A failure goes through the callback only when this call owns
 * the stored pipe; otherwise the failure is published directly and _clients is left untouched.
 */
using System;
using System.Collections.Generic;
using Veldalin.Vdc.Navisworks.CommentsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class CommentsMediator : MediatorBase, ICommentsServiceCallback
    {
        public void DeleteComment(long companyId, long projectId, long commentId, long coordinationIssueId)
        {
            var added = false;
            try
            {
                _clients.Add(Method.OnDeleteComment, PipeFactory.CreateCommentsPipe(this));
                // Set only after Add succeeds, so the catch can tell whether the pipe under this
                // key belongs to this call.
                added = true;
                // The topic type is fixed to "CoordinationIssue", and the issue id is passed as
                // the topic id.
                _clients[Method.OnDeleteComment].DeleteComment(companyId, projectId, commentId,"CoordinationIssue", coordinationIssueId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // When Add failed, -1L is published directly; the L suffix keeps the value a long,
                // like the commentId the callback publishes.
                if (added)
                    OnDeleteComment(commentId: -1, success: false);
                else
                    PubSub.Instance.Publish(Notification.OnDeleteComment, -1L, false);
            }
        }

        public void OnDeleteComment(long commentId, bool success)
        {
            // The indexer throws if no pipe is stored under this key, which is why calls whose Add
            // failed never reach this callback.
            PipeFactory.EnsureClose(_clients[Method.OnDeleteComment]);
            _clients.Remove(Method.OnDeleteComment);
            PubSub.Instance.Publish(Notification.OnDeleteComment, commentId, success);
        }

        public void PatchComment(long companyId, long projectId, VeldalinComment veldalinComment, long coordinationIssueId)
        {
            var added = false;
            try
            {
                _clients.Add(Method.OnPatchComment, PipeFactory.CreateCommentsPipe(this));
                added = true;
                _clients[Method.OnPatchComment].PatchComment(companyId, projectId, veldalinComment, "CoordinationIssue", topicId: coordinationIssueId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                if (added)
                    OnPatchComment(null, false);
                else
                    PubSub.Instance.Publish(Notification.OnPatchComment, (VeldalinComment)null, false);
            }
        }

        public void OnPatchComment(VeldalinComment comment, bool success)
        {
            PipeFactory.EnsureClose(_clients[Method.OnPatchComment]);
            _clients.Remove(Method.OnPatchComment);
            PubSub.Instance.Publish(Notification.OnPatchComment, comment, success);
        }

        /// <summary>
        /// General form that accepts any topic type; the overload below fixes it to coordination
        /// issues.
        /// </summary>
        public void PostComment(long companyId, long projectId, VeldalinComment comment, string topicType, long topicId)
        {
            var added = false;
            try
            {
                _clients.Add(Method.OnPostComment, PipeFactory.CreateCommentsPipe(this));
                added = true;
                _clients[Method.OnPostComment].PostComment(companyId, projectId, comment, topicType, topicId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                if (added)
                    OnPostComment(null, false);
                else
                    PubSub.Instance.Publish(Notification.OnPostComment, (VeldalinComment)null, false);
            }
        }

     
        /// <summary>
        /// Delegates with topicType "CoordinationIssue", so its pipe and failure handling are those
        /// of the general PostComment.
        /// </summary>
        public void PostComment(long companyId, long projectId, VeldalinComment comment, long coordinationIssueId)
        {
            try
            {
                PostComment(companyId: companyId, projectId: projectId, comment, topicType: "CoordinationIssue", topicId: coordinationIssueId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnPostComment(null, false);
            }
        }

        public void OnPostComment(VeldalinComment comment, bool success)
        {
            // Unlike the other callbacks here, this hands the dictionary and key to EnsureClose
            // instead of indexing _clients directly.
            PipeFactory.EnsureClose(_clients, Method.OnPostComment);
            PubSub.Instance.Publish(Notification.OnPostComment, comment, success);
        }

        public void GetMentionableUsers(long companyId, long projectId)
        {
            var added = false;
            try
            {
                _clients.Add(Method.OnGetMentionableUsers, PipeFactory.CreateCommentsPipe(this));
                added = true;
                // Mentionable users are requested for the "CoordinationIssue" topic type.
                _clients[Method.OnGetMentionableUsers].GetMentionableUsers(companyId, projectId, "CoordinationIssue");
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Both failure paths publish an empty user array rather than null.
                if (added)
                    OnGetMentionableUsers(Array.Empty<VeldalinUser>(), false);
                else
                    PubSub.Instance.Publish(Notification.OnGetMentionableUsers, Array.Empty<VeldalinUser>(), false);
            }
        }

        public void OnGetMentionableUsers(VeldalinUser[] users, bool success)
        {
            PipeFactory.EnsureClose(_clients[Method.OnGetMentionableUsers]);
            _clients.Remove(Method.OnGetMentionableUsers);
            PubSub.Instance.Publish(Notification.OnGetMentionableUsers, users, success);
        }

        /// <summary>
        /// Holds at most one pipe per kind of request, keyed by the callback's Method name.
        /// </summary>
        private readonly Dictionary<Method, CommentsServiceClient> _clients = new();
        private enum Method
        {
            OnDeleteComment,
            OnGetMentionableUsers,
            OnPatchComment,
            OnPostComment
        }
    }
}
