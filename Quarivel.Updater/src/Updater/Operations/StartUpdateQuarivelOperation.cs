/*
 * After an app update, launches the temporary update executable with the updateQuarivel verb. The
 * arguments carry the install directory, company, product and temporary directory. The operation
 * is skipped when that executable does not exist. Its message rebuilds the same arguments that
 * Consume passes.
 */
using System;
using System.IO;
using Quarivel.Shared;
using Quarivel.Shared.Helpers;
using Quarivel.Shared.Operations;
using CommandLine;

namespace Quarivel.Updater.Operations
{
    public class StartUpdateQuarivelOperation : Operation<PerformUpdateAppState>
    {
        public override PerformUpdateAppState Consume(PerformUpdateAppState state)
        {
            string arguments = _BuildUpdateQuarivelArguments(state);
            // Starts the executable without a window; the state is returned unchanged for the next
            // operation.
            ProcessHelper.StartWithNoWindow(state.TemporaryUpdateExeFilePath, arguments);

            return state;
        }

        public override string GetMessage(PerformUpdateAppState state)
        {
            string arguments = _BuildUpdateQuarivelArguments(state);

            return
                $@"
Launching the following executable w/ arguments
    FilePath:       {state.TemporaryUpdateExeFilePath}
    Arguments:      {arguments}
    FilePathExists: {File.Exists(state.TemporaryUpdateExeFilePath)}
";
        }

        public override Boolean ShouldBeSkipped(PerformUpdateAppState state)
        {
            return !File.Exists(state.TemporaryUpdateExeFilePath);
        }

        public override string GetSkipMessage(PerformUpdateAppState state)
        {
            return $@"Skipping because the following file does not exist:
- {state.TemporaryUpdateExeFilePath}
";
        }

        private string _BuildUpdateQuarivelArguments(PerformUpdateAppState state)
        {
            // Every option set here is Required, and UpdateQuarivelOptionsValidator also demands
            // that both directories exist. Empty or stale paths in state are therefore rejected
            // when these arguments are validated with it.
            var options = new UpdateQuarivelOptions
            {
                InstallDirectoryPath = state.InstallDirectoryPath,
                Company = state.Company,
                Product = state.Product,
                TempDirectoryPath = state.TempDirectoryPath
            };

            return Parser.Default.FormatCommandLine(options);
        }
    }
}
