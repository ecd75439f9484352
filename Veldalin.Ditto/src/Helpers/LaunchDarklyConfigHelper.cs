/*
 * Holds the LaunchDarkly mobile key as a compile-time constant.
 */
namespace Veldalin.Ditto.Helpers
{
    public static class LaunchDarklyConfigHelper
    {
        public const string LaunchDarklyKey = "YOUR_LAUNCHDARKLY_MOBILE_KEY";
    }
}
