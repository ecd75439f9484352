/*
 * Command-line options read by CommandLineParser: -c/--company and -p/--project. Both are optional
 * and stay 0 when they are not given.
 */
using CommandLine;
using CommandLine.Text;

namespace Veldalin.Ditto
{
    internal class StartupOptions
    {
        [Option('c', "company", Required = false, HelpText = "The company id for the extract.")]
        public long CompanyId { get; set; }

        [Option('p', "project", Required = false, HelpText = "The project id for the extract.")]
        public long ProjectId { get; set; }
    }
}
