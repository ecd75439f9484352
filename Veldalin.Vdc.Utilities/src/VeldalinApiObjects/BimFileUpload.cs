using System;
using Newtonsoft.Json;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    /// <summary>
    /// Object representation of bim file upload as returned from VDC.
    ///
    /// Example Json from VDC
    /// {
    ///     "bim_file_upload": {
    ///         "attachment": {
    ///             "file_type": "nwd",
    ///             "filename": "example_model.nwd",
    ///             "uuid": "14b9b30c-0172-4e34-af4e-f3afccab3c3b"
    ///         },
    ///         "bim_file_id": 1103881,
    ///         "created_at": "2020-06-12T14:44:33-07:00",
    ///         "id": 1147103,
    ///         "updated_at": "2020-06-12T14:44:33-07:00"
    ///     }
    /// }
    /// </summary>
    public class BimFileUpload
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("bim_file_id")]
        public long BimFileId { get; set; }

        /// <summary>
        /// Null when the service omits "attachment".
        /// </summary>
        [JsonProperty("attachment")]
        public Attachment Attachment { get; set; }

        /// <summary>
        /// Offset timestamps such as "2020-06-12T14:44:33-07:00" are parsed into DateTime values.
        /// </summary>
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }
    }
}
