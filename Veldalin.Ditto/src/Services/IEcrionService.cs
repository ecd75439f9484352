/*
 * Contract for turning XML data into a processed document URL, either from a template URL with a
 * uuid or from a template name and company id. Both calls can be cancelled.
 */
using System.Threading;
using System.Threading.Tasks;
using RestSharp;

namespace Veldalin.Ditto.Services
{
    public interface IEcrionService
    {
        Task<string> GetProcessedDocumentUrl(string xml, string uuid, string templateUrl, CancellationToken cancellationToken);

        Task<string> GetProcessedDocumentUrlByPDFTS(string xml, string templateName, string companyId, CancellationToken cancellationToken);
    }
}
