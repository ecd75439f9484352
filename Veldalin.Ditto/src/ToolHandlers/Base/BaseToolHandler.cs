/*
 * Holds the four services every tool handler needs and declares the typed ExecuteAsync that each
 * handler implements for its own view-model type. The non-generic overload lets callers that hold
 * only a BaseToolVm reach the typed method. That method receives the request id, output directory,
 * company and project ids, a cancellation token and a progress sink.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.Services;
using Veldalin.Ditto.ViewModels.Tools.Base;
using Veldalin.DB.Repositories;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    public abstract class BaseToolHandler<T> : IToolHandler<T> where T : BaseToolVm
    {
        public BaseToolHandler(IVeldalinClient client, IErrorLogger errorLogger, IExtractsRepository extractsRepository, IApiGatekeeper apiGatekeeper)
        {
            ErrorLogger = errorLogger;
            ExtractsRepository = extractsRepository;
            VeldalinClient = client;
            ApiGatekeeper = apiGatekeeper;
        }

        protected IApiGatekeeper ApiGatekeeper { get; }

        protected IErrorLogger ErrorLogger { get; }

        protected IExtractsRepository ExtractsRepository { get; }

        protected IVeldalinClient VeldalinClient { get; }

        public abstract Task ExecuteAsync(T toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId, CancellationToken cancellationToken, IProgress<PagedProgress> progress);

        // To satisfy the non-generic interface.
        public Task ExecuteAsync(BaseToolVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId, CancellationToken cancellationToken, IProgress<PagedProgress> progress)
        {
            // The as cast yields null instead of throwing when toolVm is not a T, so a mismatched
            // view model reaches the typed overload as null.
            return ExecuteAsync(toolVm as T, extractRequestId, outputDirectory, companyId, projectId, cancellationToken, progress);
        }
    }
}
