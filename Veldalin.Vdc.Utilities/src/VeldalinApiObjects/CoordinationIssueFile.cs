/*
 * Maps a coordination issue file by id and uuid, with its name and the company and project it
 * belongs to.
 */
using Newtonsoft.Json;

using System;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueFile
    {
        [JsonProperty("company_id")]
        public long CompanyId { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("uuid")]
        public Guid Guid { get; set; }
    }
}
