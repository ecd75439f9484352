/*
 * Builds a partial-update body for a coordination issue in which only chosen fields are sent. Each
 * optional property has a public Patch flag and a ShouldSerialize method that returns that flag.
 * Json.NET calls that method and writes the property only when it returns true. Id always
 * serializes. Guid serializes unless PatchGuid is cleared. To change a field, set both its value
 * and its flag before serializing.
 */
using System;

using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssuePatch
    {
        /// <summary>
        /// Flags are JsonIgnore fields, so they steer output without appearing in it. All default
        /// to false except PatchGuid.
        /// </summary>
        [JsonIgnore]
        public bool PatchAssigneeId;
        [JsonIgnore]
        public bool PatchDescription;
        [JsonIgnore]
        public bool PatchDueDate;
        [JsonIgnore]
        public bool PatchIssueType;
        [JsonIgnore]
        public bool PatchLocationId;
        [JsonIgnore]
        public bool PatchPriority;
        [JsonIgnore]
        public bool PatchStatus;
        [JsonIgnore]
        public bool PatchTitle;
        [JsonIgnore]
        public bool PatchTradeId;
        /// <summary>
        /// True by default, so "uuid" is sent unless a caller clears it. An untouched Guid goes out
        /// as the empty Guid.
        /// </summary>
        [JsonIgnore]
        public bool PatchGuid = true;

        [JsonProperty("assignee_id")]
        public long? AssigneeId { get; set; }
        /// <summary>
        /// Json.NET's ShouldSerialize naming convention ties this method to AssigneeId. Setting
        /// PatchAssigneeId with a null value sends an explicit null under default settings.
        /// </summary>
        public bool ShouldSerializeAssigneeId()
        {
            return PatchAssigneeId;
        }

        [JsonProperty("description")]
        public string Description { get; set; }
        public bool ShouldSerializeDescription()
        {
            return PatchDescription;
        }

        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }
        public bool ShouldSerializeDueDate()
        {
            return PatchDueDate;
        }

        /// <summary>
        /// Has no ShouldSerialize method, so it is always written. For example, Id = 42, Title =
        /// "X" and PatchTitle = true give {"id":42,"title":"X","uuid":...}. Other properties are
        /// omitted even when they hold values.
        /// </summary>
        [JsonProperty("id", Required = Required.DisallowNull)]
        public long Id { get; set; }

        [JsonProperty("issue_type")]
        public string IssueType { get; set; }
        public bool ShouldSerializeIssueType()
        {
            return PatchIssueType;
        }

        [JsonProperty("location_id")]
        public long? LocationId { get; set; }
        public bool ShouldSerializeLocationId()
        {
            return PatchLocationId;
        }

        [JsonProperty("priority")]
        public string Priority { get; set; }
        public bool ShouldSerializePriority()
        {
            return PatchPriority;
        }

        [JsonProperty("status")]
        public string Status { get; set; }
        public bool ShouldSerializeStatus()
        {
            return PatchStatus;
        }

        [JsonProperty("title")]
        public string Title { get; set; }
        public bool ShouldSerializeTitle()
        {
            return PatchTitle;
        }

        [JsonProperty("trade_id")]
        public long? TradeId { get; set; }
        public bool ShouldSerializeTradeId()
        {
            return PatchTradeId;
        }

        /// <summary>
        /// Written by default; see PatchGuid.
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Guid { get; set; }
        public bool ShouldSerializeGuid()
        {
            return PatchGuid;
        }        
    }
}
