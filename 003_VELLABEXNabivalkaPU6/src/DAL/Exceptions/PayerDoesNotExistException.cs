/*
 * Signals a missing contributing employer, with only the standard message and inner exception and
 * no extra data.
 */
using System;

namespace VELLABEX.Nabivalka.PU6.DAL.Exceptions
{
    public class PayerDoesNotExistException : ApplicationException
    {
        public PayerDoesNotExistException() { }
        public PayerDoesNotExistException(string message) : base(message) { }
        public PayerDoesNotExistException(string message, Exception innerException) : base(message, innerException) { }

    }
}
