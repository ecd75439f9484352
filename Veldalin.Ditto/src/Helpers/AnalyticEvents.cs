/*
 * Builds analytic event names as compile-time constants by joining a shared prefix, a category
 * segment and an action. Each nested class holds one category. Its private Prefix keeps the
 * category segment in one place, and its public constants are the names passed to analytics calls,
 * such as DirectoryOpened in DirectoryHelper.
 */
namespace Veldalin.Ditto.Helpers
{
    internal static class AnalyticEvents
    {
        private const string AnalyticPrefix = "ux.windows.ditto.";

        internal static class Attachment
        {
            private const string Prefix = AnalyticPrefix + "attachment.";

            /// <summary>
            /// Value: ux.windows.ditto.attachment.downloaded.
            /// </summary>
            public const string Downloaded = Prefix + "downloaded";
        }

        internal static class Drawing
        {
            private const string Prefix = AnalyticPrefix + "drawing.";

            public const string Downloaded = Prefix + "downloaded";

            /// <summary>
            /// This name is built on AnalyticPrefix and not on this class's Prefix, so its value is
            /// ux.windows.ditto.sketch_downloaded, with no drawing segment.
            /// </summary>
            public const string SketchDownloaded = AnalyticPrefix + "sketch_downloaded";
        }

        internal static class EcrionReport
        {
            private const string Prefix = AnalyticPrefix + "ecrion_report.";

            public const string Downloaded = Prefix + "downloaded";
        }

        internal static class EcrionTemplate
        {
            private const string Prefix = AnalyticPrefix + "ecrion_template.";

            public const string Retrieved = Prefix + "retrieved";

            public const string Processed = Prefix + "processed";
        }

        internal static class ExtractProcess
        {
            private const string Prefix = AnalyticPrefix + "extract_process.";

            public const string Started = Prefix + "started";

            public const string Completed = Prefix + "completed";

            public const string Canceled = Prefix + "canceled";
        }

        internal static class ToolSelection
        {
            private const string Prefix = AnalyticPrefix + "tool_selection.";

            public const string DirectoryOpened = Prefix + "directory_opened";
        }
    }
}
