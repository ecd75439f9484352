/*
 * Options for the updateQuarivel verb: the shared install options plus a required temporary
 * directory path.
 */
using CommandLine;

namespace Quarivel.Shared
{
    [Verb("updateQuarivel")]
    public class UpdateQuarivelOptions : OverlappingCommandLineOptions
    {
        [Option("tempDirectoryPath", Required = true)]
        public string TempDirectoryPath { get; set; }
    }
}
