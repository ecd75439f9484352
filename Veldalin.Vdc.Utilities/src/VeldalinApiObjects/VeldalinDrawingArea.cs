using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// An id-only reference used inside a drawing. The full area, with its sets and disciplines, is
    /// VeldalinDrawingArea.
    /// </summary>
    public class VeldalinDrawingAreaArea
    {
        [JsonProperty("id")]
        public long Id { get; set; }
    }
    public class VeldalinDrawingArea
    {
        [JsonProperty("id")]
        public long Id { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("drawings_count")]
        public int DrawingsCount { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        /// <summary>
        /// Null, not empty, when the response omits the array.
        /// </summary>
        [JsonProperty("drawing_sets")]
        public VeldalinDrawingSet[] DrawingSets { get; set; }
        [JsonProperty("drawing_disciplines")]
        public VeldalinDrawingDiscipline[] DrawingDisciplines { get; set; }
    }
}
