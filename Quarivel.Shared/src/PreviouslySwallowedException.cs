/*
 * Declares a serializable exception type with the usual four constructors; the protected one
 * rebuilds an instance from SerializationInfo during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Quarivel.Shared
{
    [Serializable]
    internal class PreviouslySwallowedException : Exception
    {
        public PreviouslySwallowedException()
        {
        }

        public PreviouslySwallowedException(string message) : base(message)
        {
        }

        public PreviouslySwallowedException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PreviouslySwallowedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
