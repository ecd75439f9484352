using System;
using System.IO;
using System.Net;

namespace Quarivel.Shared.Updates.Helpers
{
    public static class LocalOrRemoteFileHelper
    {
        /// <summary>
        /// Downloads an http(s) URL, or copies a local path (or file URI), to the destination file.
        /// </summary>
        public static void DownloadOrCopy(this string urlOrPath, string destinationFilePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(destinationFilePath)));

            Uri uri;
            if (Uri.TryCreate(urlOrPath, UriKind.Absolute, out uri) && !uri.IsFile)
            {
                using (var client = new WebClient())
                {
                    client.DownloadFile(uri, destinationFilePath);
                }
            }
            else
            {
                File.Copy(uri?.LocalPath ?? urlOrPath, destinationFilePath, true);
            }
        }
    }
}
