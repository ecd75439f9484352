/*
 * Holds the details of a creation activity: who created the item, when, and who it was first
 * assigned to.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityCreationDetails
    {
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("created_by")]
        public VeldalinUser CreatedBy { get; set; }

        [DataMember]
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// A missing "assignee" key leaves this null.
        /// </summary>
        [DataMember]
        [JsonProperty("assignee")]
        public VeldalinUser Assignee { get; set; }
    }
}
