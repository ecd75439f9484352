/*
 * Options for the clean verb, which takes just one required temporary directory path.
 */
using CommandLine;

namespace Quarivel.Shared
{
    [Verb("clean")]
    internal class CleanUpdateOptions
    {
        [Option("tempDirectoryPath", Required = true)]
        public string TempDirectoryPath { get; set; }
    }
}
