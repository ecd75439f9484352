/*
 * Holds one comment's content as read from JSON: body, author, timestamps, attachments, mentions
 * and viewpoints. Three flags and MentionableComment are not mapped from JSON, so they stay at
 * their defaults until code outside the serializer sets them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [DataContract]
    public class ActivityCommentDetails
    {
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("body")]
        public string Body { get; set; }

        [DataMember]
        [JsonProperty("attachments")]
        public List<ActivityAttachment> Attachments { get; set; }

        [DataMember]
        [JsonProperty("creator")]
        public VeldalinUser Creator { get; set; }

        [DataMember]
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }

        [DataMember]
        [JsonProperty("updated_at")]
        public DateTime UpdatedAt { get; set; }

        [DataMember]
        [JsonProperty("mentions")]
        public List<Mention> MentionedUsers { get; set; }

        [DataMember]
        [JsonProperty("viewpoints")]
        public List<BimViewpoint> Viewpoints { get; set; }

        /// <summary>
        /// These flags are data contract members but JsonIgnore, so a data contract serializer
        /// keeps them and Json.NET neither reads nor writes them.
        /// </summary>
        [DataMember]
        [JsonIgnore]
        public bool IsOwner { get; set; }

        [DataMember]
        [JsonIgnore]
        public bool HasAttachments { get; set; }

        [DataMember]
        [JsonIgnore]
        public bool HasViewpoints { get; set; }

        /// <summary>
        /// This has neither [DataMember] nor JsonProperty in a [DataContract] class, so both
        /// serializers skip it.
        /// </summary>
        public MentionableComment MentionableComment { get; set; }
    }
}
