/*
 * Declares a custom exception type deriving directly from Exception, whose three constructors
 * simply forward to the base constructors.
 */
using System;

namespace Excepciones 
{
    public class lanza_ArgumentException : Exception 
    {
        public lanza_ArgumentException() : base() {}
        public lanza_ArgumentException(string msg) : base(msg) { }
        public lanza_ArgumentException(string msg, Exception innerException) : base(msg, innerException) { }
    }
}
