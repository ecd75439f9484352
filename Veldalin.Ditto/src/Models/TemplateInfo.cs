/*
 * Adds template fields to the shared download item: XML, a UUID, an optional server id, plus
 * lower-case and underscore-named properties.
 */
namespace Veldalin.Ditto.Models
{
    public class TemplateInfo : BaseInfo
    {
        public TemplateInfo(long companyId, long projectId, string url, string fileName, string outputDirectory) :
            base(companyId, projectId, url, fileName, outputDirectory)
        {
        }

        public string Xml { get; set; }
        public string Uuid { get; set; }
        public long? ServerId { get; set; }

        /// <summary>
        /// Xml and xml are two separate properties holding separate values.
        /// </summary>
        public string xml { get; set; }

        public string Template_name { get; set; }

        public string company_id { get; set; }
    }
}
