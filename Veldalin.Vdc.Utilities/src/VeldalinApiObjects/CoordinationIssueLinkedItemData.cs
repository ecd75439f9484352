/*
 * Holds the summary data of a linked item: subject, number and whether it has an official
 * response.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueLinkedItemData
    {
        [DataMember]
        [JsonProperty("has_official_response")]
        public bool HasOfficialResponse { get; set; }

        [DataMember]
        [JsonProperty("subject")]
        public string Subject { get; set; }

        /// <summary>
        /// Kept as a string, so number formats with letters or separators survive unchanged.
        /// </summary>
        [DataMember]
        [JsonProperty("number")]
        public string Number { get; set; }
    }
}
