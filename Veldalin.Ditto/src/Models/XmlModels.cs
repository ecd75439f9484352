/*
 * XmlSerializer shapes for an Attachments root element holding repeated Attachment children, each
 * with a Name and a Url.
 */
using System.Xml.Serialization;

namespace Veldalin.Ditto.Models
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", ElementName = "Attachments", IsNullable = true)]
    public class Attachments
    {
        /// <summary>
        /// Each Attachment element sits directly under the root, with no wrapping element around
        /// the array.
        /// </summary>
        [XmlElement("Attachment")]
        public Attachment[] Attachment { get; set; }
    }

    [XmlType(AnonymousType = true)]
    public class Attachment
    {
        public string Name { get; set; }
        public string Url { get; set; }
    }
}
