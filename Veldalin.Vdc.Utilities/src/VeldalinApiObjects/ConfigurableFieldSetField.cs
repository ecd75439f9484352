/*
 * Describes one configurable field as sent by the API: its identity, layout slot (row, column,
 * width, position), type, default value and an optional list of allowed values.
 * ConfigurableFieldSetField serializes with lenient settings. ConfigurableFieldSetFieldValue uses
 * the default Json.NET behaviour, because it has no JsonObject attribute.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// On writing, properties that are null are left out. On reading, JSON keys with no matching
    /// property are skipped instead of raising an error.
    /// </summary>
    [JsonObject(
        ItemNullValueHandling = NullValueHandling.Ignore,
        MissingMemberHandling = MissingMemberHandling.Ignore)]
    public class ConfigurableFieldSetField
    {
        /// <summary>
        /// Json.NET uses this empty constructor when deserializing.
        /// </summary>
        public ConfigurableFieldSetField() { }

        /// <summary>
        /// Builds a field inside this assembly from only its name and its required and visible
        /// flags. Every other property stays at its default, e.g. Id 0 and Label null.
        /// </summary>
        internal ConfigurableFieldSetField(string name, bool required, bool visible)
        {
            Name = name;
            Required = required;
            Visible = visible;
        }

        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("column")]
        public long Column { get; set; }

        [JsonProperty("column_width")]
        public long ColumnWidth { get; set; }

        [JsonProperty("company_id")]
        public long CompanyId { get; set; }

        [JsonProperty("custom_field_definition_id")]
        public long CustomFieldDefinitionId { get; set; }

        /// <summary>
        /// Typed as object, so it holds whatever JSON value arrives, whether a number, a string or
        /// null.
        /// </summary>
        [JsonProperty("custom_fields_section_id")]
        public object CustomFieldsSectionId { get; set; }

        [JsonProperty("data_type")]
        public string DataType { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }

        /// <summary>
        /// Also object: the value's shape depends on the field's data type and is not checked here.
        /// </summary>
        [JsonProperty("default_value")]
        public object DefaultValue { get; set; }

        [JsonProperty("host_type")]
        public string HostType { get; set; }

        [JsonProperty("position")]
        public long Position { get; set; }

        [JsonProperty("required")]
        public bool Required { get; set; }

        [JsonProperty("row")]
        public long Row { get; set; }

        [JsonProperty("visible")]
        public bool Visible { get; set; }

        [JsonProperty("options_url")]
        public Uri OptionsUrl { get; set; }

        /// <summary>
        /// Stays null when the key is absent. With the null handling above, a null list is left out
        /// on writing.
        /// </summary>
        [JsonProperty("list_of_values")]
        public List<ConfigurableFieldSetFieldValue> ListOfValues { get; set; }
    }

    /// <summary>
    /// One entry in a field's list of values. Active marks whether the entry is in use, and
    /// Position sets its order.
    /// </summary>
    public class ConfigurableFieldSetFieldValue
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("position")]
        public long Position { get; set; }
    }
}
