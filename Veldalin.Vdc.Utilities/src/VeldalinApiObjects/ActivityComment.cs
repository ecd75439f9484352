/*
 * Holds a comment activity and its comment details. IsAwaitingLoad has no [DataMember] and is
 * marked JsonIgnore, so neither serializer reads or writes it.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityComment : VeldalinActivity
    {
        [DataMember]
        [JsonProperty("details")]
        public ActivityCommentDetails Details { get; set; }

        [JsonIgnore]
        public bool IsAwaitingLoad { get; set; }
    }
}
