/*
 * Shown when an install already exists. It displays the product and the installed directory
 * through dependency properties and offers either to launch the installed app or to close. Every
 * way out ends the process: the Closed handler, the close button and the launch button all call
 * Environment.Exit(0).
 */
using Quarivel.Installer.States;
using Quarivel.Shared.Helpers;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Quarivel.Installer.Windows
{
    public partial class ErrorWindow : Window
    {
        public ErrorWindow(CheckInstallationState state)
        {
            Closed += (sender, e) =>
            {
                _CloseWindow();
            };

            // Assigned before InitializeComponent so the XAML sees these values.
            Product = state.Product;
            AppName = state.AppName;
            InstalledDirPath = state.InstalledDirPath;
            InitializeComponent();
            Title = Product;
            // The first image beside the installer becomes the icon; if there is none,
            // FirstOrDefault yields null.
            _SetWindowIcon(
                ImageHelper.GetImageFilePaths(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location)).FirstOrDefault()
            );
        }

        private void _SetWindowIcon(string imageFilePath)
        {
            // File.Exists returns false for null, so when no image exists the window keeps its
            // default icon.
            if (!File.Exists(imageFilePath))
            {
                return;
            }

            var bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = File.OpenRead(imageFilePath);
            bitmapImage.EndInit();

            Icon = bitmapImage;

            // High-quality scaling smooths the image when it is shrunk to icon size.
            RenderOptions.SetBitmapScalingMode(Icon, BitmapScalingMode.HighQuality);
        }

        /// <summary>
        /// A plain property, not a dependency property, so changing it does not notify the XAML.
        /// </summary>
        public string AppName { get; set; }

        public string Product
        {
            get
            {
                return (string)GetValue(ProductProperty);
            }
            set
            {
                SetValue(ProductProperty, value);
            }
        }

        public string InstalledDirPath
        {
            get
            {
                return (string)GetValue(InstalledDirPathProperty);
            }
            set
            {
                SetValue(InstalledDirPathProperty, value);
            }
        }

        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(string), typeof(ErrorWindow), new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty InstalledDirPathProperty =
            DependencyProperty.Register("InstalledDirPath", typeof(string), typeof(ErrorWindow), new PropertyMetadata(string.Empty));

        private void CloseErrorWindow_Click(object sender, RoutedEventArgs e)
        {
            _CloseWindow();
        }

        private void _CloseWindow()
        {
            System.Environment.Exit(0);
        }

        private void LaunchApplication_Click(object sender, RoutedEventArgs e)
        {
            // Picks the app directory with the highest version according to
            // VersionHelper.FromAppDir. With no app directories, DefaultIfEmpty gives "", and the
            // path becomes the bare relative name "AppName.exe".
            var path = VersionHelper.GetAppDirs(InstalledDirPath)
                .OrderByDescending(appDirPath => VersionHelper.FromAppDir(appDirPath))
                .DefaultIfEmpty(string.Empty)
                .First();

            System.Diagnostics.Process.Start(
                Path.Combine(path, AppName + ".exe")
            );

            _CloseWindow();
        }
    }
}
