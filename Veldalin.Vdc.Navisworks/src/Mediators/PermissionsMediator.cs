/*
 * Fetches permissions for a company and project through a pipe opened for each call. It hands them
 * straight to the PermissionsManager singleton instead of publishing or returning them.
 */
using System;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.PermissionsService;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class PermissionsMediator : MediatorBase, IPermissionsMediator
    {
        public async Task GetPermissionsAsync(long companyId, long projectId)
        {
            PermissionsServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreatePermissionsPipe();
                var results = await pipe.GetPermissionsAsync(companyId, projectId);
                PermissionsManager.Instance.UpdatePermissions(results.Data, results.Success);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                // On any failure the manager receives an empty manifest with success false, so it
                // is updated on both paths.
                PermissionsManager.Instance.UpdatePermissions(new PermissionManifest(), false);
            }
            finally { PipeFactory.EnsureClose(pipe); }
        }
    }
}
