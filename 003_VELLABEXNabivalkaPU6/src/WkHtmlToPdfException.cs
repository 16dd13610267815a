/*
 * Exception that keeps a converter exit code and appends it to the message: code 1 with "Failed"
 * gives "Failed (exit code: 1)".
 */
using System;

namespace VELLABEX.Nabivalka.PU6
{
  public class WkHtmlToPdfException : Exception
  {
    public int ErrorCode { get; private set; }

    public WkHtmlToPdfException(int errCode, string message) : base(string.Format("{0} (exit code: {1})", message, errCode))
    {
      ErrorCode = errCode;
    }
  }
}
