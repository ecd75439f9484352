using System.Collections.Generic;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Object is sent to Veldalin to register UX events.
    ///
    /// Example JSON:
    /// {
    ///    "analytics":[
    ///       {
    ///          "key":"ux.windows.vdc.publish.succeeded",
    ///          "properties":{
    ///             "revit_version":"21.0.3.43"
    ///          }
    ///       }
    ///    ]
    /// }
    /// </summary>
    public class AnalyticEvent
    {
        /// <summary>
        /// Full dotted event name; the Publish and Extraction keys below all start with the shared
        /// KeyBase, e.g. "ux.windows.vdc.publish.succeeded".
        /// </summary>
        [JsonProperty("key")]
        public string Key { get; set; }

        /// <summary>
        /// Extra values sent with the event, keyed by the property-name constants below; the reader
        /// only gets a read-only view, so build the dictionary before assigning it.
        /// </summary>
        [JsonProperty("properties")]
        public IReadOnlyDictionary<string, object> Properties { get; set; }
    }

    /// <summary>
    /// Contains the different analytic keys to be used when uploading analytic information.
    ///
    /// The naming convention is very specific.
    /// </summary>
    public class AnalyticKeys
    {
        // Keys we use should be encapsulated in this key base.
        private const string KeyBase = "ux.windows.vdc";

        // Keep track of versioning.
        public static readonly string Version = KeyBase + ".version";

        // Properties we can send in along with the above keys.
        public const string DotNetRawVersion        = "dot_net_raw_version";
        /// <summary>
        /// These property names are plain snake_case strings, not prefixed with KeyBase, because
        /// they are keys inside "properties" rather than event keys.
        /// </summary>
        public const string DotNetPrettyVersion      = "dot_net_pretty_version";
        public const string NavisworksVersion       = "navisworks_version";
        public const string RevitVersion            = "revit_version";
        public const string LanguageSetting         = "language";

        // Important events we need to internally analyze.
        public const string NwdColorOverrideWorkaround = KeyBase + ".nwd_color_override_workaround";

        public static class Publish {
            /// <summary>
            /// Built from KeyBase at type initialisation, so renaming KeyBase changes every key
            /// below it.
            /// </summary>
            public static readonly string Prefix = KeyBase + ".publish";
            public static readonly string FailedKey    = Prefix + ".failed";
            public static readonly string StartedKey   = Prefix + ".started";
            public static readonly string SucceededKey = Prefix + ".succeeded";
        }

        public static class Extraction {
            /// <summary>
            /// Each key is Prefix plus a suffix, e.g. "ux.windows.vdc.extraction.created".
            /// </summary>
            public static readonly string Prefix     = KeyBase + ".extraction";
            public static readonly string CreatedKey = Prefix + ".created";
            public static readonly string DeletedKey = Prefix + ".deleted";
        }
    }
}
