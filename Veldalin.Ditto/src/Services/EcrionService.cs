/*
 * Gets a processed document from one of two PDF services. GetProcessedDocumentUrl posts
 * form-encoded XML, template UUID and template URL to the old service through one static
 * HttpClient and returns the response body text. GetProcessedDocumentUrlByPDFTS checks its inputs,
 * posts a JSON body with Base64 XML and client identification headers through RestSharp, and
 * returns the Location response header. Both service URLs come from developer settings, and the
 * static client with its ten-minute timeout is shared by every instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.Models;
using RestSharp;

namespace Veldalin.Ditto.Services
{
    public class EcrionService : IEcrionService
    {
        /// <summary>
        /// Each access reads the setting again, so a changed setting applies on the next request.
        /// </summary>
        private static string EcrionUrl => Settings.DeveloperOptions.Default.EcrionUrl;
        private static string PdftsUrl => Settings.DeveloperOptions.Default.PdftsUrl;

        /// <summary>
        /// Sent as the HTTP-CLIENT-TOKEN header on each PDFTS request.
        /// </summary>
        private const string EcrionClientSecret = "YOUR_PDF_SERVICE_CLIENT_TOKEN";

        /// <summary>
        /// These go out as HTTP-CLIENT-NAME and HTTP-CLIENT-ENV headers; the environment value is
        /// also logged.
        /// </summary>
        private const string EcrionClientName = "extracts";
        private const string EcrionEnv = "production";
        private readonly LaunchDarklyService _launchDarklyService;
        private readonly IErrorLogger _log;
        
        // Shared HttpClient instance following Microsoft guidance for long-lived HttpClient use
        private static readonly HttpClient _client = new HttpClient
        {
            Timeout = System.TimeSpan.FromMinutes(10)
        };

        public EcrionService(LaunchDarklyService launchDarklyService, IErrorLogger logger)
        {
            _launchDarklyService = launchDarklyService;
            _log = logger;
        }

        /// <summary>
        /// Sends the three values as key=value pairs joined by &amp;, each part URL-encoded; a
        /// non-success status throws from EnsureSuccessStatusCode before any body is read.
        /// </summary>
        public async Task<string> GetProcessedDocumentUrl(string xml, string uuid, string templateUrl,
            CancellationToken cancellationToken)
        {
            _log.LogInfo("This is calling the OLD Ecrion service");
            var data = new List<KeyValuePair<string, string>>
            {
                new KeyValuePair<string, string>("xml_string", xml),
                new KeyValuePair<string, string>("pdf_template_uuid", uuid),
                new KeyValuePair<string, string>("pdf_template_url", templateUrl)
            };

            // Create a URL-encoding function
            var encode = new Func<KeyValuePair<string, string>, string>(i =>
                $"{WebUtility.UrlEncode(i.Key)}={WebUtility.UrlEncode(i.Value)}");
            var url = EcrionUrl;

            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                // Create and URL-encode the body
                request.Content = new StringContent(string.Join("&", data.Select(encode)), Encoding.Default,
                    "application/x-www-form-urlencoded");

                // Set the user agent header for Ecrion. This is required.
                request.Headers.Add("User-Agent", AppInfoHelper.BuildUserAgentString());

                // ResponseHeadersRead returns once headers arrive, so the body is read inside this
                // using while the response is still open.
                using (var response = await _SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    return await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                }
            }
        }

        /// <summary>
        /// Any null, empty or whitespace-only argument throws ArgumentException before a request is
        /// built.
        /// </summary>
        public async Task<string> GetProcessedDocumentUrlByPDFTS(string xml, string templateName, string companyId,
      CancellationToken cancellationToken)
        {
            // Validate input parameters
            if (string.IsNullOrWhiteSpace(xml))
                throw new ArgumentException("XML content cannot be null or empty.", nameof(xml));
            if (string.IsNullOrWhiteSpace(templateName))
                throw new ArgumentException("Template name cannot be null or empty.", nameof(templateName));
            if (string.IsNullOrWhiteSpace(companyId))
                throw new ArgumentException("Company ID cannot be null or empty.", nameof(companyId));

            _log.LogInfo("Environment: " + EcrionEnv);

            var pdfBody = new PdfRequestBody();
            pdfBody.pdf_report.company_id = companyId;
            pdfBody.pdf_report.template_name = templateName;
            // The XML is turned into UTF-8 bytes and then Base64, as the request model's sample
            // payload shows.
            pdfBody.pdf_report.xml = Convert.ToBase64String(Encoding.UTF8.GetBytes(xml));

            var restClient = new RestClient(PdftsUrl);
            var restRequest = new RestRequest(PdftsUrl, Method.Post);

            restRequest.AddHeader("Content-Type", "application/json");
            restRequest.AddHeader("HTTP-CLIENT-NAME", EcrionClientName);
            restRequest.AddHeader("HTTP-CLIENT-ENV", EcrionEnv);
            restRequest.AddHeader("HTTP-CLIENT-TOKEN", EcrionClientSecret);
            // System.Text.Json keeps the model's property names as written, giving a body shaped
            // like {"pdf_report":{"xml":...,"company_id":...,"template_name":...}}.
            restRequest.AddBody(JsonSerializer.Serialize(pdfBody), "application/json");

            var response = await restClient.ExecuteAsync(restRequest, cancellationToken);
            var listOfparms = response.Headers;
            // The header name must match "Location" exactly in case; if no such header came back,
            // null is returned.
            var uuid = listOfparms.FirstOrDefault(x => x.Name == "Location")?.Value;
            return uuid;
        }

        /// <summary>
        /// Both the caller's cancellation token and the client's ten-minute timeout apply to this
        /// send.
        /// </summary>
        private Task<HttpResponseMessage> _SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            return _client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        }
    }
}
