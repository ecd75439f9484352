/*
 * Holds the S3 bucket name as a compile-time constant.
 */
namespace Veldalin.Ditto.Helpers
{
    public static class S3Constants
    {
        public const string BucketName = "veldalin-extracts-production-logs";
    }
}
