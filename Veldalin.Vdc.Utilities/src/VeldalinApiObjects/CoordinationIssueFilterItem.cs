/*
 * A key/value pair used as a filter entry. Its public Id field is marked JsonIgnore and never
 * serialized.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueFilterItem
    {
        [JsonIgnore]
        public long Id;

        [JsonProperty("key")]
        public string Key { get; set; }

        [JsonProperty("value")]
        public string Value { get; set; }
    }
}
