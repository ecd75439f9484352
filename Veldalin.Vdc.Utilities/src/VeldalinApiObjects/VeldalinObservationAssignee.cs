using Newtonsoft.Json;
using Veldalin.Vdc.Utilities.Extensions;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class VeldalinObservationAssignee
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// VeldalinCompany has no JsonProperty names, so the vendor's fields bind only by property
        /// name.
        /// </summary>
        [JsonProperty("vendor")]
        public VeldalinCompany Vendor { get; set; }
    }
}
