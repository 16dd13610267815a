/*
 * Exception for a missing profession, with the three usual constructors passing message and inner
 * exception to the base class.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class ProfessionMissingException : Exception
    {
        public ProfessionMissingException() { }

        public ProfessionMissingException(string message)
            : base(message) { }

        public ProfessionMissingException(string message, Exception innerException)
            : base(message, innerException) { }
    }
}
