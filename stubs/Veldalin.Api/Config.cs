// Stand-in for the platform client's configuration (the real client library is not served).
using System;

namespace Veldalin.Api.Config
{
    public class VeldalinConfig
    {
        public VeldalinConfig(string clientId, string clientSecret, Uri callbackUri)
        {
            ClientId = clientId;
            ClientSecret = clientSecret;
            CallbackUri = callbackUri;
        }

        public string ClientId { get; }
        public string ClientSecret { get; }
        public Uri CallbackUri { get; }
        public string UserAgent { get; set; }
        public Uri VeldalinApiUri { get; set; }
        public Uri VeldalinAuthUri { get; set; }
        /// <summary>Sent as the Veldalin-Company-Id header when greater than 0.</summary>
        public long VeldalinCompanyId { get; set; }
    }
}
