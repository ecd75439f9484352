/*
 * Keeps one process-wide OAuth token current. A timer fetches a token at once and then hourly
 * through OAuthMediator, stores it and raises a change notification for AccessToken. SendsTokenTo
 * checks a URL against the configured API host before the bearer token is sent there.
 */
using Veldalin.Vdc.Navisworks.Mediators;
using Veldalin.Vdc.Utilities;
using Veldalin.Vdc.Utilities.Helpers;
using Veldalin.Vdc.Utilities.Logging;
using Veldalin.Vdc.Utilities.VeldalinApiObjects;
using System;
using System.Threading;
using System.Threading.Tasks;
using Timer = System.Threading.Timer;

namespace Veldalin.Vdc.Navisworks.Helpers
{
	public sealed class OAuthHelper : BindableBase
	{
		public static OAuthHelper Instance = new OAuthHelper();

		private VeldalinOAuthToken _token;
		/// <summary>
		/// The timer is kept in a field so it stays referenced for as long as the singleton lives.
		/// </summary>
		private readonly Timer _tokenTimer;

        private OAuthHelper()
		{
            _tokenTimer = new Timer(async _ => await GetToken());
			// A due time of zero starts the first fetch immediately, and it then repeats every
			// hour.
			_tokenTimer.Change(TimeSpan.Zero, TimeSpan.FromHours(1));
		}

        /// <summary>
        /// Returns an empty string until a token has been fetched.
        /// </summary>
        public string AccessToken => _token?.AccessToken ?? string.Empty;

        /// <summary>
        /// The bearer token is sent only over https to the host of the configured ApiUrl.
        /// </summary>
        public static bool SendsTokenTo(string url) =>
            Uri.TryCreate(url, UriKind.Absolute, out var uri) && uri.Scheme == Uri.UriSchemeHttps
            && uri.Host == new Uri(new SettingsHelper().ApiUrl).Host;

        private async Task GetToken()
		{
			try
			{
				// A failed refresh is logged and leaves the previous token in place.
				_token = await new OAuthMediator().AutoTokenRefresh();
				NotifyPropertyChanged(nameof(AccessToken));
			}
			catch (Exception ex)
			{
				LogHelper.Log.Error(ex, ex.Message);
			}
		}
	}
}
