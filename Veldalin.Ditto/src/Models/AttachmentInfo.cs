/*
 * Describes one attachment to download; it takes the file name before the URL and hands each to
 * the matching base parameter.
 */
namespace Veldalin.Ditto.Models
{
    public class AttachmentInfo : BaseInfo
    {
        public AttachmentInfo(long companyId, long projectId, string fileName, string url, string outputDirectory) :
            base(companyId, projectId, url, fileName, outputDirectory)
        {
        }
    }
}
