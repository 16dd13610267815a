/*
 * Accepts a phone number of 4 to 15 characters drawn from digits, '-' and '+', at least four of
 * which are digits; null throws. "+-12" fits the pattern but has only two digits, so it fails.
 */
using System;
using System.Text.RegularExpressions;

namespace VELLABEX.Domain.PU6.BLL
{
    public static class PhoneNumberValidator
    {
        public static bool Check(string phoneNumber)
        {
            if (phoneNumber == null) { throw new ArgumentNullException("phoneNumber"); }
            if (Regex.IsMatch(
                phoneNumber, @"^[-0-9+]{4,15}$"))
            {
                int lenPhone = 0;
                for (int i = 0; i < phoneNumber.Length; i++)
                {
                    if (Char.IsDigit(phoneNumber[i]))
                        lenPhone++;

                }

                if (lenPhone < 4)
                    return false;
            }
            else
                return false;

            return true;
        }
    }
}
