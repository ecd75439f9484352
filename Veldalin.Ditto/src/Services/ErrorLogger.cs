/*
 * Collects errors, informational messages and file rename mappings in memory, then writes them out
 * on request. Errors go into an observable collection that is updated on the WPF dispatcher, and
 * SaveErrorsToLogFile later writes both information and errors to Serilog's static logger.
 * LogFileMapping groups rename rows by directory, and SaveFileMapping writes them as CSV files and
 * then empties the groups.
 */
using Bugsnag;

using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.IO;

using Serilog;
using Serilog.Core;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace Veldalin.Ditto.Services
{
    public class ErrorLogger : IErrorLogger
    {
        /// <summary>
        /// Adds go through the dispatcher because an ObservableCollection raises change
        /// notifications to bound WPF controls, which must be updated on the UI thread.
        /// </summary>
        public ObservableCollection<ErrorInfo> ErrorLog { get; } = new ObservableCollection<ErrorInfo>();
        private List<string> InformationLog { get; } = new List<string>();
        /// <summary>
        /// Maps a directory to the "original,new" CSV rows logged for files renamed into it.
        /// </summary>
        private Dictionary<string, List<string>> FileMappingInfo { get; } = new Dictionary<string, List<string>>();

        private const string MappingFileName = "File Rename Information.csv";
        /// <summary>
        /// The header is written before each block of rows, so every save starts its block with
        /// this line.
        /// </summary>
        private readonly List<string>  _header = new List<string> { "Original File Name,Modified File Name" };

        public struct ErrorInfo
        {
            public ErrorInfo(string errorMessage, string toolName, string source = null, string target = null)
            {
                ErrorMessage = errorMessage;
                ToolName = toolName;
                Source = source;
                Target = target;
            }

            public string ErrorMessage { get; }
            public string ToolName { get; }
            public string Source { get; }
            public string Target { get; }
        }

        /// <summary>
        /// Dispatcher.Invoke blocks until the add has run on the UI thread, so the returned task is
        /// already complete; Application.Current must be non-null.
        /// </summary>
        public Task LogError(string errorMessage, string toolName)
        {
            Application.Current.Dispatcher.Invoke(() => {
                ErrorLog.Add(new ErrorInfo(errorMessage, toolName));
            });
            return Task.CompletedTask;
        }

        public Task LogError(string errorMessage, string toolName, string source, string target)
        {
            Application.Current.Dispatcher.Invoke(() => {
                ErrorLog.Add(new ErrorInfo(errorMessage, toolName, source, target));
            });
            return Task.CompletedTask;
        }

        public void LogInfo(string information)
        {
            this.InformationLog.Add(information);
        }

        /// <summary>
        /// Repeated calls with the same directory append to one list; for example, two renames into
        /// "D" give one key with two rows. Keys use ordinal string equality, so paths that differ
        /// only in case or by a trailing separator form separate groups.
        /// </summary>
        public void LogFileMapping(string directory, string fileMapping)
        {
            if (this.FileMappingInfo.ContainsKey(directory))
            {
                this.FileMappingInfo[directory].Add(fileMapping);
            }
            else
            {
                this.FileMappingInfo.Add(directory, new List<string>() { fileMapping });
            }
        }

        public bool HasErrors()
        {
            return ErrorLog.Count > 0;
        }

        public void SaveErrorsToLogFile()
        {
            if (InformationLog.Count > 0)
            {
                foreach (string information in InformationLog.ToArray())
                {
                    Log.Information(information);
                }
            }

            if (ErrorLog.Count > 0)
            {
                // A snapshot array is enumerated, so dispatcher adds to ErrorLog during the loop
                // cannot invalidate the enumeration.
                foreach (var errorInfo in ErrorLog.ToArray())
                {
                    Log.Error("Tool Name: {ToolName} Message: {Message} Source: {Source}, Target: {Target}",
                        errorInfo.ToolName, errorInfo.ErrorMessage, errorInfo.Source, errorInfo.Target);
                }
            }
        }

        /// <summary>
        /// Does nothing when no renames were logged. A failure before the clear is reported to
        /// Bugsnag and swallowed, which leaves the mappings in place for a later call. Per-folder
        /// failures are handled inside the helper, so the mappings are still cleared in that case.
        /// </summary>
        public void SaveFileMapping(string outputDirectory)
        {
            try
            {
                var MappingFile = Path2.Combine(outputDirectory, MappingFileName);
                if (this.FileMappingInfo.Count > 0)
                {
                    if(!Directory2.Exists(outputDirectory))
                    {
                        Directory2.CreateDirectory(outputDirectory);
                    }

                    List<string> ExportData = new List<string>();
                    ExportData.AddRange(_header);
                    foreach (var FilesPerFolder in FileMappingInfo.Values)
                    {
                        ExportData.AddRange(FilesPerFolder);
                    }
                    // This appends instead of overwriting, so each save adds a header followed by
                    // the rows logged since the previous save.
                    File2.AppendAllText(MappingFile, string.Join("\n", ExportData) + "\n");

                    // After the combined file, each renamed file's directory also gets its own CSV
                    // with just its rows. A key equal to outputDirectory is skipped, since the
                    // combined file already holds its rows.
                    FileMappingInfo.Remove(outputDirectory);
                    _SaveFileMappingInfoForEachFolder();
                    FileMappingInfo.Clear();
                }
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex,
                    ("Method", "ErrorLogger.SaveFileMapping"),
                    ("Output Directory", outputDirectory)
                );
            }
        }

        /// <summary>
        /// Appends the header and that directory's rows to the CSV in each remaining directory,
        /// creating the directory if needed. A failure in one directory is reported and the loop
        /// moves on, and the reused exportData list is cleared for each directory.
        /// </summary>
        private void _SaveFileMappingInfoForEachFolder()
        {
            List<string> exportData = new List<string>();
            foreach(var directory in FileMappingInfo.Keys)
            {
                try
                {
                    if (!Directory2.Exists(directory))
                    {
                        Directory2.CreateDirectory(directory);
                    }

                    exportData.Clear();
                    exportData.AddRange(_header);
                    exportData.AddRange(FileMappingInfo[directory]);

                    File2.AppendAllText(Path2.Combine(directory, MappingFileName), string.Join("\n", exportData) + "\n");
                }
                catch(Exception ex)
                {
                    BugsnagHelper.Error(ex,
                        ("Method", "ErrorLogger._SaveFileMappingInfoForEachFolder"),
                        ("Output Directory", directory)
                    );
                }
            }
        }
    }
}
