/*
 * Holds a status-change activity: the base activity fields plus the change details under
 * "details".
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityStatusChange : VeldalinActivity
    {
        [DataMember]
        [JsonProperty("details")]
        public ActivityStatusChangeDetails Details { get; set; }
    }
}
