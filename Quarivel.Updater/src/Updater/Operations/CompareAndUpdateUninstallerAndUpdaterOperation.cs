/*
 * Brings the installed uninstaller and updater executables up to the versions staged in the temp
 * Quarivel folder. One mapping of staged path to installed path drives everything: the validator
 * requires each staged file to exist, Consume copies each pair, and GetMessage lists the pairs. A
 * missing installed file is copied without any version check. An existing one is overwritten only
 * when the staged assembly version is equal or higher.
 */
using Quarivel.Shared;
using Quarivel.Shared.Operations;
using Quarivel.Shared.Validation;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Quarivel.Updater.Operations
{
    class CompareAndUpdateUninstallerAndUpdaterOperation : Operation<PerformUpdateQuarivelState>
    {
        protected override IEnumerable<IStateValidator<PerformUpdateQuarivelState>> Validators => _validators;

        /// <summary>
        /// Only the dictionary keys, the staged files, are checked; installed destinations may be
        /// absent.
        /// </summary>
        static readonly IStateValidator<PerformUpdateQuarivelState>[] _validators = new IStateValidator<PerformUpdateQuarivelState>[]
        {
            new FilesExistStateValidator<PerformUpdateQuarivelState>(state => _GetMappedQuarivelExeFilePaths(state).Select(kvp => kvp.Key)),
        };

        static IDictionary<string, string> _GetMappedQuarivelExeFilePaths(PerformUpdateQuarivelState state)
        {
            return new Dictionary<string, string>()
            {
                { Path.Combine(state.TempQuarivelDirectoryPath, state.Product + Constants.UninstallerExe), Path.Combine(state.InstallDirectoryPath, state.Product + Constants.UninstallerExe) },
                { Path.Combine(state.TempQuarivelDirectoryPath, state.Product + Constants.UpdaterExe), Path.Combine(state.InstallDirectoryPath, state.Product + Constants.UpdaterExe) },
            };
        }

        public override PerformUpdateQuarivelState Consume(PerformUpdateQuarivelState state)
        {
            foreach (var item in _GetMappedQuarivelExeFilePaths(state))
            {
                var sourceFilePath = item.Key;
                var destinationFilePath = item.Value;

                if (File.Exists(destinationFilePath))
                {
                    var sourceVersion = _GetExeVersion(sourceFilePath);
                    var destinationVersion = _GetExeVersion(destinationFilePath);

                    if (sourceVersion >= destinationVersion)
                    {
                        Retries.IO.Execute(() => File.Copy(sourceFilePath, destinationFilePath, true));
                    }
                }
                else
                {
                    // There is no installed file to compare with, so the staged one is copied
                    // straight in.
                    Retries.IO.Execute(() => File.Copy(sourceFilePath, destinationFilePath, true));
                }
            }

            return state;
        }

        private Version _GetExeVersion(string filePath)
        {
            var fileBytes = File.ReadAllBytes(filePath);

            return Assembly.Load(fileBytes).GetName().Version;
        }

        public override string GetMessage(PerformUpdateQuarivelState state)
        {
            // Each entry starts with its own line break, so entries joined by Environment.NewLine
            // are separated by a blank line.
            var mappedFilePathsStrings = _GetMappedQuarivelExeFilePaths(state).Select(kvp => $"\r\n    SourceFilePath:      {kvp.Key}\r\n    DestinationFilePath: {kvp.Value}").ToArray();

            return "Comparing the following file paths:\r\n" + string.Join(Environment.NewLine, mappedFilePathsStrings);
        }
    }
}
