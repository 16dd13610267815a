/*
 * Exception for a missing special mark, with the three usual constructors passing message and
 * inner exception to the base class.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class SpecialMarkMissingException : Exception
    {
        public SpecialMarkMissingException() { }

        public SpecialMarkMissingException(string message)
            : base(message) { }

        public SpecialMarkMissingException(string message, Exception innerException)
            : base(message, innerException) { }
    }

}
