/*
 * Contract for running one tool for an extract request, writing to an output directory for a
 * company and project, with cancellation and paged progress reports.
 */
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Ditto.Models;
using Veldalin.Ditto.ViewModels.Tools.Base;

namespace Veldalin.Ditto.ToolHandlers.Base
{
    public interface IToolHandler
    {
        Task ExecuteAsync(BaseToolVm toolVm, long extractRequestId, string outputDirectory, long companyId, long projectId, CancellationToken cancellationToken, System.IProgress<PagedProgress> progress);
    }
}
