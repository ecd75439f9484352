/*
 * Uploads files through the S3 service, either a single path reported to caller-supplied actions
 * or a batch of paths reported through PubSub. State for each request lives in three dictionaries
 * keyed by Method: the client, plus the success and failure actions for single uploads.
 * OnUploadPath closes its client and removes all three entries itself, so the next single upload
 * can start once it completes. Batch uploads use the shared EnsureClose helper like the other
 * mediators. Failures in both flows are logged and reported through the same completion methods.
 */
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.S3Service;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class S3Mediator : MediatorBase, IS3ServiceCallback
    {
        private enum Method
        {
            OnUploadPaths,
            OnUploadPath,
        }

        private readonly Dictionary<Method, S3ServiceClient> _clients = new Dictionary<Method, S3ServiceClient>();
        /// <summary>
        /// Actions registered by UploadPathImproved. They are invoked with the path and the uuid
        /// received in OnUploadPath.
        /// </summary>
        private readonly Dictionary<Method, Action<string, string>> _actionsOnSuccess = new Dictionary<Method, Action<string, string>>();
        private readonly Dictionary<Method, Action<string, string>> _actionsOnFailure = new Dictionary<Method, Action<string, string>>();

        #region UploadPath

        public void UploadPathImproved(
            long companyId,
            long projectId,
            string path,
            string mimeType,
            string responseFilename,
            Action<string, string> onSuccess,
            Action<string, string> onFailure)
        {
            // A second upload while one is pending fails on its own; the pending one goes on.
            if (_actionsOnFailure.ContainsKey(Method.OnUploadPath))
            {
                // string.Empty is passed in place of a uuid.
                onFailure(path, string.Empty);
                return;
            }

            try
            {
                // Callbacks are stored before the pipe is created so the completion path can find
                // them.
                _actionsOnSuccess.Add(Method.OnUploadPath, onSuccess);
                _actionsOnFailure.Add(Method.OnUploadPath, onFailure);
                _clients.Add(Method.OnUploadPath, PipeFactory.CreateS3Pipe(this));
                _clients[Method.OnUploadPath].UploadPath(companyId, projectId, path, mimeType, responseFilename);
             }
            catch (Exception e)
            {
                HandleException(e);
                // Completing here runs onFailure and removes every entry added before the throw.
                // With all keys cleared, the next upload is not refused by the guard.
                OnUploadPath(path, string.Empty, false);
            }
        }

        public void OnUploadPath(string path, string uuid, bool success)
        {
            S3ServiceClient client;
            // TryGetValue is used because the client is missing when CreateS3Pipe threw.
            if (_clients.TryGetValue(Method.OnUploadPath, out client))
            {
                PipeFactory.EnsureClose(client);
            }

            // PubSub is used only when no callback was registered.
            bool handledByCallback = false;

            // Both actions are added as a pair. When they are present the result goes to one of
            // them, and the PubSub publish below is skipped.
            if (success
             && _actionsOnSuccess.ContainsKey(Method.OnUploadPath))
            {
                _actionsOnSuccess[Method.OnUploadPath](path, uuid);
                handledByCallback = true;
            }
            else if (_actionsOnFailure.ContainsKey(Method.OnUploadPath))
            {
                _actionsOnFailure[Method.OnUploadPath](path, uuid);
                handledByCallback = true;
            }

            // Entries are removed only after the action has run. An action that starts another
            // upload still meets the guard and gets its own onFailure.
            _clients.Remove(Method.OnUploadPath);
            _actionsOnSuccess.Remove(Method.OnUploadPath);
            _actionsOnFailure.Remove(Method.OnUploadPath);

            if (!handledByCallback)
            {
                PubSub.Instance.Publish(Notification.OnUploadPath, path, uuid, success);
            }
        }
        #endregion
        #region UploadPaths

        /// <summary>
        /// A batch upload made while one is pending is refused at once: it publishes failure and
        /// the pending batch continues.
        /// </summary>
        public void UploadPaths(long companyId, long projectId, string[] paths)
        {
            if (_clients.ContainsKey(Method.OnUploadPaths))
            {
                // Each distinct path maps to itself. For example, paths a, b, a become the
                // dictionary {a: a, b: b}.
                PubSub.Instance.Publish(Notification.OnUploadPaths, paths.Distinct().ToDictionary(path => path, path => path), false);
                return;
            }

            try
            {
                _clients.Add(Method.OnUploadPaths, PipeFactory.CreateS3Pipe(this));
                _clients[Method.OnUploadPaths].UploadPaths(companyId, projectId, paths);
            }
            catch (Exception e)
            {
                HandleException(e);
                // On failure, each path maps to itself in place of a uuid. Duplicate paths are
                // listed once; a null paths array still throws here.
                OnUploadPaths(paths.Distinct().ToDictionary(path => path, path => path), false);
            }
        }

        /// <summary>
        /// Called by the service, and called directly on failure, where each key maps to itself.
        /// The dictionary is passed to PubSub unchanged.
        /// </summary>
        public void OnUploadPaths(Dictionary<string, string> uuids, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnUploadPaths);

            PubSub.Instance.Publish(Notification.OnUploadPaths, uuids, success);
        }
        #endregion
    }
}
