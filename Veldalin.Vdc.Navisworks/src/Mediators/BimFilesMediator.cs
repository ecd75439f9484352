/*
 * Creates, fetches and deletes BIM file associations through service pipes whose replies come back
 * as callbacks on this same object. Each request stores its client in _clients under the Method
 * key named for its callback, and that callback closes the entry before publishing the result
 * through PubSub. A request that throws is logged and routed into the same callback with success
 * false, so subscribers see one path for both outcomes. A failed creation also adds a dismissable
 * footer error, and a successful creation asks a loaded Navisworks plugin to refresh its model
 * context.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Veldalin.Vdc.Navisworks.BimFilesService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.ViewModels;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class BimFilesMediator : MediatorBase, IBimFilesServiceCallback
    {
        /// <summary>
        /// Footer error built once per mediator; its Dismiss action publishes MessageRemove with
        /// this same instance, so the add and the remove refer to one object.
        /// </summary>
        private readonly FooterItemViewModel _createFailed;
        private readonly FooterItemViewModel _updateFailed;

        /// <summary>
        /// Keys for _clients, one per operation, so at most one client per operation is stored at a
        /// time.
        /// </summary>
        private enum Method
        {
            OnDeleteBimFile,
            OnGetBimFile,
            OnPostBimFile
        }

        private readonly Dictionary<Method, BimFilesServiceClient> _clients = new
            Dictionary<Method, BimFilesServiceClient>();

        public BimFilesMediator()
        {
            _createFailed = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorFailedCreateFileAssociation + " " + Resources.PleaseContactIfPersists,
                ButtonText = Resources.Dismiss,
                Action = OnCreateFailDismiss
            };
            _updateFailed = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = Resources.ErrorFailedUpdateFileAssociation + " " + Resources.PleaseContactIfPersists,
                ButtonText = Resources.Dismiss,
                Action = OnUpdateFailDismiss
            };
        }

        public void GetBimFile(Guid fileGuid, string fileName)
        {
            try
            {
                // The pipe is created with this mediator as its callback target, so the result
                // arrives later in OnGetBimFile rather than as a return value. Dictionary.Add
                // throws if a request of this kind is still stored, and that lands in the catch
                // below.
                _clients.Add(Method.OnGetBimFile, PipeFactory.CreateBimFilePipe(this));
                _clients[Method.OnGetBimFile].GetGlobalBimFiles(fileGuid, fileName);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // Id -1 marks the failure association that subscribers receive alongside success
                // false.
                OnGetBimFile(new BimFile {Id = -1}, false);
            }
        }

        /// <summary>
        /// Get Bim File Association
        /// </summary>
        public void OnGetBimFile(BimFile association, bool success)
        {
            // shut down pipe
            PipeFactory.EnsureClose(_clients, Method.OnGetBimFile);

            // publish
            PubSub.Instance.Publish(Notification.OnGetBimFile, association, success);
        }

        public void PostBimFile(long companyId, long projectId, Guid fileUuid, string fileName)
        {
            try
            {
                _clients.Add(Method.OnPostBimFile, PipeFactory.CreateBimFilePipe(this));
                _clients[Method.OnPostBimFile].PostBimFile(companyId, projectId, fileUuid, fileName);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnPostBimFile(new BimFile {Id = -1}, false);
            }
        }

        public void OnPostBimFile(BimFile association, bool success)
        {
            // On failure the footer error is added before the pipe closes and before the
            // OnPostBimFile notification goes out.
            if (!success)
            {
                PubSub.Instance.Publish(Notification.MessageAdd, _createFailed);
            }

            // shut down pipe
            PipeFactory.EnsureClose(_clients, Method.OnPostBimFile);

            // publish the event using the notification queue
            PubSub.Instance.Publish(Notification.OnPostBimFile, association, success);

            if (success)
            {
                try
                {
                    // The plugin is looked up by its registered id; when it is absent or not
                    // loaded, nothing more happens.
                    var pluginRecord = global::Autodesk.Navisworks.Api.Application.Plugins.FindPlugin("Veldalin.Plugins.Navisworks.VeldalinEventWatcher.PRCR");
                    if (pluginRecord == null || !pluginRecord.IsLoaded)
                    {
                        return;
                    }

                    // Reflection calls the public instance UpdateModelContext with no arguments.
                    // The null-conditionals skip the call when there is no loaded instance or no
                    // such method, and any exception it throws is only logged.
                    pluginRecord
                    .LoadedPlugin
                    ?.GetType()
                    .GetMethod("UpdateModelContext", BindingFlags.Instance | BindingFlags.Public)
                    ?.Invoke(pluginRecord.LoadedPlugin, null);
                }
                catch (Exception ex)
                {
                    LogMediatorException(ex);
                }
            }
        }

        public void DeleteBimFile(long companyId, long projectId, long bimFileId)
        {
            try
            {
                _clients.Add(Method.OnDeleteBimFile, PipeFactory.CreateBimFilePipe(this));
                _clients[Method.OnDeleteBimFile].DeleteBimFile(companyId, projectId, bimFileId);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                OnDeleteBimFile(false);
            }
        }

        public void OnDeleteBimFile(bool success)
        {
            // shut down pipe
            PipeFactory.EnsureClose(_clients, Method.OnDeleteBimFile);

            // publish
            PubSub.Instance.Publish(Notification.OnDeleteBimFile, success);
        }

        private void OnCreateFailDismiss()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _createFailed, null, null);
        }

        private void OnUpdateFailDismiss()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _updateFailed, null, null);
        }
    }
}
