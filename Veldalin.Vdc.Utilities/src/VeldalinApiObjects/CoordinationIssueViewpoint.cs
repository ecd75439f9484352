/*
 * Maps a saved issue viewpoint. Camera, redline and section data stay as raw strings, and the
 * snapshot is a separate object.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueViewpoint
    {
        /// <summary>
        /// Kept as raw strings. Nothing in this class parses their contents.
        /// </summary>
        [JsonProperty("camera_data")]
        public string CameraData { get; set; }

        [JsonProperty("redlines_data")]
        public string RedlinesData { get; set; }

        [JsonProperty("sections_data")]
        public string SectionsData { get; set; }

        [JsonProperty("snapshot")]
        public CoordinationIssueSnapshot Snapshot { get; set; }
    }
}
