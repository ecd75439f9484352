/*
 * Maps one permitted action to its id and action name.
 */
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class PermittedActions
    {
        [JsonProperty("action_name")]
        public string ActionName { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }
    }
}
