/*
 * Defines the updateQuarivel verb, which adds a temp directory to the shared options; the
 * validator requires non-blank values and both directories to exist on disk.
 */
using CommandLine;
using FluentValidation;
using System.IO;

namespace Quarivel.Shared
{
    [Verb("updateQuarivel")]
    internal class UpdateQuarivelOptions : OverlappingCommandLineOptions
    {
        [Option("tempDirectoryPath", Required = true)]
        public string TempDirectoryPath { get; set; }
    }

    internal class UpdateQuarivelOptionsValidator : AbstractValidator<UpdateQuarivelOptions>
    {
        public UpdateQuarivelOptionsValidator() : base()
        {
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();
            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            RuleFor(options => options.InstallDirectoryPath).Must(path => Directory.Exists(path)).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
            RuleFor(options => options.TempDirectoryPath).NotEmpty();
            // Directory.Exists returns false for empty input, so a blank path reports both this
            // message and the NotEmpty one.
            RuleFor(options => options.TempDirectoryPath).Must(path => Directory.Exists(path)).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
        }
    }
}
