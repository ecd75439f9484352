/*
 * Exception for an HTTP file request that failed, keeping the URL, the status code and the
 * underlying HttpRequestException. The message shows the status code both as a number and as its
 * enum name, for example 404 (NotFound).
 */
using System;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Veldalin.Ditto.Exceptions
{
    [Serializable]
    public class FileNotAccessibleException : Exception
    {
        public FileNotAccessibleException(Uri url, HttpStatusCode statusCode, HttpRequestException innerException)
            : base($"File at \"{url}\" is not accessible. Server returned {(int)statusCode} ({statusCode}).", innerException)
        {
            Url = url;
            StatusCode = statusCode;
        }

        protected FileNotAccessibleException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public Uri Url { get; }

        public HttpStatusCode StatusCode { get; }
    }
}
