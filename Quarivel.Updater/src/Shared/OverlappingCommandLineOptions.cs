/*
 * Required options shared by the updateApp and updateQuarivel verbs: install directory, company
 * and product, which both option classes inherit.
 */
using CommandLine;

namespace Quarivel.Shared
{
    public abstract class OverlappingCommandLineOptions
    {
        [Option("installDirectoryPath", Required = true)]
        public string InstallDirectoryPath { get; set; }

        [Option("company", Required = true)]
        public string Company { get; set; }

        [Option("product", Required = true)]
        public string Product { get; set; }
    }
}
