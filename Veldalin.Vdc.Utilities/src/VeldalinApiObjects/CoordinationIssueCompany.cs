/*
 * Maps a key/value JSON pair to a company, with the string "key" as Id and "value" as Name.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueCompany
    {
        [JsonProperty("key")]
        public string Id { get; set; }

        [JsonProperty("value")]
        public string Name { get; set; }
    }
}
