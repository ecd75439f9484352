using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Veldalin.Ditto.Helpers;
using Veldalin.Ditto.ViewModels;

namespace Veldalin.Ditto.Views
{
    public partial class LoginView : UserControl
    {
        // By default, the WebView2 control's underlying COM object is initialized with a designated
        // folder for storing user data — such as cookies or cache — used by the WebView2 instance.
        //
        // Use a unique, persistent folder for storing user data. Without the "--user-data-dir" switch,
        // cookies will not persist between runs of the application and will far more frequently require the user
        // to authenticate themselves to Auth0 over-and-over again during the OAuth flow.
        private static readonly string _appDataFolder = Path.Combine(Environment.GetFolderPath(
            Environment.SpecialFolder.LocalApplicationData), "Veldalin");

        public LoginView()
        {
            InitializeComponent();
            // Fire-and-forget from the constructor; failures are caught and reported inside, since
            // an async void method gives the caller nothing to observe.
            InitializeAsync();
        }

        private LoginVm ViewModel => DataContext as LoginVm;

        private async void InitializeAsync()
        {
            var options = new CoreWebView2EnvironmentOptions
            {
                AllowSingleSignOnUsingOSPrimaryAccount = true
            };

            try
            {
                // A null browser folder lets WebView2 pick the installed runtime, while the fixed
                // user-data folder keeps cookies between runs.
                var webView2Environment = await CoreWebView2Environment.CreateAsync(null, _appDataFolder, options);

                await WebBrowser.EnsureCoreWebView2Async(webView2Environment);

                // Navigation needs CoreWebView2 to exist, so it runs only after
                // EnsureCoreWebView2Async completes.
                _NavigateToOAuthLogin();
            }
            catch (Exception ex)
            {
                // Shown through the dispatcher so the message box does not block the continuation
                // before the error is reported.
                Dispatcher.BeginInvoke(new Func<MessageBoxResult>(() =>
                    MessageBox.Show(Properties.Resources.ErrorLoadingLoginPage, Properties.Resources.Error)));

                BugsnagHelper.Error(ex);
            }
        }

        /// <summary>
        /// Also used to restart the login after a failed or rejected callback, so it always clears
        /// cookies before setting the source.
        /// </summary>
        private void _NavigateToOAuthLogin()
        {
            _TryClearBrowserState();

            WebBrowser.Source = ViewModel.AuthorizeUrl;

            // Show web browser control after navigation has completed
            WebBrowser.Visibility = Visibility.Visible;
        }

        private void _TryClearBrowserState()
        {
            // We don't want a cached session as the user may be logging in to a different company or region
            try 
            {
                // CoreWebView2 is null before initialization; the null check turns the call into a
                // no-op then.
                WebBrowser.CoreWebView2?.CookieManager.DeleteAllCookies();
            }
            catch (Exception ex)
            {
                BugsnagHelper.Error(ex);
            }
        }

        /// <summary>
        /// Watches every navigation and handles only the OAuth callback, taking the authorization
        /// code from its URL.
        /// </summary>
        private async void WebBrowser_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            var url = new Uri(e.Uri);
            if (!OAuthInfo.IsCallBack(url))
            {
                return;
            }
            
            // Cancel callback url navigation because the WebView2 control doesn't support it.
            // The WebView2 control will try to navigate to the callback url and fail with an error page...
            e.Cancel = true;

            // Hide the web browser control while exchanging the authorization code for an access token
            WebBrowser.Visibility = Visibility.Hidden;
                
            try
            {
                var authorizationCode = OAuthInfo.GetAuthCodeFromCallback(url);
                // A false result means the code exchange did not log in, so the sign-in page is
                // loaded again.
                var success = await ViewModel.HandleOAuthLogin(authorizationCode);

                if (!success)
                {
                    _NavigateToOAuthLogin();
                }
            }
            catch (Exception ex)
            {
                _NavigateToOAuthLogin();
                BugsnagHelper.Warning(ex);
            }
            finally
            {
                // Runs on success too, so no session cookie outlives the token exchange.
                _TryClearBrowserState();
            }
        }
    }
}
