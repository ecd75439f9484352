/*
 * Defines the Newtonsoft.Json data contracts for VDC bim files, their extractions, extraction
 * items and extraction events; each JsonProperty attribute maps a snake_case JSON key to a C#
 * property. The classes hold no logic and only nest one another: BimFileExtraction carries lists
 * of errors and BimFileExtractionItem records, and BimFileExtractionEvent carries a
 * BfeeBimFileUpload read from its bim_file_upload key. Keys missing from a payload leave
 * properties at their defaults.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Object representation of bim file as returned from VDC.
    ///
    /// Example JSON from VDC
    /// {
    ///     "bim_files":[
    ///         {
    ///             "bim_viewpoints_count":0,
    ///             "company_id":21237682,
    ///             "project_id":41230855,
    ///             "file_name":"TestFile",
    ///             "id":1099180,
    ///             "uuid":"345da01d-663d-4ec2-aa94-42409805c70b"
    ///         }
    /// }
    ///
    /// </summary>
    public class BimFile
    {
        [JsonProperty("company_id")]
        public long CompanyId { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// The "uuid" string is parsed into a Guid during deserialization, so a value that is not a
        /// valid GUID makes deserialization throw.
        /// </summary>
        [JsonProperty("uuid")]
        public Guid Guid { get; set; }
    }

    /// <summary>
    /// Corresponds to a BimFileExtraction object over in VDC rails codebase.
    /// </summary>
    public class BimFileExtraction
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_file_upload_id")]
        public long BimFileUploadId { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        /// <summary>
        /// Stays null, not an empty list, when "errors" is missing from the JSON; the same holds
        /// for the extraction items below.
        /// </summary>
        [JsonProperty("errors")]
        public List<Error> Errors { get; set; }

        [JsonProperty("extraction_items")]
        public List<BimFileExtractionItem> BimFileExtractionItems { get; set; }

        /// <summary>
        /// Read as a double here, while BimFileExtractionItem and BimFileExtractionEvent read
        /// progress as a float.
        /// </summary>
        [JsonProperty("progress")]
        public double Progress { get; set; }

        [JsonProperty("retry_count")]
        public int RetryCount { get; set; }

        /// <summary>
        /// Kept as the raw status text; no set of allowed values is checked here.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }

    /// <summary>
    /// Corresponds to a BimFileExtractionItem object over in VDC rails codebase.
    /// </summary>
    public class BimFileExtractionItem
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_file_extraction_id")]
        public long BimFileExtractionId { get; set; }

        [JsonProperty("error")]
        public Error Error { get; set; }

        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("progress")]
        public float Progress { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }

    /// <summary>
    /// Object representation of the BimFileExtractionEvent object on VDC.
    /// </summary>
    public class BimFileExtractionEvent
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or a missing key reads as null instead of 0; the parent
        /// extraction and viewpoint ids below behave the same way.
        /// </summary>
        [JsonProperty("bim_model_revision_id")]
        public long? BimModelRevisionId { get; set; }

        /// <summary>
        /// Unlike the DateTime timestamps on BimFileExtraction, these stay strings, so any date
        /// parsing is left to the caller.
        /// </summary>
        [JsonProperty("created_at")]
        public string CreatedAt { get; set; }

        [JsonProperty("parent_bim_file_extraction_id")]
        public long? ParentBimFileExtractionId { get; set; }

        [JsonProperty("progress")]
        public float Progress { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("updated_at")]
        public string UpdatedAt { get; set; }

        [JsonProperty("viewpoint_id")]
        public long? ViewpointId { get; set; }

        /// <summary>
        /// Starts as an empty instance, so when "bim_file_upload" is absent the property is still
        /// non-null, with Id and BimFileId at 0 and FileVersionId null.
        /// </summary>
        [JsonProperty("bim_file_upload")]
        public BfeeBimFileUpload BimFileUpload { get; set; } = new BfeeBimFileUpload();

        /// <summary>
        /// "Subclass" of the BimFileExtractionEvent object, what is returned
        /// by the nested bim_file_upload attribute.
        /// </summary>
        public class BfeeBimFileUpload
        {
            [JsonProperty("id")]
            public long Id { get; set; }

            [JsonProperty("bim_file_id")]
            public long BimFileId { get; set; }

            /// <summary>
            /// Nullable so that a JSON null file version deserializes as null.
            /// </summary>
            [JsonProperty("file_version_id")]
            public long? FileVersionId { get; set; }
        }
    }
}
