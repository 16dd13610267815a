/*
 * Validates a 14-character insurance number by its pattern and a check digit. Check matches digits
 * with letters at positions 7, 11 and 12, weights every character except the last, and compares
 * the sum modulo 10 with the final digit. Check2 first enforces length and alphabet, and passes
 * the converted string to Check when LanguageConverter reports that conversion is needed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace VELLABEX.Domain.PU6.BLL
{
    public static class EnsuranceNumberValidator
    {
        public static bool Check(string ensuranceNumber)
        {
            if (ensuranceNumber == null) { throw new ArgumentNullException("ensuranceNumber"); }

            //если ШИФЛ не соответствует заявленным требованиям - неверный ШИФЛ
            Regex regex = new Regex(@"\d{7}[ABCHKEM]\d{3}PB\d", RegexOptions.IgnoreCase);
            Match m = regex.Match(ensuranceNumber);
            // A null argument has already thrown above; a failed match returns false before any
            // character is weighted.
            if (!m.Success)
                return false;

            // Each letter maps to its alphabet position plus 10, so A is 10, B is 11 and P is 25.
            // Keys are upper case, so the pattern's IgnoreCase match is paired with
            // ToUpperInvariant below.
            Dictionary<char, int> dic = new Dictionary<char, int>();
            char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ".ToCharArray();
            int[] coeffs = { 7, 3, 1 };
            for (int i = 0; i < chars.Length; i++)
                dic.Add(chars[i], (i + 10));

            // The last character is the check digit and is kept out of the sum loop.
            char checkChar = ensuranceNumber[ensuranceNumber.Length - 1];
            int checkDigit = Convert.ToInt32(checkChar.ToString(CultureInfo.InvariantCulture));
            int sum = 0;
            for (int i = 0; i < ensuranceNumber.Length - 1; i++)
            {
                int val;
                switch (i)
                {
                    // Positions 7, 11 and 12 hold the letters admitted by the pattern; every other
                    // position is read as a digit.
                    case 7:
                    case 11:
                    case 12:
                        val = Convert.ToInt32(dic[char.ToUpperInvariant(ensuranceNumber[i])].ToString(CultureInfo.InvariantCulture));
                        break;
                    default:
                        checkChar = ensuranceNumber[i];
                        val = Convert.ToInt32(checkChar.ToString(CultureInfo.InvariantCulture));
                        break;
                }

                // (i + 3) % 3 equals i % 3, so the weights cycle 7, 3, 1 from index 0: digits 1,
                // 2, 3 at indexes 0 to 2 contribute 7 + 6 + 3 = 16.
                sum = sum + val * coeffs[(i + 3) % 3];
            }

            // Only the last decimal digit of the sum counts: a sum of 123 requires a check digit
            // of 3.
            return ((sum % 10) == checkDigit);
        }


        public static bool AreValidSymbolsAndLength(string ensuranceNum)
        {
            // Null returns false instead of throwing. Both patterns require exactly 14 characters;
            // the second also admits a range ending at Cyrillic Я.
            return (ensuranceNum != null) && (Regex.IsMatch(ensuranceNum, "^[0-9A-Z]{14}$") || Regex.IsMatch(ensuranceNum, "^[0-9A-ZA-Я]{14}$"));
        }

        public static bool Check2(string ensuranceNumber)
        {
            // Unlike Check, a null or wrong-length input yields false here instead of an
            // exception.
            if (!AreValidSymbolsAndLength(ensuranceNumber))
            {
                return false;
            }

            if (LanguageConverter.IsNeedEnsuranceNumLanguageConvert(ensuranceNumber))
            {
                return Check(LanguageConverter.GetLatinString(ensuranceNumber));
            }

            return Check(ensuranceNumber);
        }
    }
}
