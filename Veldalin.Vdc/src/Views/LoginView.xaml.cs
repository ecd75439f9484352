using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.ViewModels;

namespace Veldalin.Vdc.Views
{
    /// <summary>
    /// Opens the OAuth authorize page of the configured login server. The server ends the flow on
    /// /oauth/authorize/&lt;code&gt; (out-of-band redirect), which LoginViewModel picks up.
    /// </summary>
    public partial class LoginView : UserControl
    {
        private const string RedirectUri = "urn:ietf:wg:oauth:2.0:oob";

        public LoginView()
        {
            InitializeComponent();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var settings = new SettingsHelper();
            Browser.Navigate(new Uri($"{settings.LoginUrl.TrimEnd('/')}/oauth/authorize?response_type=code&client_id={Uri.EscapeDataString(settings.ClientId)}&redirect_uri={Uri.EscapeDataString(RedirectUri)}"));
        }

        private void OnLoadCompleted(object sender, NavigationEventArgs e)
        {
            (DataContext as LoginViewModel)?.OnOAuthDocumentCompleted(sender, e);
        }
    }
}
