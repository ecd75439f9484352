/*
 * Uploads files through the S3 service pipe, allowing one single-file upload and one batch upload
 * at a time. A single upload reports back either by PubSub notification (UploadPath) or by
 * caller-supplied callbacks (UploadPathImproved). The service answers through OnUploadPath, which
 * closes the client, runs a stored callback if there is one and clears all per-upload state. Batch
 * uploads show a footer while running and publish a map keyed by path, tagged with the caller
 * types when any were given. A second request of the same kind while one is pending gets a failure
 * answer.
 */
using System.Collections.Concurrent;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.S3Service;
using Veldalin.Vdc.Navisworks.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class S3Mediator : MediatorBase, IS3ServiceCallback
    {
        private enum Method { OnUploadPaths, OnUploadPath }
        private readonly Dictionary<Method, S3ServiceClient> _clients = new Dictionary<Method, S3ServiceClient>();
        private readonly Dictionary<Method, Action<string, string>> _actionsOnSuccess = new Dictionary<Method, Action<string, string>>();
        private readonly Dictionary<Method, Action<string, string>> _actionsOnFailure = new Dictionary<Method, Action<string, string>>();
        /// <summary>
        /// Caller types for the pending batch, stored only when some were passed and attached to
        /// its result notification.
        /// </summary>
        private readonly Dictionary<Method, Type[]> _callers = new Dictionary<Method, Type[]>();
        private readonly FooterItemViewModel _uploading = new FooterItemViewModel { Icon = FooterItemIcon.Load, Message = Utilities.Properties.Resources.UploadingSnapshots + "..." };

        public void UploadPath(long companyId, long projectId, string path, string mimeType, string responseFilename)
        {
            // A second single upload is refused with an empty id and success false, and the
            // pending one is left as it is.
            if (_clients.ContainsKey(Method.OnUploadPath))
            {
                PubSub.Instance.Publish(Notification.OnUploadPath, path, string.Empty, false);
                return;
            }

            try
            {
                _clients.Add(Method.OnUploadPath, PipeFactory.CreateS3Pipe(this));
                _clients[Method.OnUploadPath].UploadPath(companyId, projectId, path, mimeType, responseFilename);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Goes through the normal callback so the stored client is closed and removed.
                OnUploadPath(path, string.Empty, false);
            }
        }
        
        public void UploadPathImproved(
                    long companyId, 
                    long projectId, 
                    string path, 
                    string mimeType, 
                    string responseFilename,
                    Action<string, string> onSuccess,
                    Action<string, string> onFailure)
        {
            var registered = false;
            try
            {
                // Callbacks are stored before the client, so OnUploadPath finds them whether the
                // service answers or the catch below runs.
                _actionsOnSuccess.Add(Method.OnUploadPath, onSuccess);
                _actionsOnFailure.Add(Method.OnUploadPath, onFailure);
                registered = true;

                _clients.Add(Method.OnUploadPath, PipeFactory.CreateS3Pipe(this));
                _clients[Method.OnUploadPath].UploadPath(companyId, projectId, path, mimeType, responseFilename);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // onFailure runs here only if registration did not reach the failure dictionary,
                // leaving a pending upload alone; otherwise OnUploadPath runs it.
                if (!registered)
                {
                    onFailure(path, string.Empty);
                }
                else
                {
                    OnUploadPath(path, string.Empty, false);
                }
            }
        }

        public void OnUploadPath(string path, string uuid, bool success)
        {
            S3ServiceClient client;
            // TryGetValue is used because the failure path can reach here without a stored client,
            // for example when CreateS3Pipe threw.
            if (_clients.TryGetValue(Method.OnUploadPath, out client))
            {
                PipeFactory.EnsureClose(client);
            }

            var called = false;
            // Callbacks come from UploadPathImproved; when one runs, the PubSub notification below
            // is skipped.
            if (success && _actionsOnSuccess.ContainsKey(Method.OnUploadPath))
            {
                _actionsOnSuccess[Method.OnUploadPath](path, uuid);
                called = true;
            }
            else if (_actionsOnFailure.ContainsKey(Method.OnUploadPath))
            {
                _actionsOnFailure[Method.OnUploadPath](path, uuid);
                called = true;
            }

            // All per-upload state is cleared so the next single upload can register; Remove on a
            // missing key only returns false.
            _clients.Remove(Method.OnUploadPath);
            _actionsOnSuccess.Remove(Method.OnUploadPath);
            _actionsOnFailure.Remove(Method.OnUploadPath);

            if (!called)
            {
                PubSub.Instance.Publish(Notification.OnUploadPath, path, uuid, success);
            }
        }

        public void UploadPaths(long companyId, long projectId, string[] paths, params Type[] callerTypes)
        {
            if (_clients.ContainsKey(Method.OnUploadPaths))
            {
                // Distinct is needed because ToDictionary throws on a repeated key. For example,
                // [a.png, a.png, b.png] becomes {a.png: a.png, b.png: b.png}, with each path
                // mapped to itself.
                var failed = paths.Distinct().ToDictionary(path => path, path => path);
                if (callerTypes != null && callerTypes.Length > 0)
                {
                    // The refusal carries the new request's caller types; the pending batch's
                    // types stay in _callers.
                    PubSub.Instance.Publish(Notification.OnUploadPaths, callerTypes, failed, false);
                }
                else
                {
                    PubSub.Instance.Publish(Notification.OnUploadPaths, failed, false);
                }
                return;
            }

            try
            {
                if (callerTypes != null && callerTypes.Length > 0)
                {
                    _callers.Add(Method.OnUploadPaths, callerTypes);
                }

                // The footer goes up before the pipe is made, and OnUploadPaths removes it on both
                // the service path and the failure path.
                PubSub.Instance.Publish(Notification.MessageAdd, _uploading);

                _clients.Add(Method.OnUploadPaths, PipeFactory.CreateS3Pipe(this));
                _clients[Method.OnUploadPaths].UploadPaths(companyId, projectId, paths);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // On failure every distinct path is mapped to itself with success false, the same
                // shape the refusal above publishes.
                OnUploadPaths(paths.Distinct().ToDictionary(path => path, path => path), false);
            }
        }

        public void OnUploadPaths(Dictionary<string, string> uuids, bool success)
        {
            S3ServiceClient client;
            if (_clients.TryGetValue(Method.OnUploadPaths, out client))
            {
                PipeFactory.EnsureClose(client);
            }

            // Removed before publishing, so the batch slot is free by the time subscribers are
            // notified.
            _clients.Remove(Method.OnUploadPaths);

            PubSub.Instance.Publish(Notification.MessageRemove, _uploading);
            
            // Two notification shapes exist: with the caller types first when the batch was
            // started with any, otherwise just the map and the flag.
            if (_callers.ContainsKey(Method.OnUploadPaths))
            {
                PubSub.Instance.Publish(Notification.OnUploadPaths, _callers[Method.OnUploadPaths], uuids, success);
                _callers.Remove(Method.OnUploadPaths);
            }
            else
            {
                PubSub.Instance.Publish(Notification.OnUploadPaths, uuids, success);
            }
        }
    }
}
