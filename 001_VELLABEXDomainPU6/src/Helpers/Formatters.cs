/*
 * Extension that renders a DateTime as its short date string, or an empty string when
 * BaseDTO.IsNullValue flags it.
 */
using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.Helpers
{
    public static class Formatters
    {
        public static string FormatDateToString(this DateTime date)
        {
            if (BaseDTO.IsNullValue(date))
            {
                return "";

            }

            return date.ToShortDateString();
        }
    }
}
