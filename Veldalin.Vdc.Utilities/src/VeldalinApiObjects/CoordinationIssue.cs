/*
 * Maps one coordination issue from the API, with its people, location, trade, linked items,
 * observations, drawings and viewpoints. Assignee, CreatedBy, Location and Trade start as empty
 * objects. A missing JSON key therefore leaves an instance to read from rather than null. A JSON
 * null still overwrites it under default settings.
 */
using System;

using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssue
    {
        /// <summary>
        /// Public field marked JsonIgnore, so these upload identifiers are never read from or
        /// written to JSON.
        /// </summary>
        [JsonIgnore]
        public string[] UploadUuids;

        [JsonProperty("attachments")]
        public CoordinationIssueAttachment[] Attachments { get; set; }

        /// <summary>
        /// This default instance never ran its CompanyName setter, so its CompanyName is null and
        /// not the no-company text.
        /// </summary>
        [JsonProperty("assignee")]
        public CoordinationIssueUser Assignee { get; set; } = new CoordinationIssueUser();

        [JsonProperty("comments_count")]
        public int CommentsCount { get; set; }

        [JsonProperty("coordination_issue_file")]
        public CoordinationIssueCoordinationIssueFile CoordinationIssueFile { get; set; }

        [JsonProperty("coordination_issue_file_id")]
        public long CoordinationIssueFileId { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("created_by")]
        public CoordinationIssueUser CreatedBy { get; set; } = new CoordinationIssueUser();

        [JsonProperty("creation_source")]
        public string CreationSource { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        /// <summary>
        /// Nullable, so an issue without a due date reads as null instead of a minimum date.
        /// </summary>
        [JsonProperty("due_date")]
        public DateTime? DueDate { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("issue_number")]
        public long IssueNumber { get; set; }

        [JsonProperty("issue_type")]
        public string IssueType { get; set; }

        [JsonProperty("linked_drawings")]
        public CoordinationIssueLinkedDrawing[] LinkedDrawings { get; set; }

        [JsonProperty("linked_observation_items")]
        public LinkedObservation[] LinkedObservations { get; set; }

        [JsonProperty("linked_veldalin_items")]
        public CoordinationIssueLinkedItem[] LinkedItems { get; set; }

        [JsonProperty("location")]
        public CoordinationIssueLocation Location { get; set; } = new CoordinationIssueLocation();

        [JsonProperty("origin")]
        public CoordinationIssueOrigin Origin { get; set; }

        [JsonProperty("priority")]
        public string Priority { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("trade")]
        public CoordinationIssueTrade Trade { get; set; } = new CoordinationIssueTrade();

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        /// <summary>
        /// The "uuid" key may be absent and leave an empty Guid. If the key is present with null,
        /// deserialization fails.
        /// </summary>
        [JsonProperty("uuid", Required = Required.DisallowNull)]
        public Guid Guid { get; set; }

        [JsonProperty("viewpoints")]
        public CoordinationIssueViewpoint[] Viewpoints { get; set; }

        /// <summary>
        /// No JsonProperty, so Json.NET maps this under the key "CompanyId" by its property name.
        /// </summary>
        public long CompanyId { get; set; }
    }
}
