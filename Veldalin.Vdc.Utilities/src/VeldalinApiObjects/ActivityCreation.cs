/*
 * Holds a creation activity: the base activity fields plus the creation details under "details".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityCreation : VeldalinActivity
    {
        [DataMember]
        [JsonProperty("details")]
        public ActivityCreationDetails Details { get; set; }
    }
}
