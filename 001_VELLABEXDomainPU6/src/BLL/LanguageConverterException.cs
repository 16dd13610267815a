/*
 * Exception for conversion failures, with the three usual constructors passing message and inner
 * exception to the base class.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class LanguageConverterException : Exception
    {
        public LanguageConverterException() { }

        public LanguageConverterException(string message)
            : base(message)
        { }

        public LanguageConverterException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
