/*
 * Defines the exception type that HttpUtilExtension throws with text meant for the user, and adds
 * a format-string constructor.
 */
using System;

namespace JalteDor
{
    [Serializable()]
    public class MyUserException : System.Exception
    {
        public MyUserException() : base() { }
        public MyUserException(string message) : base(message) { }
        public MyUserException(string message, System.Exception innerException) : base(message, innerException) { }

        protected MyUserException(System.Runtime.Serialization.SerializationInfo info,
        System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        /// <summary>
        /// Formats at construction, so placeholders beyond args throw FormatException here.
        /// </summary>
        public MyUserException(string format, params object[] args) : base(string.Format(format, args)) { }
    }
}
