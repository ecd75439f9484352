using CommandLine;

namespace Quarivel.Shared
{
    /// <summary>
    /// Shared by the updateApp and updateQuarivel verbs. Each flag is required by the parser before
    /// any validator runs.
    /// </summary>
    internal abstract class OverlappingCommandLineOptions
    {
        [Option("installDirectoryPath", Required = true)]
        public string InstallDirectoryPath { get; set; }

        [Option("company", Required = true)]
        public string Company { get; set; }

        [Option("product", Required = true)]
        public string Product { get; set; }
    }
}
