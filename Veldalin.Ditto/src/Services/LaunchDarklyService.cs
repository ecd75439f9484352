/*
 * Wraps the feature-flag client. SetUser identifies the signed-in user with application version
 * details and the login in lower case, and BoolVariation reads a boolean flag.
 */
using LaunchDarkly.Sdk.Client.Interfaces;
using Veldalin.Ditto.Helpers;
using User = Veldalin.Api.Models.User;
using LDContext = LaunchDarkly.Sdk.Context;

namespace Veldalin.Ditto.Services
{
    public class LaunchDarklyService
    {
        private readonly ILdClient _launchDarklyClient;

        public LaunchDarklyService(ILdClient client)
        {
            _launchDarklyClient = client;
        }

        public void SetUser(User user)
        {
            var (major, minor, build, revision) = AppInfoHelper.GetApplicationVersionParts();
            var version = AppInfoHelper.GetApplicationVersion();
            var userContext = LDContext.Builder("YOUR_LAUNCHDARKLY_MOBILE_KEY")
                .Set("versionMajor", major)
                .Set("VersionMinor", minor)
                .Set("VersionBuild", build)
                .Set("VersionRevision", revision)
                .Set("Version", version)
                .Set("email", user.Login.ToLowerInvariant())
                .Set("userId", user.Id)
                .Build();
            
            // The returned task is not awaited, so SetUser returns before identification finishes.
            _launchDarklyClient.IdentifyAsync(userContext);
        }

        public bool BoolVariation(string featureKey, bool defaultValue = false)
        {
            // defaultValue is what the client returns when it cannot evaluate the flag.
            return _launchDarklyClient.BoolVariation(featureKey, defaultValue);
        }
    }
}
