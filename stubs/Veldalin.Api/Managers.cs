// Stand-in for the platform client's session handling (the real client library is not served).
using System;
using System.IO;
using Newtonsoft.Json;
using Veldalin.Api.Models;

namespace Veldalin.Api.Managers
{
    /// <summary>
    /// Holds the OAuth session the client signs its requests with, and keeps it in a file of its own between runs,
    /// so a new client can refresh the last session (Ditto calls RefreshSessionAsync() with no session in hand).
    /// </summary>
    public class SessionManager
    {
        private static string FilePath => Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Veldalin.Api", "session.json");

        private OAuthSession _session;

        public OAuthSession Session
        {
            get => _session ?? (_session = File.Exists(FilePath) ? JsonConvert.DeserializeObject<OAuthSession>(File.ReadAllText(FilePath)) : null);
            set
            {
                _session = value;
                if (value == null)
                {
                    File.Delete(FilePath);
                    return;
                }

                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonConvert.SerializeObject(value));
            }
        }
    }
}
