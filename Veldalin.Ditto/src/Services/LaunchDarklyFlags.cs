/*
 * Holds LaunchDarkly feature flag keys as compile-time constants.
 */
namespace Veldalin.Ditto.Services
{
    public static class LaunchDarklyFlags
    {
        public const string PdftsEnable = "pdfts-extracts-integration-enabled";
    }
}
