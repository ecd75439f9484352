/*
 * Stores one analytics event for a company and project. The event's property bag is kept as a JSON
 * string, and a dictionary is rebuilt from that string each time it is read.
 */
using System;
using System.Collections.Generic;

namespace Veldalin.DB.Models {

    public class ExtractAnalytic {

        /// <summary>
        /// Marking this obsolete with error set to true makes any reference to it in code a compile
        /// error. Entity Framework can still call it through reflection when it loads rows.
        /// </summary>
        [System.Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private ExtractAnalytic() { }

        public ExtractAnalytic(string key, IReadOnlyDictionary<string, object> properties,
            long companyId, long projectId, string appVersion, string osVersion,
            DateTimeOffset timestamp) {
            Key = key;
            // Serialized once, here, with Newtonsoft.Json. Later changes to the caller's
            // dictionary do not reach the stored string.
            Properties = Newtonsoft.Json.JsonConvert.SerializeObject(properties);
            CompanyId = companyId;
            ProjectId = projectId;
            AppVersion = appVersion;
            OSVersion = osVersion;
            Timestamp = timestamp;
        }

        public long Id { get; set; }
        public string Key { get; set; }
        public string? Properties { get; set; }
        public long CompanyId { get; set; }
        public long ProjectId { get; set; }
        public string? AppVersion { get; set; }
        public string? OSVersion { get; set; }
        public DateTimeOffset Timestamp { get; set; }

        public IReadOnlyDictionary<string, object?> PropertiesDictionary {
            get {
                try {
                    // Parsed again on every access. Nested values come back as Newtonsoft types
                    // such as JObject, not as the original objects.
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<IReadOnlyDictionary<string, object?>>(Properties);
                } catch {
                    // Any parse failure yields a fresh empty dictionary instead of an exception.
                    // That includes a null Properties, which DeserializeObject rejects.
                    return new Dictionary<string, object?>();
                }
            }
        }
    }

}
