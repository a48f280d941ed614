/*
 * Defines a custom exception deriving directly from Exception; each constructor hands its message
 * and inner exception to the matching base constructor.
 */
using System;

namespace Excepciones
{
    public class lanza_AccessViolationException : Exception 
    {
        public lanza_AccessViolationException() : base() { }
        public lanza_AccessViolationException(string msg) : base(msg) { }
        public lanza_AccessViolationException(string msg, Exception innerException) : base(msg, innerException) { }

    }
}
