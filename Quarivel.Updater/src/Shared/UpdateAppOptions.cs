/*
 * Options for the updateApp verb: the shared install options plus a required release manifest URL
 * and an application name.
 */
using CommandLine;

namespace Quarivel.Shared
{
    [Verb("updateApp")]
    public class UpdateAppOptions : OverlappingCommandLineOptions
    {
        [Option("releaseManifestUrl", Required = true)]
        public string ReleaseManifestUrl { get; set; }

        [Option("appName", Required = true)]
        public string AppName { get; set; }
    }
}
