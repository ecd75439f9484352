/*
 * Holds one status change: who made it, the linked observation or RFI item, and the status before
 * and after.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityStatusChangeDetails
    {
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("created_by")]
        public VeldalinUser CreatedBy { get; set; }

        /// <summary>
        /// Each link is read from its own key, so either one stays null when its key is absent.
        /// </summary>
        [DataMember]
        [JsonProperty("linked_observation_item")]
        public LinkedObservation LinkedObservation { get; set; }

        [DataMember]
        [JsonProperty("linked_rfi")]
        public CoordinationIssueLinkedItem LinkedRfi { get; set; }

        /// <summary>
        /// Statuses are kept as plain strings with no check against a fixed set.
        /// </summary>
        [DataMember]
        [JsonProperty("new_status")]
        public string NewStatus { get; set; }

        [DataMember]
        [JsonProperty("old_status")]
        public string OldStatus { get; set; }
    }
}
