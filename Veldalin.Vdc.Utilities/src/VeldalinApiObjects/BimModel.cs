using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Top level wrapper object around a revision.  We won't see this type of
    /// object created with us, but it is expected by VDC and is the correct
    /// top level object to use when creating a new revision.  Use the
    /// ExtractionJson() function in the BimModelRevisionWrapper class.
    /// </summary>
    public class BimModel
    {
        /// <summary>
        /// Serialized with the revision's own -1 Id until that id is assigned.
        /// </summary>
        [JsonProperty("current_revision")]
        public BimModelRevision CurrentRevision { get; set; }

        // For a BimModel, the revision is properly set as -1 until the call to
        // ExtractionJson( ... ) within the BimModelRevisionWrapper.
        [JsonProperty("id")]
        public long Id { get; set; } = -1;

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("revisions_count")]
        public int RevisionsCount { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("web_url")]
        public string WebUrl { get; set; }
    }

    /// <summary>
    /// Object representation of model revision as returned from VDC.  In the event
    /// that our current revision has not been posted we still have a need to represent
    /// what the result will be.  We merely use '-1' to represent that we are revision
    /// "unknown".  During the function call ExtractionJson( ... ) within the
    /// BimModelRevisionWrapper class the ID will be properly set.
    ///
    /// Example Json from VDC with 2 nested objects
    /// {
    ///     "bim_file_id": 883869,
    ///     "bim_model_id": 9394907,
    ///     "max_boundary": {
    ///         "x": 118.96297291887187,
    ///         "y": 501.4040008471056,
    ///         "z": 84.18999999998812
    ///     },
    ///     "min_boundary": {
    ///         "x": 0.0,
    ///         "y": -322.8400004670024,
    ///         "z": -4.199999999933209
    ///     },
    ///     "rotation": {
    ///         "x": 0.0,
    ///         "y": 0.0,
    ///         "z": 0.0
    ///     },
    ///         "published_model": {
    ///         "bim_file_upload_id": 1049740,
    ///         "created_at": "2020-05-18T18:40:49-07:00",
    ///         "file_version_id": null,
    ///         "id": 1776133,
    ///         "location_id": 2132578,
    ///         "project_id": 20801837,
    ///     "publish_status": "PUBLISHED",
    ///     "revision": 3280,
    ///     "suitability": "APPROVED",
    ///     "viewpoints": [
    ///     ]
    /// }
    /// </summary>
    public class BimModelRevision
    {
        /// <summary>
        /// The JsonIgnore fields below are client-side upload and publisher details and are never
        /// part of the revision JSON.
        /// </summary>
        [JsonIgnore]
        public string ObjectDefinitionUploadUuid;

        [JsonIgnore]
        public string PublishedModelUploadUuid;

        [JsonIgnore]
        public string PublisherName;

        [JsonIgnore]
        public string PublisherVersion;

        [JsonProperty("bim_file_id")]
        public long BimFileId { get; set; }

        [JsonProperty("bim_model_id")]
        public long BimModelId { get; set; }

        /// <summary>
        /// -1 marks a revision not yet posted; a real id replaces it. Check for -1 before using
        /// this as a service id.
        /// </summary>
        [JsonProperty("id")]
        public long Id { get; set; } = -1;

        [JsonProperty("max_boundary")]
        public Boundary MaxBoundary { get; set; }

        [JsonProperty("min_boundary")]
        public Boundary MinBoundary { get; set; }

        /// <summary>
        /// Reuses Boundary only for its x/y/z shape; these values are rotation components, not
        /// boundary coordinates.
        /// </summary>
        [JsonProperty("rotation")]
        public Boundary Rotation { get; set; }

        [JsonProperty("published_model")]
        public PublishedModel PublishedModel { get; set; }

        [JsonProperty("publish_status")]
        public string PublishStatus { get; set; }

        [JsonProperty("revision")]
        public long Revision { get; set; }

        [JsonProperty("suitability")]
        public string Suitability { get; set; }

        /// <summary>
        /// Null when the service omits "viewpoints"; an empty JSON array gives an empty list.
        /// </summary>
        [JsonProperty("viewpoints")]
        public List<BimViewpoint> Viewpoints { get; set; }
    }

    /// <summary>
    /// Object reflects what we are actually transfering to VDC.
    /// We too have an uploadUuid.
    /// </summary>
    public class BimGeometryFileBundle
    {
        /// <summary>
        /// Upload uuids stay client-side; only the revision id is serialized.
        /// </summary>
        [JsonIgnore]
        public string CellUploadUuid { get; set; }

        [JsonIgnore]
        public string NodeUploadUuid { get; set; }

        [JsonIgnore]
        public string MeshNodeUploadUuid { get; set; }

        [JsonIgnore]
        public string MeshUploadUuid { get; set; }

        /// <summary>
        /// Serialized under "bim_model_revision_id", so this is the revision id, not a bundle id;
        /// it stays -1 until set.
        /// </summary>
        [JsonProperty("bim_model_revision_id")]
        public long Id { get; set; } = -1;
    }

    /// <summary>
    /// Object representation of a boundary point as returned from VDC.
    /// </summary>
    public class Boundary
    {
        [JsonProperty("x")]
        public double X { get; set; }

        [JsonProperty("y")]
        public double Y { get; set; }

        [JsonProperty("z")]
        public double Z { get; set; }
    }

    /// <summary>
    /// Object representation of BimModelRevisionViewpoint object in VDC
    /// rails codebase. Reference `app/models/bim_model_revision_viewpoint.rb`
    /// in that project for more details.
    /// </summary>
    public class BimModelRevisionViewpoint
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        [JsonProperty("bim_viewpoint")]
        public BimViewpoint BimViewpoint { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        /// <summary>
        /// Marks the viewpoint as the revision's main one.
        /// </summary>
        [JsonProperty("primary")]
        public bool Primary { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }

    /// <summary>
    /// Object representation of a new viewpoint association.
    /// </summary>
    public class BimModelRevisionViewpointAssociation
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        [JsonProperty("bim_viewpoint_id")]
        public long BimViewpointId { get; set; }

        [JsonProperty("primary")]
        public bool Primary { get; set; }
    }

    public class BimModelRevisionGridline
    {
        /// <summary>
        /// Property name differs from the other types' Id, but the JSON key is still "id".
        /// </summary>
        [JsonProperty("id")]
        public long BimModelRevisionGridlineId { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("bim_model_id")]
        public long BimModelId { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        [JsonProperty("bim_gridline")]
        public BimGridline BimGridline { get; set; }
    }

    /// <summary>
    /// Object representation of a new gridline association.
    /// </summary>
    public class BimModelRevisionGridlineAssociation
    {
        /// <summary>
        /// Public fields rather than properties; Newtonsoft serializes them the same way through
        /// JsonProperty.
        /// </summary>
        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId;

        [JsonProperty("bim_gridline_id")]
        public long BimGridlineId;
    }

    /// <summary>
    /// Object representation of the BimModelRevisionPlan object in VDC
    /// rails codebase. Reference `app/models/bim_model_revision_plan.rb`
    /// in that project for more details.
    /// </summary>
    public class BimModelRevisionPlan
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        /// <summary>
        /// Nested plan uses the Plan-suffixed coordinate types, which match ModelCoordinates and
        /// SheetCoordinates in shape but are separate types.
        /// </summary>
        [JsonProperty("bim_plan")]
        public BimModelRevisionPlanPlan BimPlan { get; set; }

        /// <summary>
        /// Repeats BimPlan.Id from the nested object; both come from the payload and are not
        /// checked against each other.
        /// </summary>
        [JsonProperty("bim_plan_id")]
        public long BimPlanId { get; set; }
    }

    /// <summary>
    /// Object representation of the (nested in BimModelRevisionPlan) Plan object in VDC
    /// rails codebase. Reference `app/models/bim_model_revision_plan.rb`
    /// in that project for more details.
    /// </summary>
    public class BimModelRevisionPlanPlan
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_level_id")]
        public long BimLevelId { get; set; }

        [JsonProperty("drawing_id")]
        public long DrawingId { get; set; }

        [JsonProperty("image")]
        public BimPlanImageImage Image { get; set; }

        [JsonProperty("model_map_start")]
        public ModelCoordinatesPlan ModelMapStart { get; set; }

        [JsonProperty("model_map_end")]
        public ModelCoordinatesPlan ModelMapEnd { get; set; }

        [JsonProperty("sheet_map_start")]
        public SheetCoordinatesPlan SheetMapStart { get; set; }

        [JsonProperty("sheet_map_end")]
        public SheetCoordinatesPlan SheetMapEnd { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }

    public class SheetCoordinatesPlan
    {
        /// <summary>
        /// Lower-case property names follow the JSON keys; the attributes make the mapping explicit
        /// anyway.
        /// </summary>
        [JsonProperty("x")]
        public double x { get; set; }

        [JsonProperty("y")]
        public double y { get; set; }
    }

    public class ModelCoordinatesPlan
    {
        [JsonProperty("x")]
        public double x { get; set; }

        [JsonProperty("y")]
        public double y { get; set; }

        [JsonProperty("z")]
        public double z { get; set; }
    }

    /// <summary>
    /// Object representation of a BimPlan in VDC rails codebase. Reference
    /// `app/models/bim_plan.rb` in that project for more details.
    /// </summary>
    public class BimPlan
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_level_id")]
        public long BimLevelId { get; set; }

        [JsonProperty("bim_model_revision_id")]
        public long BimModelRevisionId { get; set; }

        [JsonProperty("drawing_id")]
        public long DrawingId { get; set; }

        [JsonProperty("image")]
        public BimPlanImage Image { get; set; }

        [JsonProperty("model_map_start")]
        public ModelCoordinates ModelMapStart { get; set; }

        [JsonProperty("model_map_end")]
        public ModelCoordinates ModelMapEnd { get; set; }

        [JsonProperty("sheet_map_start")]
        public SheetCoordinates SheetMapStart { get; set; }

        [JsonProperty("sheet_map_end")]
        public SheetCoordinates SheetMapEnd { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }

        /// <summary>
        /// Unlike the JsonIgnore upload uuids elsewhere, this one is serialized as "upload_uuid".
        /// </summary>
        [JsonProperty("upload_uuid")]
        public string UploadUuid { get; set; }
    }

    public class SheetCoordinates
    {
        [JsonProperty("x")]
        public double x { get; set; }

        [JsonProperty("y")]
        public double y { get; set; }
    }

    public class ModelCoordinates
    {
        [JsonProperty("x")]
        public double x { get; set; }

        [JsonProperty("y")]
        public double y { get; set; }

        [JsonProperty("z")]
        public double z { get; set; }
    }

    /// <summary>
    /// Object representation of the BimViewFolder object in VDC rails codebase.
    /// Reference `app/models/bim_view_folder.rb` in that project for more details.
    /// </summary>
    public class BimViewFolder
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public long Id { get; set; }

        /// <summary>
        /// Non-nullable; the service's reader ignores nulls, so a JSON null for a root folder
        /// leaves 0.
        /// </summary>
        [JsonProperty("parent_id")]
        public long ParentId { get; set; }

        [JsonProperty("bim_file_id")]
        public long BimFileId { get; set; }

        [JsonProperty("project_id")]
        public long ProjectId { get; set; }

        [JsonProperty("created_by_id")]
        public long CreatedById { get; set; }
    }

    /// <summary>
    /// Object representation of the BimViewpoint object in VDC rails codebase.
    /// Reference `app/models/bim_viewpoint.rb` in that project for more details.
    /// </summary>
    public class BimViewpoint
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_file_id")]
        public long BimFileId { get; set; }

        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [JsonProperty("camera_data")]
        public string CameraData { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("redlines_data")]
        public string RedlinesData { get; set; }

        [JsonProperty("sections_data")]
        public string SectionsData { get; set; }

        [JsonProperty("snapshot")]
        public BimViewpointSnapshot Snapshot { get; set; }

        /// <summary>
        /// Nullable so a viewpoint outside any folder keeps null rather than 0.
        /// </summary>
        [JsonProperty("view_folder_id")]
        public long? ViewFolderId { get; set; }

        /// <summary>
        /// Client-side only; the served image data arrives through Snapshot.
        /// </summary>
        [JsonIgnore]
        public string SnapshotUuid { get; set; }
    }
}
