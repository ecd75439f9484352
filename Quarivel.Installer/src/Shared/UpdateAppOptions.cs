/*
 * Defines the updateApp verb and its FluentValidation rules: every field must be non-blank, the
 * manifest URL must be absolute and well formed, and the install directory must exist on disk when
 * validation runs.
 */
using CommandLine;
using FluentValidation;
using System.IO;

namespace Quarivel.Shared
{
    [Verb("updateApp")]
    internal class UpdateAppOptions : OverlappingCommandLineOptions
    {
        [Option("releaseManifestUrl", Required = true)]
        public string ReleaseManifestUrl { get; set; }

        [Option("appName", Required = true)]
        public string AppName { get; set; }
    }

    internal class UpdateAppOptionsValidator : AbstractValidator<UpdateAppOptions>
    {
        public UpdateAppOptionsValidator() : base()
        {
            RuleFor(options => options.AppName).NotEmpty();
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();
            RuleFor(options => options.ReleaseManifestUrl).NotEmpty();
            // A relative value such as releases/latest fails here; an empty one fails both this
            // rule and NotEmpty, so two messages appear.
            RuleFor(options => options.ReleaseManifestUrl).Must(manifestUrl => System.Uri.IsWellFormedUriString(manifestUrl, System.UriKind.Absolute)).WithMessage((_, argValue) => $"Invalid url: `{argValue}`");
            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            // Checked against the disk when validation runs.
            RuleFor(options => options.InstallDirectoryPath).Must(path => Directory.Exists(path)).WithMessage((_, argValue) => $"Required path does not exist on disk: `{argValue}`");
        }
    }
}
