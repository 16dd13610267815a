/*
 * Reads day-month-year dates of exactly ten characters: a two-digit day, a two-digit month and a
 * four-digit year, each pair split by one separator character. The three public methods share the
 * regex, the length check and the DateTime construction. They differ only in how they report
 * failure: a boolean, MinValue or an exception, or an out parameter.
 */
using System;
using System.Text.RegularExpressions;

namespace VELLABEX.Domain.PU6.BLL
{
    public class CustomDateTimeParser
    {
        /// <summary>
        /// Each separator is matched on its own, so mixed separators such as dd-mm/yyyy pass.
        /// </summary>
        private static readonly Regex Regex = new Regex(@"(?<Day>\d{2})[\-.,/\\: ]{1}(?<Month>\d{2})[\-.,/\\: ]{1}(?<Year>\d{4})");

        public static bool IsValidDate(string dateString)
        {
            // The pattern is ten characters long, so with a length of 10 the match must span the
            // whole input. Digits that form no real date, e.g. day 31 with month 02, pass the
            // regex but fail in the DateTime constructor, which yields false.
            if (dateString != null && dateString.Length == 10)
            {
                var m = Regex.Match(dateString);
                if (m.Success)
                {
                    int day = int.Parse(m.Groups["Day"].Value);
                    int month = int.Parse(m.Groups["Month"].Value);
                    int year = int.Parse(m.Groups["Year"].Value);
                    try
                    {
                        new DateTime(year, month, day);
                        return true;
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns DateTime.MinValue for null, a wrong length or a pattern mismatch. Throws
        /// FormatException only when the pattern matches but the numbers form no real date.
        /// </summary>
        public static DateTime Parse(string dateString)
        {
            if (dateString != null && dateString.Length == 10)
            {
                var m = Regex.Match(dateString);
                if (m.Success)
                {
                    int day = int.Parse(m.Groups["Day"].Value);
                    int month = int.Parse(m.Groups["Month"].Value);
                    int year = int.Parse(m.Groups["Year"].Value);
                    try
                    {
                        return new DateTime(year, month, day);
                    }
                    catch (Exception)
                    {
                        throw new FormatException(string.Format("Строка \"{0}\" не может быть преобразована в дату", dateString));
                    }
                }
            }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Does not throw for malformed input; result is DateTime.MinValue whenever false is
        /// returned.
        /// </summary>
        public static bool TryParse(string dateString, out DateTime result)
        {
            if (dateString != null && dateString.Length == 10)
            {
                var m = Regex.Match(dateString);
                if (m.Success)
                {
                    int day = int.Parse(m.Groups["Day"].Value);
                    int month = int.Parse(m.Groups["Month"].Value);
                    int year = int.Parse(m.Groups["Year"].Value);
                    try
                    {
                        DateTime dt = new DateTime(year, month, day);
                        result = dt;
                        return true;
                    }
                    catch (Exception)
                    {
                        result = DateTime.MinValue;
                        return false;
                    }
                }
            }
            result = DateTime.MinValue;
            return false;
        }
    }
}
