/*
 * Reads a boolean feature flag for the current user and Revit version from the LaunchDarkly
 * service over a short-lived pipe, awaiting the value instead of waiting for a callback. Any
 * exception, including one from reading the user login or creating the pipe, is logged and turns
 * into defaultValue. The finally block hands the pipe to EnsureClose on both paths.
 */
using Veldalin.Vdc.Revit.Helpers;
using Veldalin.Vdc.Revit.LaunchDarklyService;
using Veldalin.Vdc.Utilities.Helpers;
using System;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Revit.Mediators
{
    public class LaunchDarklyMediator : MediatorBase, Utilities.Helpers.ILaunchDarklyMediator
    {
        public async Task<bool> GetValueAsync(string flag, bool defaultValue)
        {
            // Starts as null, so the finally block still has a value to pass if creating the pipe
            // fails.
            LaunchDarklyServiceClient pipe = null;
            string version = RevitMetadata.VersionName;

            try
            {
                string userLogin = new SettingsHelper().UserLogin;

                pipe = PipeFactory.CreateLaunchDarklyPipe();

                return await pipe.GetValueAsync(flag, userLogin, version).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                HandleException(ex);

                return defaultValue;
            }
            finally
            {
                PipeFactory.EnsureClose(pipe);
            }
        }
    }
}
