/*
 * Exception raised by ExtractsCoordinator when no handler can be resolved for a selected tool,
 * with the standard constructor set, including the serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace Veldalin.Ditto.Services
{
    public class NoToolHandlerException : ApplicationException
    {
        public NoToolHandlerException()
        {
        }

        public NoToolHandlerException(string message) : base(message)
        {
        }

        public NoToolHandlerException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected NoToolHandlerException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
