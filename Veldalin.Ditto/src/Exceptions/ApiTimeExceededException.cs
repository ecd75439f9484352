/*
 * Exception that records how long an API operation was allowed to take and how long it actually
 * took. Both values are TimeSpans exposed through getter-only properties. The two-argument
 * constructor supplies a default message and chains to the message constructor, which sets both
 * properties.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization;

namespace Veldalin.Ditto.Exceptions
{
    public class ApiTimeExceededException : Exception
    {
        #region Constructors

        public ApiTimeExceededException(string message, TimeSpan maximumTimeAllowed, TimeSpan actualTime)
           : base(message)
        {
            MaximumTimeAllowed = maximumTimeAllowed;
            ActualTime = actualTime;
        }

        public ApiTimeExceededException(TimeSpan maximumTimeAllowed, TimeSpan actualTime)
            : this("API maximum time exceeded", maximumTimeAllowed, actualTime)
        {
            MaximumTimeAllowed = maximumTimeAllowed;
            ActualTime = actualTime;
        }

        /// <summary>
        /// Use this overload when wrapping the exception that signalled the timeout, so it stays
        /// available as InnerException.
        /// </summary>
        public ApiTimeExceededException(string message, TimeSpan maximumTimeAllowed, TimeSpan actualTime, Exception innerException)
            : base(message, innerException)
        {
            MaximumTimeAllowed = maximumTimeAllowed;
            ActualTime = actualTime;
        }

        protected ApiTimeExceededException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion

        public TimeSpan MaximumTimeAllowed { get; }

        public TimeSpan ActualTime { get; }
    }
}
