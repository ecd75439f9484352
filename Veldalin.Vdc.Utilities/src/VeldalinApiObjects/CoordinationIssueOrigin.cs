/*
 * Describes where an issue came from: origin type, title, an optional origin id and a deep link
 * URL.
 */
using Newtonsoft.Json;

using System;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    public class CoordinationIssueOrigin
    {
        [JsonProperty("deep_link_url")]
        public string DeepLinkUrl { get; set; }

        /// <summary>
        /// Nullable, so origins without an id read as null instead of an empty Guid.
        /// </summary>
        [JsonProperty("origin_id")]
        public Guid? OriginId { get; set; }

        [JsonProperty("origin_type")]
        public string OriginType { get; set; }

        [JsonProperty("title")]
        public string Title { get; set; }
    }
}
