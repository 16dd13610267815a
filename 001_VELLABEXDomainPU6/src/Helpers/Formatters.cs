using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.Helpers
{
    public class Formatters
    {
        public static string FormatDateToString(DateTime date)
        {
            if (BaseDTO.IsNullValue(date))
            {
                return "";

            }

            return date.ToShortDateString();
        }
    }
}
