/*
 * String constants for activity kinds, compared as exact lowercase values; StatusChange uses an
 * underscore.
 */
namespace Veldalin.Vdc.Navisworks.Helpers {
    public static class ActivityType {
        public const string Assignment = "assignment";
        public const string Comment = "comment";
        public const string Creation = "creation";
        public const string StatusChange = "status_change";
    }
}
