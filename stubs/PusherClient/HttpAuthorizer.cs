// Stand-in for the PusherClient package's HTTP channel authorizer (package not served here): posts socket_id and channel_name to the authorization URL.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace PusherClient
{
    /// <summary>
    /// The package's HttpAuthorizer implements the authorizer interfaces and also offers a
    /// synchronous Authorize. This one has only AuthorizeAsync, so PusherOptions here takes this
    /// class where the package takes an interface.
    /// </summary>
    public class HttpAuthorizer
    {
        private static readonly HttpClient Client = new HttpClient();

        public HttpAuthorizer(string authEndpoint)
        {
            AuthEndpoint = new Uri(authEndpoint);
        }

        public Uri AuthEndpoint { get; }

        public AuthenticationHeaderValue AuthenticationHeader { get; set; }

        /// <summary>
        /// Returns the authorizer's JSON answer. 401/403 throw ChannelUnauthorizedException; any
        /// other failure throws ChannelAuthorizationFailureException.
        /// </summary>
        public async Task<string> AuthorizeAsync(string channelName, string socketId)
        {
            using var request = new HttpRequestMessage(HttpMethod.Post, AuthEndpoint)
            {
                Content = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "channel_name", channelName },
                    { "socket_id", socketId },
                }),
            };
            request.Headers.Authorization = AuthenticationHeader;

            HttpResponseMessage response;
            try
            {
                response = await Client.SendAsync(request).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new ChannelAuthorizationFailureException(channelName, socketId, e.Message);
            }

            using (response)
            {
                var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                if (response.StatusCode == HttpStatusCode.Unauthorized || response.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new ChannelUnauthorizedException(channelName, socketId, body);
                }

                if (!response.IsSuccessStatusCode)
                {
                    throw new ChannelAuthorizationFailureException(channelName, socketId, $"{(int)response.StatusCode}: {body}");
                }

                return body;
            }
        }
    }
}
