/*
 * Fetches a project's configurable field sets by awaiting a pipe call instead of using a callback,
 * and turns any exception into an unsuccessful Result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.ConfigurableFieldSetsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Extensions;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class ConfigurableFieldSetsMediator : MediatorBase, IConfigurableFieldSetsMediator
    {
        public async Task<Result<List<ConfigurableFieldSet>>> GetConfigurableFieldSetsAsync(long companyId, long projectId)
        {
            ConfigurableFieldSetsServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateConfigurableFieldSetsPipe();
                // ConfigureAwait(false) lets the rest of the method resume off the caller's
                // context.
                return await pipe.GetConfigurableFieldSetsAsync(companyId, projectId).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                LogMediatorException(ex);
                return new Result<List<ConfigurableFieldSet>> { Success = false };
            }
            finally
            {
                // Runs after the await completes or fails, so the pipe is closed on both paths;
                // pipe is still null here if creation threw.
                PipeFactory.EnsureClose(pipe);
            }
        }
    }
}
