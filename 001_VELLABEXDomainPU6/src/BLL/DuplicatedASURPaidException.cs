/*
 * Exception for a record that already exists. It keeps its own Message property next to the base
 * message. The parameterless constructor sets only that property, to a fixed text.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL
{
    public class DuplicatedASURPaidException : Exception
    {
        public string Message { get; set; }

        public DuplicatedASURPaidException()
        {
            Message = "Такая запись уже существует!";
        }

        public DuplicatedASURPaidException(string message) : base(message)
        {
            Message = message;
        }

        public DuplicatedASURPaidException(string message, Exception innerException)
            : base(message, innerException)
        {
            Message = message;
        }
    }
}
