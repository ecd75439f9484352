using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Object representation of veldalin item as returned from VDC.
    ///
    /// Example Json from VDC
    ///  "veldalin_items":[
    ///        {
    ///            "item_id":100000,
    ///            "item_type":"rfi",
    ///            "primary":true
    ///        }
    /// ]
    /// </summary>
    public class VeldalinItem
    {
        /// <summary>
        /// Used together with ItemType, since an item id alone does not name the kind of item.
        /// </summary>
        [JsonProperty("item_id")]
        public long ItemId { get; set; }

        [JsonProperty("item_type")]
        public string ItemType { get; set; }

        [JsonProperty("primary")]
        public bool Primary { get; set; }
    }

    /// <summary>
    /// Corresponds to a ConfigurableFieldSet object over in the VDC codebase.
    /// </summary>
    public class ConfigurableFieldSet
    {
        /// <summary>
        /// Nullable so that a set not yet created can be sent without an id; null is written as
        /// "id": null unless the serializer settings drop nulls.
        /// </summary>
        [JsonProperty("id")]
        public long? Id { get; set; }

        // Required.  A user-visible name that identifies this set within its company (and may need to be unique)
        [JsonProperty("name")]
        public string Name { get; set; }

        // Required.  A category, one of "GENERIC_TOOLS", "CUSTOM_TOOLS", "INSPECTIONS", "ISSUES"
        [JsonProperty("category")]
        public string Category { get; set; }

        // Required.  A class name, either for a specific tool (such as 'BookmarkTool') or for a generic tool (such as 'DefaultTool')
        [JsonProperty("class_name")]
        public string ClassName { get; set; }

        // Optional.  For custom tools only, should identify which custom tool these settings apply to, may be unique-per-class_name
        [JsonProperty("generic_tool_id")]
        public string GenericToolId { get; set; }

        // Optional.  For inspections only, should identify which inspection. May be unique-per-class, class being 'InspectionTool' in this case
        [JsonProperty("inspection_type_id")]
        public string InspectionTypeId { get; set; }

        /// <summary>
        /// Optional.  May be used to enable/disable (or otherwise control allowance/requiredness of) any field listed inside (or omitted from) the "fields" mini-objects below.
        /// Keys should be the fields' name strings, for example "Description"; values should be a field-like object of the same kind as any "fields" may be.
        /// Existing overridden fields will be left as-is, but any overridden fields not present in the set of all fields in this field set will be ignores with a warning in the log.
        /// No support for "field_with_options" type fields, presently.
        /// </summary>
        [JsonProperty("fields")]
        public Dictionary<string, ConfigurableFieldSetField> Fields { get; set; }

        // Optional.  Controls which sections to include in the settings set (all defaults are true if this is missing or the section is missing)
        [JsonProperty("sections")]
        public ConfigurableFieldSetSection[] Sections { get; set; }
    }
}
