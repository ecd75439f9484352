/*
 * Maps a user attached to a coordination issue. CompanyName never holds null or empty after its
 * setter runs, because such values are replaced with a resource text.
 */
using Newtonsoft.Json;

using Veldalin.Vdc.Utilities.Properties;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueUser
    {
        private string _companyName;

        [JsonProperty("company_name")]
        public string CompanyName
        {
            get { return _companyName; }
            // A null or empty value, e.g. "company_name": "", is stored as Resources.NoCompany.
            // The getter returns null only if the setter never ran.
            set { _companyName = string.IsNullOrEmpty(value) ? Resources.NoCompany : value; }
        }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
