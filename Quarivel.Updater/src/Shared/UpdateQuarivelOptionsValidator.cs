/*
 * Requires company and product to be non-empty and requires both the install and temporary
 * directories to already exist.
 */
using System.IO;
using FluentValidation;

namespace Quarivel.Shared
{
    internal class UpdateQuarivelOptionsValidator : AbstractValidator<UpdateQuarivelOptions>
    {
        public UpdateQuarivelOptionsValidator()
        {
            RuleFor(options => options.Company).NotEmpty();
            RuleFor(options => options.Product).NotEmpty();

            RuleFor(options => options.InstallDirectoryPath).NotEmpty();
            // Directory.Exists returns false for a null or empty path, so a missing value fails
            // both this rule and NotEmpty.
            RuleFor(options => options.InstallDirectoryPath)
                .Must(Directory.Exists)
                .WithMessage((options, argValue) => "Required path does not exist on disk: `" + argValue + "`");
            RuleFor(options => options.TempDirectoryPath).NotEmpty();
            // The temporary directory gets the same existence check and message.
            RuleFor(options => options.TempDirectoryPath)
                .Must(Directory.Exists)
                .WithMessage((options, argValue) => "Required path does not exist on disk: `" + argValue + "`");
        }
    }
}
