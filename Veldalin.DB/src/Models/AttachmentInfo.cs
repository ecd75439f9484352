/*
 * Entity row for one attachment file queued under an extract request and a tool type, holding the
 * source URL, file name and output directory, scoped by company and project ids. New instances
 * always start unprocessed, and the flag is later set by the repository once the file has been
 * handled.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldalin.DB.Models
{
    public class AttachmentInfo
    {
        /// <summary>
        /// Obsolete with error=true means application code cannot compile a call to it, leaving it
        /// reachable only through reflection such as Entity Framework's materialization.
        /// </summary>
        [Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private AttachmentInfo()
        {
        }

        public AttachmentInfo(
            long extractRequestId,
            long toolTypeId,
            long companyId,
            long projectId,
            string url,
            string fileName,
            string outputDirectory)
        {
            ExtractRequestId = extractRequestId;
            ToolTypeId = toolTypeId;
            CompanyId = companyId;
            ProjectId = projectId;
            Url = url;
            FileName = fileName;
            OutputDirectory = outputDirectory;
            // Unprocessed rows are what the batched GetAttachments query returns.
            IsProcessed = false;
        }

        public long Id { get; set; }
        public virtual ExtractRequest ExtractRequest { get; set; }
        public long ExtractRequestId { get; set; }

        public virtual ToolType ToolType { get; set; }
        public long ToolTypeId { get; set; }

        public long CompanyId { get; set; }
        public long ProjectId { get; set; }

        public string Url { get; set; }

        public string FileName { get; set; }
        public string OutputDirectory { get; set; }
        public bool IsProcessed { get; set; }
    }
}
