/*
 * Links a mention's own id to the login details of the mentioned user.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class Mention
    {
        [DataMember]
        [JsonProperty("id")]
        public long MentionId { get; set; }

        [DataMember]
        [JsonProperty("login_information")]
        public LoginInformation LoginInformation { get; set; }
    }
}
