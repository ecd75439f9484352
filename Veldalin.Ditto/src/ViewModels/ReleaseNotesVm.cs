using System.Collections.Generic;
using System.Linq;
using Veldalin.Ditto.IO;
using Newtonsoft.Json;
using Veldalin.Ditto.Properties;
using System.Reflection;
using Veldalin.Ditto.Helpers;

namespace Veldalin.Ditto.ViewModels
{
    public class ReleaseNotesVm : BaseVm
    {
        public ReleaseNotesVm()
        {
            var releaseBlogEntries = _ReadReleaseNotes();

            if (!string.IsNullOrWhiteSpace(releaseBlogEntries))
            {
                // EscapeHtml only changes how strings are written, not how they are read.
                var releases = JsonConvert.DeserializeObject<IEnumerable<Release>>(releaseBlogEntries,
                    new JsonSerializerSettings
                    {
                        StringEscapeHandling = StringEscapeHandling.EscapeHtml
                    });

                // Newest first; with no file the default empty list stays.
                Releases = releases.OrderByDescending(r => r.ReleaseDate);
            }
        }

        public IEnumerable<Release> Releases { get; } = new List<Release>();

        public string Title => "Veldalin Extracts " + Resources.ReleaseNotes;

        private string _ReadReleaseNotes()
        {
            // get the release notes from the file path
            // we ran into an error getting it via the resource file,
            // that showed a problem with ditto install
            // this change was needed to circumvent that.
            try
            {
                // Read next to the executing assembly, so the file must be deployed beside it.
                var filePath = Path2.Combine(Path2.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "release-notes.json");

                if (File2.Exists(filePath))
                {
                    return File2.ReadAllText(filePath);
                }
            }
            catch (System.Exception ex)
            {
                BugsnagHelper.Error(ex);
            }

            // An empty result skips deserialization and leaves the empty default list.
            return string.Empty;
        }
    }
}
