using System;
using System.Collections.Generic;
using System.Linq;
using Veldalin.Vdc.Navisworks.BimViewFoldersService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    /// <summary>
    /// Sends each folder request to the service over a duplex pipe and receives the answer through
    /// the callback methods below, which publish it on PubSub with a success flag.
    /// </summary>
    public class BimViewFoldersMediator : MediatorBase, IBimViewFoldersServiceCallback
    {
        /// <summary>
        /// Issue a request to get BIM view folders for a BIM file
        /// </summary>
        /// <param name="companyId">Veldalin ID of the user's company</param>
        /// <param name="projectId">Veldalin ID of the project to which the user made the request</param>
        /// <param name="bimFileId">The ID of the BIM file for which BIM view folders need to be returned</param>
        public void GetBimViewFolders(long companyId, long projectId, long bimFileId)
        {
            BimViewFoldersServiceClient client = null;
            try
            {
                // Dictionary.Add throws if a request of the same kind is still open, so only one
                // get may be in flight at a time; a second call falls into the catch and publishes
                // a failure.
                client = PipeFactory.CreateBimViewFoldersPipe(this);
                _clients.Add(Method.OnGetBimViewFolders, client);
                _clients[Method.OnGetBimViewFolders].GetBimViewFolders(companyId, projectId, bimFileId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // When this call owns the stored pipe, the catch calls the callback directly, which
                // closes and removes it; listeners get an empty array, not null, on failure.
                if (_clients.TryGetValue(Method.OnGetBimViewFolders, out var open) && open != client)
                {
                    if (client != null) PipeFactory.EnsureClose(client);
                    PubSub.Instance.Publish(Notification.OnGetBimViewFolders, Array.Empty<BimViewFolder>(), false);
                }
                else
                    OnGetBimViewFolders(Array.Empty<BimViewFolder>(), false);
            }
        }

        /// <summary>
        /// Invoked by the service through the callback contract, or by the catch above; the pipe is
        /// closed before the result is published.
        /// </summary>
        public void OnGetBimViewFolders(BimViewFolder[] bimViewFolders, bool success)
        {
            if (_clients.TryGetValue(Method.OnGetBimViewFolders, out var client))
                PipeFactory.EnsureClose(client);
            // Removing the key frees this request kind for the next call.
            _clients.Remove(Method.OnGetBimViewFolders);
            PubSub.Instance.Publish(Notification.OnGetBimViewFolders, bimViewFolders, success);
        }

        /// <summary>
        /// Create a nested BIM view folders from a multidimensional array of strings representing the paths to get there.
        /// </summary>
        /// <param name="companyId">Veldalin ID of the user's company</param>
        /// <param name="projectId">Veldalin ID of the project to which the user made the request</param>
        /// <param name="nestedPaths">A list of string representing the path for each BIM view folder node.</param>
        /// <param name="bimFileId">The ID of the BIM file for which BIM view folders need to be created.</param>
        public void PostNestedBimViewFolders(long companyId, long projectId, string[][] nestedPaths, long bimFileId)
        {
            try
            {
                _clients.Add(Method.OnPostNestedBimViewFolders, PipeFactory.CreateBimViewFoldersPipe(this));
                _clients[Method.OnPostNestedBimViewFolders].PostNestedBimViewFolders(companyId, projectId, nestedPaths, bimFileId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Unlike the get path, a failed post publishes null folders, so listeners must
                // check success before reading them.
                OnPostNestedBimViewFolders(null, false);
            }
        }

        public void OnPostNestedBimViewFolders(BimViewFolder[] bimViewFolders, bool success)
        {
            PipeFactory.EnsureClose(_clients, Method.OnPostNestedBimViewFolders);
            PubSub.Instance.Publish(Notification.OnPostNestedBimViewFolders, bimViewFolders, success);
        }

        /// <summary>
        /// One open client per request kind, keyed by the callback it waits on.
        /// </summary>
        private readonly Dictionary<Method, BimViewFoldersServiceClient> _clients = new();
        private enum Method
        {
            OnGetBimViewFolders,
            OnPostNestedBimViewFolders
        }
    }
}
