/*
 * Reads a boolean feature flag for the current user login and the running Navisworks product name
 * through a pipe opened for each call. It falls back to the caller's default value whenever the
 * lookup throws.
 */
using Autodesk.Navisworks.Api;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Navisworks.LaunchDarklyService;
using Veldalin.Vdc.Utilities.Helpers;
using System;
using System.Threading.Tasks;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class LaunchDarklyMediator : MediatorBase, ILaunchDarklyMediator
    {
        public async Task<bool> GetValueAsync(string flag, bool defaultValue)
        {
            LaunchDarklyServiceClient pipe = null;
            var version = global::Autodesk.Navisworks.Api.Application.Version.RuntimeProductName;
            try
            {
                var userLogin = new SettingsHelper().UserLogin;
                pipe = PipeFactory.CreateLaunchDarklyPipe();
                return await pipe.GetValueAsync(flag, userLogin, version).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                return defaultValue;
            }
            finally
            {
                // Runs after both the awaited result and the fallback; pipe is still null here if
                // reading settings or creating the pipe threw.
                PipeFactory.EnsureClose(pipe);
            }
        }
    }
}
