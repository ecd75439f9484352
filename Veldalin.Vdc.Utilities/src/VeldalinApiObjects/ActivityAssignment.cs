/*
 * Holds an assignment activity: the base activity fields plus the object under the "details" JSON
 * key.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityAssignment : VeldalinActivity
    {
        [DataMember]
        [JsonProperty("details")]
        public ActivityAssignmentDetails Details { get; set; }
    }
}
