/*
 * Holds the fields shared by every activity on a coordination issue: id, issue id, type string and
 * creation time. KnownType lists the four subclasses so a data contract serializer can handle them
 * where VeldalinActivity is declared. Json.NET ignores KnownType, and this class does not use Type
 * to pick a subclass.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace Veldalin.Vdc.Utilities.VeldalinApiObjects
{
    [KnownType(typeof(ActivityComment))]
    [KnownType(typeof(ActivityCreation))]
    [KnownType(typeof(ActivityStatusChange))]
    [KnownType(typeof(ActivityAssignment))]
    [DataContract]
    public class VeldalinActivity
    {
        [DataMember]
        [JsonProperty("id")]
        public long Id { get; set; }

        [DataMember]
        [JsonProperty("coordination_issue_id")]
        public long CoordinationIssueId { get; set; }

        [DataMember]
        [JsonProperty("type")]
        public string Type { get; set; }

        [DataMember]
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
    }
}
