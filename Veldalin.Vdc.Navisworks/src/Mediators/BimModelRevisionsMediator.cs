/*
 * Wraps three BIM model revision service calls as awaitable methods that return Result values.
 * Unlike the callback-driven mediators, each call creates its own pipe, awaits the reply and
 * closes the pipe in finally. No state is shared between calls, so concurrent requests do not
 * collide. Exceptions are logged and turned into a Result built with no arguments instead of
 * reaching the caller.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Veldalin.Vdc.Navisworks.BimModelRevisionsService;
using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;

namespace Veldalin.Vdc.Navisworks.Mediators
{
    public class BimModelRevisionsMediator : MediatorBase, IBimModelRevisionsMediator
    {
        public async Task<Result<List<BimModelRevision>>> GetBimModelRevisionsByFileIdAsync(long companyId,
            long projectId, long bimFileId)
        {
            // Declared outside try so finally can reach it; it is still null when pipe creation
            // throws.
            BimModelRevisionsServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateBimModelRevisionsPipe();
                // ConfigureAwait(false) lets the continuation, including the finally block, run
                // without returning to the caller's synchronization context.
                return await pipe.GetBimModelRevisionsByFileIdAsync(companyId, projectId, bimFileId)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                return new Result<List<BimModelRevision>>();
            }
            finally
            {
                // Runs after both the success return and the failure return, so the pipe is closed
                // once per call whichever path was taken.
                PipeFactory.EnsureClose(pipe);
            }
        }

        public async Task<Result<List<BimModelRevision>>> GetBimModelRevisionsAsync(long companyId, long projectId,
            List<long> bimModelRevisionIds)
        {
            BimModelRevisionsServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateBimModelRevisionsPipe();
                return await pipe.GetBimModelRevisionsAsync(companyId, projectId, bimModelRevisionIds)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                return new Result<List<BimModelRevision>>();
            }
            finally
            {
                PipeFactory.EnsureClose(pipe);
            }
        }

        public async Task<Result<BimModelRevision>> PostBimModelRevisionAsync(long companyId, long projectId,
            BimModelRevision bimModelRevision)
        {
            BimModelRevisionsServiceClient pipe = null;
            try
            {
                pipe = PipeFactory.CreateBimModelRevisionsPipe();
                return await pipe.PostBimModelRevisionAsync(companyId, projectId, bimModelRevision)
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                LogMediatorException(e);
                // Post failures likewise yield an argument-less Result<BimModelRevision>, not
                // null.
                return new Result<BimModelRevision>();
            }
            finally
            {
                PipeFactory.EnsureClose(pipe);
            }
        }
    }

    /// <summary>
    /// Contract implemented by BimModelRevisionsMediator; it extends IMediator and declares the
    /// same three async operations.
    /// </summary>
    public interface IBimModelRevisionsMediator : IMediator
    {
        Task<Result<List<BimModelRevision>>> GetBimModelRevisionsByFileIdAsync(long companyId, long projectId,
            long bimFileId);

        Task<Result<List<BimModelRevision>>> GetBimModelRevisionsAsync(long companyId, long projectId,
            List<long> bimModelRevisionIds);

        Task<Result<BimModelRevision>> PostBimModelRevisionAsync(long companyId, long projectId,
            BimModelRevision bimModelRevision);
    }
}
