/*
 * Holds a user's profile details as sent under a mention's "login_information" key: id, login,
 * name, company, job title, phone numbers and locale. The class has no [DataContract], so Json.NET
 * maps members by their JsonProperty keys.
 */
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class LoginInformation
    {
        /// <summary>
        /// The JSON key is "id", but the property is UserId.
        /// </summary>
        [DataMember]
        [JsonProperty("id")]
        public long UserId { get; set; }

        [DataMember]
        [JsonProperty("business_phone_with_extension")]
        public string BusinessPhoneWithExtension { get; set; }

        [DataMember]
        [JsonProperty("company_name")]
        public string CompanyName { get; set; }

        [DataMember]
        [JsonProperty("job_title")]
        public string JobTitle { get; set; }

        [DataMember]
        [JsonProperty("locale")]
        public string Locale { get; set; }

        [DataMember]
        [JsonProperty("login")]
        public string Login { get; set; }

        [DataMember]
        [JsonProperty("mobile_phone")]
        public string MobilePhone { get; set; }

        [DataMember]
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
