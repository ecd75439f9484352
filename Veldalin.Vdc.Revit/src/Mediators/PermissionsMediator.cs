/*
 * Fetches the permission manifest for a project over a pipe that is awaited and disposed by the
 * using block. The manifest and success flag are passed to PermissionsManager.Instance. On any
 * exception the manager instead receives an empty manifest and false. The constructor builds a
 * single footer error item whose Dismiss action publishes MessageRemove with that same instance.
 */
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.PermissionsService;
using Veldalin.Vdc.Revit.ViewModels;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using Veldalin.Vdc.Utilities.Properties;
using System;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class PermissionsMediator : MediatorBase, IPermissionsMediator
    {
        private readonly FooterItemViewModel _projectAccessError;

        public PermissionsMediator()
        {
            // Built once, so OnDismissError always publishes removal of this exact object.
            _projectAccessError = new FooterItemViewModel
            {
                Icon = FooterItemIcon.Error,
                Message = $"{Resources.ErrorLoadingProjectPermissions} {Resources.PleaseContactIfPersists}",
                ButtonText = Resources.Dismiss,
                Action = OnDismissError,
            };
        }

        public async Task GetPermissionsAsync(long companyId, long projectId)
        {
            try
            {
                using (PermissionsServiceClient pipe = PipeFactory.CreatePermissionsPipe())
                {
                    // There is no ConfigureAwait(false), so the continuation resumes on the
                    // caller's captured context, if there is one, before UpdatePermissions runs.
                    Result<PermissionManifest> result = await pipe.GetPermissionsAsync(companyId, projectId);
                    PermissionsManager.Instance.UpdatePermissions(result.Data, result.Success);
                }
            }
            catch (Exception e)
            {
                HandleException(e);
                // An empty manifest, not null, is passed on this path, so the manager still
                // receives an object.
                PermissionsManager.Instance.UpdatePermissions(new PermissionManifest(), false);
            }
        }

        private void OnDismissError()
        {
            PubSub.Instance.Publish(Notification.MessageRemove, _projectAccessError);
        }
    }
}
