/*
 * Contract for holding the current OAuth session and for storing, loading and deleting it in a
 * session file.
 */
using Veldalin.Api.Models;

namespace Veldalin.Ditto.Services
{
    public interface IOAuthSessionService
    {
        OAuthSession AuthSession { get; set; }

        void DeleteStoredFile();

        string GetSessionFilename();

        OAuthSession GetSessionFromStoredCredentials();

        void StoreSession(OAuthSession session);
    }
}
