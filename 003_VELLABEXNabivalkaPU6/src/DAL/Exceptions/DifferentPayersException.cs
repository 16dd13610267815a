/*
 * Signals that a record belongs to a different contributing employer, carrying that employer's id
 * and UNP alongside the optional message and inner exception so a catcher can report or act on it.
 */
using System;

namespace VELLABEX.Nabivalka.PU6.DAL.Exceptions
{
    public class DifferentPayersException : ApplicationException
    {
        /// <summary>
        /// Both properties stay 0 when one of the three standard constructors is used, since only
        /// the overloads taking the two ints set them.
        /// </summary>
        public int OtherPayerId { get; private set; }
        public int OtherPayerUNP { get; private set; }

        public DifferentPayersException() { }
        public DifferentPayersException(string message) : base(message) { }
        public DifferentPayersException(string message, Exception innerException) : base(message, innerException) { }

        public DifferentPayersException(int otherPersonId, int otherPayerUNP)
        {
            OtherPayerId = otherPersonId;
            OtherPayerUNP = otherPayerUNP;
        }

        public DifferentPayersException(string message, int otherPersonId, int otherPayerUNP):base(message)
        {
            OtherPayerId = otherPersonId;
            OtherPayerUNP = otherPayerUNP;
        }

        public DifferentPayersException(string message, Exception innerException, int otherPersonId, int otherPayerUNP):base(message, innerException)
        {
            OtherPayerId = otherPersonId;
            OtherPayerUNP = otherPayerUNP;
        }

    }
}
