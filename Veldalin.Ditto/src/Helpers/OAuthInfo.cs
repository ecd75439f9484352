/*
 * Picks OAuth client credentials by host, and builds and parses the authorization code redirect.
 * GetClientId and GetClientSecret return the mapped value only when both the API host and the auth
 * host appear in the table; otherwise each returns its fixed fallback. A callback is recognized by
 * its authority, and the code is read from its code query parameter.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Veldalin.Ditto.Helpers
{
    public static class OAuthInfo
    {
        private static readonly string _productionClientId = "YOUR_CLIENT_ID";

        private static readonly string _productionClientSecret = "YOUR_CLIENT_SECRET";

        /// <summary>
        /// Keys use the default case-sensitive ordinal comparer, so API.veldalin.com would not
        /// match api.veldalin.com.
        /// </summary>
        private static readonly IReadOnlyDictionary<string, string> _hostToClientIdMapping = new Dictionary<string, string>
        {
            { "api.veldalin.com", _productionClientId },
            { "login.veldalin.com", _productionClientId },
            { "api-sandbox-monthly.veldalin.com", _productionClientId }
        };

        private static readonly IReadOnlyDictionary<string, string> _hostToClientSecretMapping = new Dictionary<string, string>
        {
            { "api.veldalin.com", _productionClientSecret },
            { "login.veldalin.com", _productionClientSecret },
            { "api-sandbox-monthly.veldalin.com", _productionClientSecret }
        };

        private const string _uriAuthority = "veldalinextracts";

        public static string GetClientId(string apiHost, string authHost)
        {
            // The value comes from the API host, and the auth host is only checked for membership.
            // For example, api.veldalin.com with login.veldalin.com returns the mapped id, while
            // the same API host with an unlisted auth host returns the fallback.
            bool resultApi = _hostToClientIdMapping.TryGetValue(apiHost, out string apiClientId);
            bool resultAuth = _hostToClientIdMapping.ContainsKey(authHost);

            if (resultApi && resultAuth)
            {
                return apiClientId;
            }

            return "YOUR_FALLBACK_CLIENT_ID";
        }

        public static string GetClientSecret(string apiHost, string authHost)
        {
            bool resultApi = _hostToClientSecretMapping.TryGetValue(apiHost, out string apiClientSecret);
            bool resultAuth = _hostToClientSecretMapping.ContainsKey(authHost);

            if (resultApi && resultAuth)
            {
                return apiClientSecret;
            }

            return "YOUR_FALLBACK_CLIENT_SECRET";
        }

        public static Uri CallbackUri => new Uri("https://" + _uriAuthority);

        public static bool IsCallBack(Uri uri)
        {
            // The authority is lowercased before the comparison, so letter case in the incoming
            // authority does not matter.
            return uri.Authority.ToLowerInvariant() == _uriAuthority;
        }

        public static string GetAuthCodeFromCallback(Uri uri)
        {
            var query = HttpUtility.ParseQueryString(uri.Query);
            // NameValueCollection.Get returns null when the query has no code parameter.
            var authCode = query.Get("code");

            return authCode;
        }

        public static Uri GetAuthCodeUri(string serverPath, string clientId, Uri callbackUri)
        {
            // serverPath must end with a slash, because oauth/authorize is appended to it
            // directly.
            return new Uri($"{serverPath}oauth/authorize?response_type=code&client_id={clientId}&redirect_uri={callbackUri}&view=mobile");
        }
    }
}
