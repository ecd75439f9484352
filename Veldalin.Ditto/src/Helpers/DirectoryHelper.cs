/*
 * Opens a directory in the shell and tests whether a directory accepts new files. Failures are
 * reported to Bugsnag and not thrown. OpenDirectory does nothing for an empty or missing path, and
 * it records an analytics event only when a project is selected. IsDirectoryWritable returns false
 * on any exception.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Veldalin.Api;
using Veldalin.Api.Models;
using Veldalin.Ditto.IO;

namespace Veldalin.Ditto.Helpers
{
    public class DirectoryHelper
    {
        private readonly IVeldalinClient _client;

        public DirectoryHelper(IVeldalinClient client)
        {
            _client = client;
        }

        public async Task OpenDirectory(string directory, Company selectedCompany, Project selectedProject)
        {
            if (string.IsNullOrEmpty(directory))
                return;

            try
            {
                if (!Directory2.Exists(directory))
                    return;

                // Process.Start with a folder path hands it to the shell, which normally opens it
                // in File Explorer.
                System.Diagnostics.Process.Start(directory);

                if (selectedProject != null)
                {
                    await _client.Analytics.CreateAsync(selectedCompany.Id, selectedProject.Id, AnalyticEvents.ToolSelection.DirectoryOpened, new { directory });
                }
            }
            catch (Exception e)
            {
                BugsnagHelper.Error(e, ("Method", "DirectoryHelper.OpenDirectory"), ("Directrory", directory));
            }
        }

        public bool IsDirectoryWritable(string directory)
        {
            try
            {
                if (!Directory2.Exists(directory))
                {
                    // Throwing here sends a missing directory through the same
                    // log-and-return-false path as a failed write.
                    throw new DirectoryNotFoundException(directory);
                }

                // Writability is tested by creating a file with a random name, a 1-byte buffer and
                // DeleteOnClose, so the probe file is removed when the using block disposes it.
                using (File.Create(Path2.Combine(directory, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                { }

                return true;
            }
            catch (Exception e)
            {
                BugsnagHelper.Error(e, ("Method", "DirectoryHelper.IsDirectoryWritable"), ("Directrory", directory));
                
                return false;
            }
        }
    }
}
