/*
 * Rejects updateApp options that have empty names, a manifest URL that is not absolute, or an
 * install directory missing from disk.
 */
using System;
using System.IO;
using FluentValidation;

namespace Quarivel.Shared
{
    internal class UpdateAppOptionsValidator : AbstractValidator<UpdateAppOptions>
    {
        public UpdateAppOptionsValidator()
        {
            RuleFor(options => options.AppName).NotEmpty();
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();

            RuleFor(options => options.ReleaseManifestUrl).NotEmpty();
            // Runs independently of the NotEmpty rule, so a null URL reports both failures; a
            // relative URL such as host/RELEASES fails here.
            RuleFor(options => options.ReleaseManifestUrl)
                .Must(manifestUrl => Uri.IsWellFormedUriString(manifestUrl, UriKind.Absolute))
                .WithMessage((options, argValue) => "Invalid url: `" + argValue + "`");
            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            // The directory must already exist when validation runs; null also fails this check.
            RuleFor(options => options.InstallDirectoryPath)
                .Must(Directory.Exists)
                .WithMessage((options, argValue) => "Required path does not exist on disk: `" + argValue + "`");
        }
    }
}
