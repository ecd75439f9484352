/*
 * Keeps the OAuth session in memory and in a JSON file under the user's local application data
 * folder. The getter loads the file lazily, StoreSession writes the file and then the cache, and
 * DeleteStoredFile removes only the file, leaving any cached session in place.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Veldalin.Api.Models;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Services
{
    public class OAuthSessionService : IOAuthSessionService
    {
        private OAuthSession _authSession;
        public OAuthSession AuthSession
        {
            // When no file exists the result is null and nothing is cached, so each later read
            // checks the file again.
            get => _authSession ?? (_authSession = GetSessionFromStoredCredentials());
            set => _authSession = value;
        }

        public OAuthSession GetSessionFromStoredCredentials()
        {
            var fileName = GetSessionFilename();
            OAuthSession authSession = null;
            if (File2.Exists(fileName))
            {
                var credentials = File2.ReadAllText(fileName);
                authSession = JsonConvert.DeserializeObject<OAuthSession>(credentials);
            }

            return authSession;
        }

        /// <summary>
        /// Creates the directory as a side effect, so callers that read, write or delete the file
        /// need not create it.
        /// </summary>
        public string GetSessionFilename()
        {
            var fileName = Path2.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                AppInfoHelper.Company,
                AppInfoHelper.Name,
                "SessionInfo.json");
            Directory2.CreateDirectory(Path2.GetDirectoryName(fileName));
            return fileName;
        }

        public void StoreSession(OAuthSession session)
        {
            var fileName = GetSessionFilename();
            var credentials = JsonConvert.SerializeObject(session);
            File2.WriteAllText(fileName, credentials);
            AuthSession = session;
        }

        public void DeleteStoredFile()
        {
            var sessionFile = GetSessionFilename();
            if (File2.Exists(sessionFile)) File2.Delete(sessionFile);
        }
    }
}
