/*
 * Holds BadPathException, an Exception subclass with the usual set of constructors, including the
 * protected serialization constructor used when an exception is deserialized.
 */
namespace Veldalin.Ditto.IO
{
    using System;

    internal static class IOWrappers
    {
        public static void DetectBadPath(string path)
        {
        }

        public class BadPathException : Exception
        {
            public BadPathException() { }
            public BadPathException(string message) : base(message) { }
            public BadPathException(string message, Exception inner) : base(message, inner) { }
            protected BadPathException(
              System.Runtime.Serialization.SerializationInfo info,
              System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
        }
    }
}
