/*
 * Shows the installer's WPF windows. Each window runs on its own STA thread with its own
 * Application, which leaves Main's thread free to run the install steps. The config file and the
 * images are looked up in the directory of the running assembly, and the config JSON is read again
 * on every _Config access.
 */
using Quarivel.Installer.States;
using Quarivel.Installer.Windows;
using Quarivel.Shared;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;

namespace Quarivel.Installer
{
    public static class Installation
    {
        private static string _ConfigFilePath
        {
            get
            {
                return Path.Combine(_currentDir, Constants.Config);
            }
        }

        private static Shared.Models.Config _Config
        {
            get
            {
                return Shared.Models.Config.FromJsonFile(_ConfigFilePath);
            }
        }

        public static void ShowInstallationWindow()
        {
            var images = ImageHelper.GetImageFilePaths(_currentDir);
            // If no image file sits beside the installer, no installation window appears at all.
            if (images.Any())
            {
                _StartThread(() =>
                {
                    var win = new InstallationWindow(images.First(), _Config.Product);

                    win.Show();

                    var application = new Application();
                    application.Run(win);
                });
            }
        }

        public static void ShowErrorWindow(CheckInstallationState state)
        {
            _StartThread(() =>
            {
                var win = new ErrorWindow(state);

                win.ShowDialog();

                var application = new Application();
                application.Run(win);
            });
        }

        private static void _StartThread(Action action)
        {
            var thread = new Thread(new ThreadStart(action));
            // WPF windows need an STA thread, and the apartment state must be set before Start or
            // it throws.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
        }

        /// <summary>
        /// Computed once, from the location of the executing assembly.
        /// </summary>
        private static string _currentDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
    }
}
