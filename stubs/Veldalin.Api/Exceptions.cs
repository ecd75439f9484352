// Stand-in for the platform client's exceptions (the real client library is not served).
using System;
using System.Net;

namespace Veldalin.Api.Exceptions
{
    public class VeldalinException : Exception
    {
        public VeldalinException(string message, HttpStatusCode statusCode) : base(message)
        {
            StatusCode = statusCode;
        }

        public HttpStatusCode StatusCode { get; }
    }

    /// <summary>Thrown when the client holds no token to refresh or revoke.</summary>
    public class VeldalinTokenDoesNotExistException : VeldalinException
    {
        public VeldalinTokenDoesNotExistException() : base("No OAuth token is stored.", HttpStatusCode.Unauthorized) { }
    }

    /// <summary>Thrown by an extract feed that answers 404: the tool is not available in the project.</summary>
    public class ExtractToolNotAvailableException : VeldalinException
    {
        public ExtractToolNotAvailableException(string message) : base(message, HttpStatusCode.NotFound) { }
    }
}
