/*
 * Maps an item linked to a coordination issue: its type, URL, id and a small data block. The class
 * has no [DataContract], so Json.NET maps members by their JsonProperty keys and the [DataMember]
 * marks do not make serialization opt-in.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueLinkedItem
    {
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("coordination_issue_id")]
        public long CoordinationIssueId { get; set; }

        [DataMember]
        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [DataMember]
        [JsonProperty("item_url")]
        public string ItemUrl { get; set; }

        [DataMember]
        [JsonProperty("item_id")]
        public long ItemId { get; set; }

        /// <summary>
        /// Null when the JSON has no "item_data" key.
        /// </summary>
        [DataMember]
        [JsonProperty("item_data")]
        public CoordinationIssueLinkedItemData ItemData { get; set; }
    }
}
