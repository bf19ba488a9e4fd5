/*
 * A serializable exception type whose public constructor takes only a message, passed on to the
 * base Exception.
 */
using System;
using System.Runtime.Serialization;

namespace DrabeTia.Glue
{
    [Serializable()]
    public class PrivotecException : Exception
    {
        public PrivotecException(string message):base(message)
        {

        }

        protected PrivotecException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {

        }
    }
}
