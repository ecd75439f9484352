using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace Quarivel.Shared.Models
{
    /// <summary>
    /// The release manifest (RELEASES): a JSON array of releases, e.g.
    /// [{"Version": "1.2.0", "SHA1": "&lt;40 uppercase hex&gt;", "NupkgFileSourceLocation": "https://host/App.1.2.0.nupkg",
    ///   "RequiredDotNetFramework": 461808}].
    /// </summary>
    public class Releases
    {
        private readonly IList<Release> _releases;

        public Releases(IList<Release> releases)
        {
            _releases = releases;
        }

        /// <summary>
        /// The release with the highest version.
        /// </summary>
        public Release Latest => _releases.OrderByDescending(release => release.GetVersion()).FirstOrDefault();

        public static Releases FromJsonFile(string filePath) => new Releases(JsonConvert.DeserializeObject<List<Release>>(File.ReadAllText(filePath)));
    }

    public class Release
    {
        public string Version { get; set; }

        public string SHA1 { get; set; }

        public string NupkgFileSourceLocation { get; set; }

        public int RequiredDotNetFramework { get; set; }

        /// <summary>
        /// The folder the release is extracted to, e.g. app-1.2.0.
        /// </summary>
        [JsonIgnore]
        public string AppDirName => "app-" + GetVersion();

        public Version GetVersion() => System.Version.Parse(Version);
    }
}
