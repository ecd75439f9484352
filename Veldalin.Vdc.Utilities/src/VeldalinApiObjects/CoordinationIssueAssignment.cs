/*
 * Records one reassignment of a coordination issue: the old and new assignee ids, who made the
 * change and when.
 */
using Newtonsoft.Json;

using System;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueAssignment
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("coordination_issue_id")]
        public long CoordinationIssueId { get; set; }

        /// <summary>
        /// A non-nullable long, so a missing key leaves 0 rather than marking "no previous
        /// assignee".
        /// </summary>
        [JsonProperty("old_assignee_id")]
        public long OldAssigneeId { get; set; }

        [JsonProperty("new_assignee_id")]
        public long NewAssigneeId { get; set; }

        [JsonProperty("created_by_id")]
        public long CreatedById { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
