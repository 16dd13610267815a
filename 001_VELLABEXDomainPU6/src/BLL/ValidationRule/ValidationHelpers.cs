/*
 * Returns the last calendar day of the given quarter of a year, at midnight; for quarter 2 that is
 * 30 June. The dates are parsed with the invariant culture, so the current culture does not change
 * the result.
 */
using System;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	public class ValidationHelpers {
		public static DateTime GetBankEndDate(int year, int quarter)
		{
			// A quarter outside 1–4 matches no branch and returns DateTime.MinValue.
			var filterDate = DateTime.MinValue;
			if (quarter == 1)
				filterDate = DateTime.ParseExact($"31.03.{year}", "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
			if (quarter == 2)
				filterDate = DateTime.ParseExact($"30.06.{year}", "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
			if (quarter == 3)
				filterDate = DateTime.ParseExact($"30.09.{year}", "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
			if (quarter == 4)
				filterDate = DateTime.ParseExact($"31.12.{year}", "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);

			return filterDate;
		}
	}
}
