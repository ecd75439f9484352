/*
 * Contract for collecting per-tool errors, with an optional source and target, into an observable
 * ErrorLog for binding. It also logs info and per-directory file mappings, and saves errors and
 * mappings to files.
 */
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Veldalin.Ditto.Helpers;

namespace Veldalin.Ditto.Services
{
    public interface IErrorLogger
    {
        ObservableCollection<ErrorLogger.ErrorInfo> ErrorLog { get; }

        Task LogError(string errorMessage, string toolName);

        Task LogError(string errorMessage, string toolName, string source, string target);

        void LogInfo(string s);

        void LogFileMapping(string directory, string fileMapping);

        bool HasErrors();

        void SaveErrorsToLogFile();

        void SaveFileMapping(string outputDirectory);
    }
}
