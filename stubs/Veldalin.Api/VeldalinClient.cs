// Stand-in for the platform's client library (not served): real HTTP + JSON against the configured API and OAuth hosts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Veldalin.Api.Config;
using Veldalin.Api.Exceptions;
using Veldalin.Api.Managers;
using Veldalin.Api.Models;
using Veldalin.Api.Wrappers;

namespace Veldalin.Api
{
    public interface IVeldalinClient
    {
        VeldalinConfig Config { get; }
        AuthClient Auth { get; }
        MeClient Me { get; }
        CompaniesClient Companies { get; }
        ProjectsClient Projects { get; }
        PermissionsClient Permissions { get; }
        AnalyticsClient Analytics { get; }
        ExtractsClient Extracts { get; }
        FormsClient Forms { get; }
        ProjectFoldersClient ProjectFolders { get; }
        DrawingAreasClient DrawingAreas { get; }
        DrawingsClient Drawings { get; }
        MarkupLayersClient MarkupLayers { get; }
        AlbumsClient Albums { get; }
        PhotosClient Photos { get; }
        SpecificationDivisionsClient SpecificationDivisions { get; }
        SpecificationSectionRevisionsClient SpecificationSectionRevisions { get; }
    }

    public class VeldalinClient : IVeldalinClient
    {
        public VeldalinClient(VeldalinConfig config)
        {
            Config = config;
            var rest = new RestCore(config, new SessionManager());
            Auth = new AuthClient(rest);
            Me = new MeClient(rest);
            Companies = new CompaniesClient(rest);
            Projects = new ProjectsClient(rest);
            Permissions = new PermissionsClient(rest);
            Analytics = new AnalyticsClient(rest);
            Extracts = new ExtractsClient(rest);
            Forms = new FormsClient(rest);
            ProjectFolders = new ProjectFoldersClient(rest);
            DrawingAreas = new DrawingAreasClient(rest);
            Drawings = new DrawingsClient(rest);
            MarkupLayers = new MarkupLayersClient(rest);
            Albums = new AlbumsClient(rest);
            Photos = new PhotosClient(rest);
            SpecificationDivisions = new SpecificationDivisionsClient(rest);
            SpecificationSectionRevisions = new SpecificationSectionRevisionsClient(rest);
        }

        public VeldalinConfig Config { get; }
        public AuthClient Auth { get; }
        public MeClient Me { get; }
        public CompaniesClient Companies { get; }
        public ProjectsClient Projects { get; }
        public PermissionsClient Permissions { get; }
        public AnalyticsClient Analytics { get; }
        public ExtractsClient Extracts { get; }
        public FormsClient Forms { get; }
        public ProjectFoldersClient ProjectFolders { get; }
        public DrawingAreasClient DrawingAreas { get; }
        public DrawingsClient Drawings { get; }
        public MarkupLayersClient MarkupLayers { get; }
        public AlbumsClient Albums { get; }
        public PhotosClient Photos { get; }
        public SpecificationDivisionsClient SpecificationDivisions { get; }
        public SpecificationSectionRevisionsClient SpecificationSectionRevisions { get; }
    }

    /// <summary>Sends requests to the API host (paths under /rest/v1.0) and OAuth host, reading paging and rate-limit headers.</summary>
    public class RestCore
    {
        internal static readonly JsonSerializerSettings Json = new JsonSerializerSettings
        {
            ContractResolver = new DefaultContractResolver { NamingStrategy = new SnakeCaseNamingStrategy() },
            NullValueHandling = NullValueHandling.Ignore
        };

        private static readonly HttpClient Http = new HttpClient();

        internal RestCore(VeldalinConfig config, SessionManager sessions)
        {
            Config = config;
            Sessions = sessions;
        }

        internal VeldalinConfig Config { get; }
        internal SessionManager Sessions { get; }

