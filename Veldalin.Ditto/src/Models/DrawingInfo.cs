/*
 * Extends the shared download fields with the drawing revision the item belongs to and a flag
 * saying whether that drawing's attachments should also be processed.
 */
using Veldalin.Api.Models;

namespace Veldalin.Ditto.Models
{
    public class DrawingInfo : BaseInfo
    {
        public DrawingInfo(long companyId, long projectId, string url, string fileName, string outputDirectory,
            DrawingRevision drawing, bool processAttachments) :
            base(companyId, projectId, url, fileName, outputDirectory)
        {
            Drawing = drawing;
            ProcessAttachments = processAttachments;
        }

        public DrawingRevision Drawing { get; }
        public bool ProcessAttachments { get; }
    }
}
