/*
 * Parser options for the clean verb; tempDirectoryPath is mandatory.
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
