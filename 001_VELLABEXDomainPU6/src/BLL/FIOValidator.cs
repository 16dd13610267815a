/*
 * Accepts a non-empty string made only of uppercase Cyrillic letters (Ё included), I, V, hyphens,
 * dots, apostrophes, backticks and whitespace.
 */
using System.Text.RegularExpressions;

namespace VELLABEX.Domain.PU6.BLL
{
	public static class FIOValidator
	{
		private static readonly string pattern = "^[-ЁА-ЯIV\\.\\'\\`\\s]+$";
		public static bool IsValidString(string input)
		{
			return Regex.IsMatch(input, pattern);
		}
	}
}
