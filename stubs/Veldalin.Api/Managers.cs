// Stand-in for the platform client's session handling (the real client library is not served).
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>Holds the OAuth session the client signs its requests with.</summary>
    public class SessionManager
    {
        public OAuthSession Session { get; set; }
    }
}
