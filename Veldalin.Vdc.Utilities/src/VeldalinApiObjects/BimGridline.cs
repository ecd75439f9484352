/*
 * Maps a VDC gridline record's JSON keys to properties, including a nested GridlineFile.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class BimGridline
    {
        /// <summary>
        /// JsonIgnore keeps this out of serialized JSON and deserialization never sets it, so it
        /// only holds what code assigns.
        /// </summary>
        [JsonIgnore]
        public string UploadUuid;

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("coordinate_system")]
        public string CoordinateSystem { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("gridline_file")]
        public GridlineFile GridlineFile { get; set; }
    }
}
