/*
 * Turns a bound string into a WPF BitmapImage. Convert parses it as an absolute URI, sends http
 * and https addresses to LoadRemoteImage, and sends existing local files to LoadLocalImage. Any
 * other input, such as a non-string, a relative path, another scheme or a missing file, yields
 * null. Both loaders log exceptions and return null instead of throwing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.Windows.Data;
using System.Windows.Media.Imaging;

using Veldalin.Vdc.Navisworks.Helpers;
using Veldalin.Vdc.Utilities.Logging;

namespace Veldalin.Vdc.Navisworks.Converters
{
    /// <summary>
    /// Converthe uri content to a cached Image
    /// </summary>
    public class UriToCachedImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A non-string value becomes null here, and TryCreate rejects it, so it falls through
            // to the null result.
            var uriString = value as string;
            if (Uri.TryCreate(uriString, UriKind.Absolute, out var uri))
            {
                if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                {
                    return LoadRemoteImage(uri);
                }

                if (uri.Scheme == Uri.UriSchemeFile && File.Exists(uri.LocalPath))
                {
                    return LoadLocalImage(uri);
                }
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException("Two way conversion is not supported.");
        }

        private BitmapImage LoadLocalImage(Uri uri)
        {
            try
            {
                var image = new BitmapImage();
                image.BeginInit();
                // OnLoad decodes the whole file during EndInit, so the file is not held open
                // afterwards. IgnoreImageCache makes a repeated URI read the file again.
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                image.UriSource = uri;
                image.EndInit();
                return image;
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(exception, exception.Message);
            }

            return null;
        }

        private BitmapImage LoadRemoteImage(Uri uri)
        {
            try
            {
                var accessToken = OAuthHelper.Instance.AccessToken;
                var webRequest = WebRequest.Create(uri);
                // The bearer token read above is attached only to addresses that
                // OAuthHelper.SendsTokenTo approves.
                if (OAuthHelper.SendsTokenTo(uri.AbsoluteUri))
                {
                    webRequest.Headers.Add(HttpRequestHeader.Authorization, $"Bearer {accessToken}");
                }
                using (var webResponse = webRequest.GetResponse())
                using (var stream = webResponse.GetResponseStream())
                using (var dataStream = new MemoryStream())
                {
                    stream.CopyTo(dataStream);
                    // CopyTo leaves the position at the end, so the stream is rewound before
                    // decoding. OnLoad makes EndInit read everything, so the using blocks can
                    // dispose the streams after the image is returned.
                    dataStream.Seek(0, SeekOrigin.Begin);
                    var image = new BitmapImage();
                    image.BeginInit();
                    image.CacheOption = BitmapCacheOption.OnLoad;
                    image.StreamSource = dataStream;
                    image.EndInit();
                    return image;
                }
            }
            catch (Exception exception)
            {
                LogHelper.Log.Error(exception, exception.Message);
            }

            return null;
        }
    }
}
