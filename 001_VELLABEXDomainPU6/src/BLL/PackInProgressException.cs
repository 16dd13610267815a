using System;
using System.Security;
using System.Security.Permissions;

namespace VELLABEX.Domain.PU6.BLL
{
    /// <summary>
    /// Report Type of Exception which would be occured in the cases when any user with give $File in packing session or task
    /// </summary>
    public class PackInProgressException : Exception
    {
        /// <summary>
        /// IOWIP message constructor
        /// </summary>
        public PackInProgressException()
            : base()
        {
        }

        /// <summary>
        /// IOWIP message constructor
        /// </summary>
        /// <param name="message">Message</param> 
        public PackInProgressException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// IOWIP message constructor
        /// </summary>
        /// <param name="message">Message</param> 
        /// <param name="innerException">The exception that is the cause of the current exception</param>
        public PackInProgressException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