        internal static string Query(params (string name, object value)[] values) =>
            string.Join("&", values.Where(v => v.value != null).Select(v =>
                v.name + "=" + Uri.EscapeDataString(Convert.ToString(v.value is bool b ? (b ? "true" : "false") : v.value, CultureInfo.InvariantCulture))));

        internal async Task<VeldalinResponse<T>> SendAsync<T>(HttpMethod method, string path, object body = null,
            CancellationToken cancellationToken = default, Func<HttpStatusCode, Exception> onError = null)
        {
            var request = new HttpRequestMessage(method, new Uri(Config.VeldalinApiUri, path));
            if (Sessions.Session?.AccessToken != null)
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", Sessions.Session.AccessToken);
            if (!string.IsNullOrEmpty(Config.UserAgent))
                request.Headers.TryAddWithoutValidation("User-Agent", Config.UserAgent);
            if (Config.VeldalinCompanyId > 0)
                request.Headers.Add("Veldalin-Company-Id", Config.VeldalinCompanyId.ToString(CultureInfo.InvariantCulture));
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body, Json), Encoding.UTF8, "application/json");

            using (var response = await Http.SendAsync(request, cancellationToken).ConfigureAwait(false))
            {
                var text = response.Content == null ? null : await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw onError?.Invoke(response.StatusCode)
                          ?? new VeldalinException($"{method} {path} failed: {(int)response.StatusCode} {text}", response.StatusCode);

                var result = new VeldalinResponse<T>
                {
                    ResponseObject = string.IsNullOrWhiteSpace(text) ? default : JsonConvert.DeserializeObject<T>(text, Json),
                    RateLimitCount = Header(response, "X-Rate-Limit-Limit") ?? 0,
                    RateLimitRemaining = Header(response, "X-Rate-Limit-Remaining") ?? int.MaxValue,
                    RateLimitResetTime = DateTimeOffset.FromUnixTimeSeconds(Header(response, "X-Rate-Limit-Reset") ?? 0)
                };
                result.TotalRecords = Header(response, "Total") ?? (result.ResponseObject is System.Collections.ICollection c ? c.Count : 0);
                return result;
            }
        }

        internal Task<VeldalinResponse<T>> GetAsync<T>(string path, CancellationToken cancellationToken = default) =>
            SendAsync<T>(HttpMethod.Get, path, null, cancellationToken);

        /// <summary>Follows the pages of a list until the "Total" header is reached.</summary>
        internal async Task<IEnumerable<T>> ListAllAsync<T>(string path)
        {
            var all = new List<T>();
            for (var page = 1; ; page++)
            {
                var response = await GetAsync<List<T>>($"{path}{(path.Contains("?") ? "&" : "?")}page={page}&per_page=100").ConfigureAwait(false);
                all.AddRange(response.ResponseObject ?? new List<T>());
                if (response.ResponseObject == null || response.ResponseObject.Count == 0 || all.Count >= response.TotalRecords)
                    return all;
            }
        }

        internal async Task<OAuthSession> TokenAsync(params (string name, string value)[] form)
        {
            var content = new FormUrlEncodedContent(form.Select(f => new KeyValuePair<string, string>(f.name, f.value)));
            using (var response = await Http.PostAsync(new Uri(Config.VeldalinAuthUri, "/oauth/token"), content).ConfigureAwait(false))
            {
                var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (!response.IsSuccessStatusCode)
                    throw new VeldalinException($"OAuth token request failed: {(int)response.StatusCode} {text}", response.StatusCode);
                return Sessions.Session = JsonConvert.DeserializeObject<OAuthSession>(text, Json);
            }
        }

        private static int? Header(HttpResponseMessage response, string name) =>
            response.Headers.TryGetValues(name, out var values) && long.TryParse(values.FirstOrDefault(), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v)
                ? (int?)Math.Min(v, int.MaxValue) : null;
    }

    public abstract class SubClient
    {
        protected SubClient(RestCore rest) => Rest = rest;
        protected RestCore Rest { get; }
    }

    public class AuthClient : SubClient
    {
        public AuthClient(RestCore rest) : base(rest) { }

        public Task<OAuthSession> AuthenticateAsync(string code) => Rest.TokenAsync(
            ("grant_type", "authorization_code"), ("code", code), ("client_id", Rest.Config.ClientId),
            ("client_secret", Rest.Config.ClientSecret), ("redirect_uri", Rest.Config.CallbackUri?.ToString()));

        public Task<OAuthSession> RefreshSessionAsync()
        {
            var refreshToken = Rest.Sessions.Session?.RefreshToken ?? throw new VeldalinTokenDoesNotExistException();
            return Rest.TokenAsync(("grant_type", "refresh_token"), ("refresh_token", refreshToken),
                ("client_id", Rest.Config.ClientId), ("client_secret", Rest.Config.ClientSecret));
        }

        public async Task LogoutAsync()
        {
            var token = Rest.Sessions.Session?.AccessToken ?? throw new VeldalinTokenDoesNotExistException();
            Rest.Sessions.Session = null;
            var content = new FormUrlEncodedContent(new Dictionary<string, string>
                { ["token"] = token, ["client_id"] = Rest.Config.ClientId, ["client_secret"] = Rest.Config.ClientSecret });
            using (var http = new HttpClient())
                (await http.PostAsync(new Uri(Rest.Config.VeldalinAuthUri, "/oauth/revoke"), content).ConfigureAwait(false)).Dispose();
        }
    }

    public class MeClient : SubClient
    {
        public MeClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<User>> ShowAsync() => await Rest.GetAsync<User>("/rest/v1.0/me").ConfigureAwait(false);
    }

    public class CompaniesClient : SubClient
    {
        public CompaniesClient(RestCore rest) : base(rest) { }
        public Task<IEnumerable<Company>> ListAllAsync() => Rest.ListAllAsync<Company>("/rest/v1.0/companies");
    }

    public class ProjectsClient : SubClient
    {
        public ProjectsClient(RestCore rest) : base(rest) { }
        public Task<IEnumerable<Project>> ListAllAsync(long companyId) => Rest.ListAllAsync<Project>("/rest/v1.0/projects?" + RestCore.Query(("company_id", companyId)));
    }

    public class PermissionsClient : SubClient
    {
        public PermissionsClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<PermissionManifest>> GetProjectPermissionsAsync(long projectId, PermissionsParameters parameters) =>
            await Rest.GetAsync<PermissionManifest>($"/rest/v1.0/projects/{projectId}/permissions?" +
                RestCore.Query(("filter_correspondence_types", parameters?.FilterCorrespondenceTypes ?? false))).ConfigureAwait(false);
    }

    public class AnalyticsClient : SubClient
    {
        public AnalyticsClient(RestCore rest) : base(rest) { }

        public Task CreateAsync(long companyId, long projectId, string key, object properties) =>
            Rest.SendAsync<object>(HttpMethod.Post, "/rest/v1.0/analytics",
                new { CompanyId = companyId, ProjectId = projectId, Key = key, Properties = properties });

        public Task CreateBulkAnalyticsAsync(BulkAnalyticObject bulkAnalyticObject) =>
            Rest.SendAsync<object>(HttpMethod.Post, "/rest/v1.0/analytics/bulk", bulkAnalyticObject);
    }

    /// <summary>Extract feeds: GET /rest/v1.0/projects/{id}/extracts/{feed}; a 404 means the tool is not available.</summary>
    public class ExtractsClient : SubClient
    {
        public ExtractsClient(RestCore rest) : base(rest) { }

        private async Task<IVeldalinResponse<IExtractsBase>> _GetAsync(string feed, long projectId, int page, int pageSize, string locale,
            CancellationToken cancellationToken, params (string, object)[] extra)
        {
            var query = RestCore.Query(new[] { ("page", (object)page), ("per_page", pageSize), ("locale", locale) }.Concat(extra).ToArray());
            var response = await Rest.SendAsync<ExtractsBase>(HttpMethod.Get, $"/rest/v1.0/projects/{projectId}/extracts/{feed}?{query}", null,
                cancellationToken, status => status == HttpStatusCode.NotFound ? new ExtractToolNotAvailableException($"Extract '{feed}' is not available.") : null).ConfigureAwait(false);
            return new VeldalinResponse<IExtractsBase>
            {
                ResponseObject = response.ResponseObject, TotalRecords = response.TotalRecords, RateLimitCount = response.RateLimitCount,
                RateLimitRemaining = response.RateLimitRemaining, RateLimitResetTime = response.RateLimitResetTime
            };
        }

        public Task<IVeldalinResponse<IExtractsBase>> GetBids(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("bids", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetChangeEvents(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("change_events", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetDailyLogs(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("daily_logs", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetEmails(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("emails", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetIncidents(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("incidents", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetInspections(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("inspections", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetMeetings(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("meetings", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetObservations(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("observations", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetPrimeContracts(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("prime_contracts", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetPunchItems(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("punch_items", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetPurchaseOrders(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("purchase_orders", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetRfis(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("rfis", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetRfqs(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("rfqs", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetSiteInstructions(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("site_instructions", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetSubmittals(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("submittals", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetTransmittals(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("transmittals", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetWorkOrders(long projectId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("work_orders", projectId, page, pageSize, locale, cancellationToken);
        public Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderPackages(long projectId, string contractType, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("change_order_packages", projectId, page, pageSize, locale, cancellationToken, ("contract_type", contractType));
        public Task<IVeldalinResponse<IExtractsBase>> GetChangeOrderRequests(long projectId, string contractType, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("change_order_requests", projectId, page, pageSize, locale, cancellationToken, ("contract_type", contractType));
        public Task<IVeldalinResponse<IExtractsBase>> GetPotentialChangeOrders(long projectId, string contractType, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("potential_change_orders", projectId, page, pageSize, locale, cancellationToken, ("contract_type", contractType));
        public Task<IVeldalinResponse<IExtractsBase>> GetGenericTools(long projectId, long toolId, int page, int pageSize, string locale, CancellationToken cancellationToken) => _GetAsync("generic_tools", projectId, page, pageSize, locale, cancellationToken, ("tool_id", toolId));
    }

    public class FormsClient : SubClient
    {
        public FormsClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<Form>>> ListAsync(long projectId, int pageNumber, int pageSize, CancellationToken cancellationToken) =>
            await Rest.GetAsync<IList<Form>>($"/rest/v1.0/projects/{projectId}/forms?" + RestCore.Query(("page", pageNumber), ("per_page", pageSize)), cancellationToken).ConfigureAwait(false);
    }

    public class ProjectFoldersClient : SubClient
    {
        public ProjectFoldersClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<Folder>> ShowRootFolderAsync(long projectId) => await Rest.GetAsync<Folder>($"/rest/v1.0/projects/{projectId}/folders").ConfigureAwait(false);
        public async Task<IVeldalinResponse<Folder>> ShowAsync(long projectId, long folderId) => await Rest.GetAsync<Folder>($"/rest/v1.0/projects/{projectId}/folders/{folderId}").ConfigureAwait(false);
    }

    public class DrawingAreasClient : SubClient
    {
        public DrawingAreasClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<DrawingArea>>> ListAsync(long projectId) => await Rest.GetAsync<IList<DrawingArea>>($"/rest/v1.0/projects/{projectId}/drawing_areas").ConfigureAwait(false);
    }

    public class DrawingsClient : SubClient
    {
        public DrawingsClient(RestCore rest) : base(rest) { }

        public async Task<IVeldalinResponse<IList<DrawingRevision>>> ListByDrawingAreaAsync(long projectId, long drawingAreaId, bool currentOnly, int page, int pageSize, CancellationToken cancellationToken) =>
            await Rest.GetAsync<IList<DrawingRevision>>($"/rest/v1.0/projects/{projectId}/drawing_areas/{drawingAreaId}/drawings?" +
                RestCore.Query(("current_only", currentOnly), ("page", page), ("per_page", pageSize)), cancellationToken).ConfigureAwait(false);

        public async Task<IVeldalinResponse<SketchList>> ListSketchesAsync(long projectId, long drawingId, CancellationToken cancellationToken) =>
            await Rest.GetAsync<SketchList>($"/rest/v1.0/projects/{projectId}/drawings/{drawingId}/sketches", cancellationToken).ConfigureAwait(false);

        public async Task<IVeldalinResponse<PdfDownloadPageComplete>> EnqueuePdfDownloadPagesAsync(long projectId, long drawingId, PdfDownloadPagePostBody body, CancellationToken cancellationToken) =>
            await Rest.SendAsync<PdfDownloadPageComplete>(HttpMethod.Post, $"/rest/v1.0/projects/{projectId}/drawings/{drawingId}/pdf_download_pages", body, cancellationToken).ConfigureAwait(false);

        public async Task<IVeldalinResponse<PdfDownloadPageComplete>> ShowPdfDownloadPagesAsync(long projectId, long drawingId, long id, CancellationToken cancellationToken) =>
            await Rest.GetAsync<PdfDownloadPageComplete>($"/rest/v1.0/projects/{projectId}/drawings/{drawingId}/pdf_download_pages/{id}", cancellationToken).ConfigureAwait(false);
    }

    public class MarkupLayersClient : SubClient
    {
        public MarkupLayersClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<MarkupLayer>>> ListAsync(long projectId, long drawingId) =>
            await Rest.GetAsync<IList<MarkupLayer>>($"/rest/v1.0/projects/{projectId}/drawings/{drawingId}/markup_layers").ConfigureAwait(false);
    }

    public class AlbumsClient : SubClient
    {
        public AlbumsClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<Album>>> ListAsync(long projectId) => await Rest.GetAsync<IList<Album>>($"/rest/v1.0/projects/{projectId}/albums").ConfigureAwait(false);
    }

    public class PhotosClient : SubClient
    {
        public PhotosClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<Photo>>> ListAsync(long projectId, long albumId, int page, int pageSize, CancellationToken cancellationToken) =>
            await Rest.GetAsync<IList<Photo>>($"/rest/v1.0/projects/{projectId}/albums/{albumId}/photos?" + RestCore.Query(("page", page), ("per_page", pageSize)), cancellationToken).ConfigureAwait(false);
    }

    public class SpecificationDivisionsClient : SubClient
    {
        public SpecificationDivisionsClient(RestCore rest) : base(rest) { }
        public async Task<IVeldalinResponse<IList<SpecificationDivision>>> ListAsync(long projectId) =>
            await Rest.GetAsync<IList<SpecificationDivision>>($"/rest/v1.0/projects/{projectId}/specification_divisions").ConfigureAwait(false);
    }

    public class SpecificationSectionRevisionsClient : SubClient
    {
        public SpecificationSectionRevisionsClient(RestCore rest) : base(rest) { }

        public Task<IVeldalinResponse<IList<SpecificationSectionRevision>>> ListAsync(long projectId, long divisionId) => ListAsync(projectId, divisionId, 1, 100);

        public async Task<IVeldalinResponse<IList<SpecificationSectionRevision>>> ListAsync(long projectId, long divisionId, int page, int pageSize) =>
            await Rest.GetAsync<IList<SpecificationSectionRevision>>($"/rest/v1.0/projects/{projectId}/specification_section_revisions?" +
                RestCore.Query(("specification_division_id", divisionId), ("page", page), ("per_page", pageSize))).ConfigureAwait(false);
    }
}
