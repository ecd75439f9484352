namespace Veldalin.Ditto.Helpers
{
    using System.Linq;
    using System.Reflection;

    public static class Constants
    {
        #region Api Constants
        public const string Company = "Veldalin Technologies";
        public const string AppName = "Veldalin Extracts";
        // Uri generation Constants
        public const string SecureProtocol = "https";
        public const string SimpleProtocol = "http";
        public const string ApiHost = "api.vendor.example";
        public const string AuthHost = "login.vendor.example";
        public const string SandboxMonthlyHost = "api-sandbox-monthly.vendor.example";
        /// <summary>
        /// Taken from an AssemblyMetadata attribute keyed "BucketName" so builds can point at
        /// different buckets; otherwise the default name is used.
        /// </summary>
        public static string BucketName => Assembly.GetExecutingAssembly().GetCustomAttributes<AssemblyMetadataAttribute>()
                                                   .FirstOrDefault(attr => attr.Key == nameof(BucketName))?.Value
                                                   ?? "example-bucket";
        public static string AmazonS3Host => BucketName + ".s3.amazonaws.com";
        public const int DefaultPort = 443;
        #endregion

        #region Download Constants
        /// <summary>
        /// These two values are not used by any code in this file.
        /// </summary>
        public const int DaysOlder = 30;
        public const int MaxDuplicates = 300;
        #endregion

        #region PDFTS Constants
        public const string PdftsTestUrl = "https://staging1.vendor-qa.example/pdfts/api/v1/pdf_reports/";
        public const string PdftsProductionUrl = "https://" + ApiHost + "/pdfts/api/v1/pdf_reports/";
        #endregion

        #region Miscellaneous Constants
        /// <summary>
        /// The prefix that File2, Path2 and Directory2 use; Windows only, so it is empty where the
        /// directory separator is not a backslash (Mono on Linux).
        /// </summary>
        public static readonly string LongPathPrefix = System.IO.Path.DirectorySeparatorChar == '\\' ? @"\\?\" : string.Empty;
        public const string AuthCodeEndpoint = "oauth/authorize";
        #endregion

        #region Ecrion Integration
        ///<summary>
        /// Constants related to PDF generation via Ecrion.
        ///</summary>
        // The Test URL is used by developers and in final PRs.
        public const string EcrionTestUrl = "https://pdf-test.vendor.example/pdf/create";

        // WARNING: this is the production Url and changing it will break the connection to Ecrion.
        public const string EcrionProductionUrl = "https://pdf.vendor.example/pdf/create";

        public const string EcrionProductionClientSecret = "<ECRION_PRODUCTION_CLIENT_SECRET>";
        public const string EcrionTestClientSecret = "<ECRION_TEST_CLIENT_SECRET>";
        public const string EcrionProductionClientName = "extracts";
        /// <summary>
        /// The client names are case sensitive and defined on the service side.
        /// </summary>
        public const string EcrionTestClientName = "veldalin";                    // Ecrion defined and case sensitive
        public const string EcrionProductionEnv = "production";
        public const string EcrionTestEnv = "kubernetes";                          // Ecrion defined and case sensitive

        /// <summary>
        /// Stored as seconds, so convert it with TimeSpan.FromSeconds.
        /// </summary>
        public const double EcrionTimeout = 10; // seconds
        #endregion
    }
}
