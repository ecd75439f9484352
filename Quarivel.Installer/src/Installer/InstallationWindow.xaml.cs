/*
 * Splash window that shows the chosen image through WpfAnimatedGif and exposes the product name to
 * the XAML as a dependency property.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using WpfAnimatedGif;

namespace Quarivel.Installer
{
    public partial class InstallationWindow : Window
    {
        public InstallationWindow(string imageFilePath, string product)
        {
            // Product is set before InitializeComponent so it already holds the name when the XAML
            // loads.
            Product = product;
            InitializeComponent();

            var bitmapImage = new BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = File.OpenRead(imageFilePath);
            bitmapImage.EndInit();

            // A ".gif" image hides the progress bar and shows app_will_launch_text instead; any
            // other image keeps the progress bar.
            if (Path.GetExtension(imageFilePath).Contains(".gif"))
            {
                progress_bar.Visibility = Visibility.Hidden;
                app_will_launch_text.Visibility = Visibility.Visible;
            }

            ImageBehavior.SetAnimatedSource(LoadingGif, bitmapImage);
        }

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

        public static readonly DependencyProperty ProductProperty =
            DependencyProperty.Register("Product", typeof(string), typeof(InstallationWindow), new PropertyMetadata(""));
    }
}
