/*
 * Describes one template produced under an extraction request. It links to the request and to a
 * tool type through foreign-key ids and navigation properties. It also holds the source URL, the
 * output location, the XML content and a processing flag.
 */
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldalin.DB.Models {

    public class TemplateInfo {

        [System.Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private TemplateInfo() { }

        public TemplateInfo(long extractRequestId, long toolTypeId, long companyId, long projectId, long? serverId, string url, string fileName, 
            string outputDirectory, string xml, string uuid, string templateName) {
			ExtractRequestId = extractRequestId;
			ToolTypeId = toolTypeId;
            CompanyId = companyId;
			ProjectId = projectId;
            ServerId = serverId;
			Url = url;
			FileName = fileName;
			OutputDirectory = outputDirectory;
            Xml = xml;
            Uuid = uuid;
            // Every new template starts unprocessed. The constructor takes no flag for this.
            IsProcessed = false;
            TemplateName = templateName;
        }

        public long Id { get; set; }
        /// <summary>
        /// The constructor sets only ExtractRequestId and ToolTypeId. This property and ToolType
        /// stay null until Entity Framework loads the related rows.
        /// </summary>
        public virtual ExtractRequest? ExtractRequest { get; set; }
        public long ExtractRequestId { get; set; }
        public virtual ToolType? ToolType { get; set; }
        public long ToolTypeId { get; set; }
        public long CompanyId { get; set; }
        public long ProjectId { get; set; }
        /// <summary>
        /// Nullable, so a template can exist with no server.
        /// </summary>
        public long? ServerId { get; set; }
        public string? Url { get; set; }
        public string? FileName { get; set; }
        public string? OutputDirectory { get; set; }
        public string? Xml { get; set; }
		public string? Uuid { get; set; }
        public bool IsProcessed { get; set; }
        public string? TemplateName { get; set; }
    }

}
