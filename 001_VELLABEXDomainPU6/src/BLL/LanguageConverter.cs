/*
 * Swaps uppercase letters that look alike in Cyrillic and Latin, so insurance numbers end up Latin
 * and names Cyrillic. A table of twelve Cyrillic-to-Latin pairs is built once in the static
 * constructor and inverted into the second table. Each conversion goes character by character. It
 * returns null at the first uppercase letter of the source alphabet that has no look-alike.
 * Lowercase letters, digits and other characters pass unchanged.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public static class LanguageConverter
    {
        /// <summary>
        /// Keys are uppercase Cyrillic letters and values are the Latin letters of the same shape.
        /// TableEnRu is filled from it in reverse, so both tables hold the same twelve pairs.
        /// </summary>
        private static readonly Dictionary<char, char> TableRuEn;
        private static readonly Dictionary<char, char> TableEnRu;

        /// <summary>
        /// 'А' to 'Я' is the contiguous uppercase Cyrillic block; 'Ё' lies outside it and is
        /// neither converted nor rejected.
        /// </summary>
        private const char StartCharRusAlphabet = 'А';
        private const char FinishCharRusAlphabet = 'Я';
        private const char StartCharEnAlphabet = 'A';
        private const char FinishCharEnAlphabet = 'Z';

        static LanguageConverter()
        {
            TableRuEn = new Dictionary<char, char>();
            TableEnRu = new Dictionary<char, char>();

            TableRuEn.Add('Е', 'E');
            TableRuEn.Add('Т', 'T');
            TableRuEn.Add('У', 'Y');
            TableRuEn.Add('О', 'O');
            TableRuEn.Add('Р', 'P');
            TableRuEn.Add('А', 'A');
            TableRuEn.Add('Н', 'H');
            TableRuEn.Add('К', 'K');
            TableRuEn.Add('Х', 'X');
            TableRuEn.Add('С', 'C');
            TableRuEn.Add('В', 'B');
            TableRuEn.Add('М', 'M');

            foreach (var entry in TableRuEn)
            {
                TableEnRu.Add(entry.Value, entry.Key);
            }
        }

        /// <summary>
        /// Returns true when the number contains at least one digit anywhere. A number made only of
        /// letters is copied unchanged by GetPersonInNormalAlphabet. A new Regex is built on every
        /// call.
        /// </summary>
        public static bool IsNeedEnsuranceNumLanguageConvert(string ensuranceNum)
        {
            const string pattern = @"[0-9]+";
            var regex = new Regex(pattern);
            var result = regex.Match(ensuranceNum);
            if (result.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Возвращает копию PersonDTO, переведя при этом все буквы с Русских букв на Английские и наоборот, по списку TableRuEn
        /// </summary>
        public static PersonDTO GetPersonInNormalAlphabet(PersonDTO inputPerson)
        {
            string temp;
            var outpPerson = new PersonDTO();
            // A whole person is rejected with null if the insurance number holds an uppercase
            // Cyrillic letter without a Latin twin.
            if (IsNeedEnsuranceNumLanguageConvert(inputPerson.EnsuranceNumber))
            {
                temp = GetLatinString(inputPerson.EnsuranceNumber);
                if (temp != null)
                {
                    outpPerson.EnsuranceNumber = temp;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                outpPerson.EnsuranceNumber = inputPerson.EnsuranceNumber;
            }

            // Last and first names must convert. Any Latin capital without a Cyrillic twin, such
            // as 'D', makes the whole result null.
            temp = GetCyrillicString(inputPerson.LastName);
            if (temp != null)
            {
                outpPerson.LastName = temp;
            }
            else
            {
                return null;
            }
            temp = GetCyrillicString(inputPerson.FirstName);
            if (temp != null)
            {
                outpPerson.FirstName = temp;
            }
            else
            {
                return null;
            }
            temp = GetCyrillicString(inputPerson.MiddleName);
            // A null middle name comes back null from the converter and is still accepted. A
            // non-null middle name that fails to convert rejects the person.
            if (temp != null || inputPerson.MiddleName == null)
            {
                outpPerson.MiddleName = temp;
            }
            else
            {
                return null;
            }
            return outpPerson;
        }

        public static string GetLatinString(string input)
        {
            if (input == null)
            {
                return null;
            }
            var chars = input.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // Only uppercase Cyrillic is checked: "АВ1" becomes "AB1", while a 'Д' anywhere
                // gives null.
                if (chars[i] >= StartCharRusAlphabet && chars[i] <= FinishCharRusAlphabet)
                {
                    if (TableRuEn.ContainsKey(chars[i]))
                    {
                        chars[i] = TableRuEn[chars[i]];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return new string(chars);
        }

        public static string GetCyrillicString(string input)
        {
            return ToCyrillic(input, false);
        }

        /// <summary>
        /// Как GetCyrillicString, но латинские I и V (допустимые в ФИО) остаются как есть
        /// </summary>
        public static string TryGetCyrillicStringWithSpecChars(string input)
        {
            return ToCyrillic(input, true);
        }

        private static string ToCyrillic(string input, bool keepIV)
        {
            if (input == null)
            {
                return null;
            }
            var chars = input.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                // With keepIV, 'I' and 'V' skip the check and stay Latin. Without it they have no
                // entry in TableEnRu and cause null.
                if (chars[i] >= StartCharEnAlphabet && chars[i] <= FinishCharEnAlphabet && !(keepIV && (chars[i] == 'I' || chars[i] == 'V')))
                {
                    if (TableEnRu.ContainsKey(chars[i]))
                    {
                        chars[i] = TableEnRu[chars[i]];
                    }
                    else
                    {
                        return null;
                    }
                }
            }
            return new string(chars);
        }

        /// <summary>
        /// Both converters replace characters one for one, so a non-null output always has the
        /// input's length. A null output from a non-null input fails this check.
        /// </summary>
        public static bool IsSuccessConvertion(string input, string output)
        {
            if (input == null && output == null)
            {
                return true;
            }
            if (input != null && output != null)
            {
                if (input.Length == output.Length)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
