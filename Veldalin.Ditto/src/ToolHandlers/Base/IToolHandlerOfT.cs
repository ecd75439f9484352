using System;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.ViewModels.Tools.Base;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    /// <summary>
    /// Handler for one tool view model type; the container collects every implementation per type.
    /// </summary>
    public interface IToolHandler<T> : IToolHandler where T : BaseToolVm
    {
        Task ExecuteAsync(T toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId, CancellationToken cancellationToken, IProgress<PagedProgress> progress);
    }
}
