/*
 * Maps an issue trade to its id and display name.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueTrade
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
