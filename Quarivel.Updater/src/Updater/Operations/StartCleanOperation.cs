/*
 * During a Quarivel update, launches the installed updater with the clean verb and the temporary
 * directory path. The operation is skipped when that executable is missing. Arguments come from
 * CleanUpdateOptions formatted by the CommandLine parser, and they are rebuilt each time the
 * message is produced.
 */
using System;
using System.IO;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using CommandLine;

namespace Quarivel.Updater.Operations
{
    public class StartCleanOperation : Operation<PerformUpdateQuarivelState>
    {
        public override PerformUpdateQuarivelState Consume(PerformUpdateQuarivelState state)
        {
            string arguments = _BuildCleanUpdateOptionArguments(state);
            ProcessHelper.StartWithNoWindow(state.InstalledQuarivelUpdaterFilePath, arguments);

            return state;
        }

        public override string GetMessage(PerformUpdateQuarivelState state)
        {
            return
                $@"
Launching the following executable w/ arguments
    FilePath:       {state.InstalledQuarivelUpdaterFilePath}
    Arguments:      {_BuildCleanUpdateOptionArguments(state)}
    FilePathExists: {File.Exists(state.InstalledQuarivelUpdaterFilePath)}
";
        }

        public override Boolean ShouldBeSkipped(PerformUpdateQuarivelState state)
        {
            // A missing installed updater skips this operation rather than failing it.
            return !File.Exists(state.InstalledQuarivelUpdaterFilePath);
        }

        public override string GetSkipMessage(PerformUpdateQuarivelState state)
        {
            return $@"Skipping because the following file does not exist:
- {state.InstalledQuarivelUpdaterFilePath}
";
        }

        private string _BuildCleanUpdateOptionArguments(PerformUpdateQuarivelState state)
        {
            var options = new CleanUpdateOptions { TempDirectoryPath = state.TempDirectoryPath };
            // FormatCommandLine writes the verb name followed by the tempDirectoryPath option and
            // its value, with quoting where needed.
            return Parser.Default.FormatCommandLine(options);
        }
    }
}
