/*
 * Exception for tool handler failures, with the usual constructor set: no arguments, a message, a
 * message with an inner exception, and the protected serialization constructor.
 */
using System;
using System.Runtime.Serialization;

namespace Veldalin.Ditto.Exceptions
{
    public class ToolHandlerException : Exception
    {
        public ToolHandlerException()
        { }

        public ToolHandlerException(string message)
            : base(message)
        {
        }

        public ToolHandlerException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        protected ToolHandlerException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
