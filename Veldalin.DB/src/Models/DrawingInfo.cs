/*
 * Entity row for one drawing queued under an extract request and a tool type, with its source URL,
 * file name, output directory and revision, scoped by company and project ids. The constructor
 * always starts a record unprocessed. The repository later sets IsProcessed and may replace Url
 * when it marks the drawing done.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Veldalin.DB.Models
{
    public class DrawingInfo
    {
        [Obsolete("For Entity Framework use only. Please do not reference in application code.", true)]
        private DrawingInfo()
        {
        }

        public DrawingInfo(
            long extractRequestId,
            long toolTypeId,
            long companyId,
            long projectId,
            string url,
            string fileName,
            string outputDirectory,
            string drawingRevision,
            bool processAttachments)
        {
            ExtractRequestId = extractRequestId;
            ToolTypeId = toolTypeId;
            CompanyId = companyId;
            ProjectId = projectId;
            Url = url;
            FileName = fileName;
            OutputDirectory = outputDirectory;
            DrawingRevision = drawingRevision;
            // Stored as given; nothing in these files reads it back besides the entity itself.
            ProcessAttachments = processAttachments;
            IsProcessed = false;
        }

        public long Id { get; set; }
        public virtual ExtractRequest ExtractRequest { get; set; }
        public long ExtractRequestId { get; set; }

        public virtual ToolType ToolType { get; set; }
        public long ToolTypeId { get; set; }

        public long CompanyId { get; set; }
        public long ProjectId { get; set; }

        /// <summary>
        /// Overwritten by UpdateDrawing only when a non-blank url is supplied.
        /// </summary>
        public string Url { get; set; }

        public string FileName { get; set; }
        public string OutputDirectory { get; set; }
        public string DrawingRevision { get; set; }
        public bool ProcessAttachments { get; set; }
        public bool IsProcessed { get; set; }
    }
}
