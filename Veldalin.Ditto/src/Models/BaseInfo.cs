/*
 * Holds the fields every downloadable item shares: owning company and project ids, source URL,
 * target file name and folder, and a download-failure flag.
 */
namespace Veldalin.Ditto.Models
{
    public abstract class BaseInfo
    {
        protected BaseInfo(long companyId, long projectId, string url, string fileName, string outputDirectory)
        {
            CompanyId = companyId;
            ProjectId = projectId;
            Url = url;
            FileName = fileName;
            OutputDirectory = outputDirectory;
            // Every item starts as not failed.
            IsDownloadFailed = false;
        }

        /// <summary>
        /// The two ids are fixed at construction, while URL, name, folder and failure flag stay
        /// settable.
        /// </summary>
        public long CompanyId { get; }
        public long ProjectId { get; }
        public string Url { get; set; }
        public string FileName { get; set; }
        public string OutputDirectory { get; set; }
        public bool IsDownloadFailed { get; set; }
    }
}
