/*
 * Checks that each activity period of a PU6 form starts inside a study period read from
 * context.SchoolYearDB. Check stores the validation context in a field that
 * PerformSpecialSuvorovCheck, CheckAP and CheckActivityPeriods read, so PerformSpecialSuvorovCheck
 * relies on Check having run first. Forms with one particular special mark take the
 * PerformSpecialSuvorovCheck path, which splits periods at 10 July 2016 between two lists of study
 * periods. Other forms that fail get a second pass after merging with the periods of another form
 * for the same person, payer and year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
	public class RulePU6SchoolYear : IRulePU6
	{
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        private PU6ValidationContext context;

		public RulePU6SchoolYear()
		{
			Important = false;
			Messages = new List<RuleMessage>();
		}

		public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
		{
			Messages.Clear();
			context = validationContext;
			if (pu6.IsOKRB) return true;

			if (PU6Helper.IsPU6FormWithEmptyPeriod(pu6) || pu6.PU6Type == PU6Type.Rejection)
			{
				return true;
			}

			if (pu6.SpecialMark == "2/8/2/-/4/-/-")
				return PerformSpecialSuvorovCheck(pu6);

			var studiesPeriods = context.SchoolYearDB.GetStudiesPeriodsWithFactEndDate(pu6);
			if (studiesPeriods.Count <= 0)
			{
	            return true;
			}
            // A study period ending on a Sunday is moved back one day: a period ending Sunday 30
            // May 2021 now ends Saturday 29 May 2021.
            studiesPeriods = studiesPeriods.Select(a => new Period(a.DateFrom, a.DateTo.DayOfWeek == DayOfWeek.Sunday ? a.DateTo.AddDays(-1) : a.DateTo)).ToList();

			var firstCheckData = pu6.ActivityPeriods.Select(p => new Period(p.DateFrom, p.DateTo)).ToList();
			CheckActivityPeriods(pu6, studiesPeriods, firstCheckData);

			if (Messages.Count == 0) return true;

			// The first pass failed, so other forms for the same insurance number, payer and year
			// are fetched in case they cover the gap.
			var existingPu6Forms = context.PU6DB.GetPU6Forms(pu6.EnsuranceNum, pu6.PayerId, pu6.Year);

			if (existingPu6Forms == null)
			{
				return false;
			}

			var forSchoolYearCheck = existingPu6Forms
				.Where(a => a.SpecialMark1 != pu6.SpecialMark1)
				.Where(a => a.IsVELLABEX)
				.Where(a => a.ProfessionDTO.Equals(pu6.ProfessionDTO))
				.ToList();

			// Without a matching form the first-pass messages stay and the rule fails.
			if (forSchoolYearCheck.Count == 0) return false;
			// Only the first matching form is used. Its periods are merged with this form's
			// periods through PeriodsCombiner.Combine and the whole set is checked again, and the
			// new messages carry that form's year, quarter and profession.
			var prevPu6 = forSchoolYearCheck[0];
			var secondCheckData = prevPu6.ActivityPeriods.Select(p => new Period(p.DateFrom, p.DateTo)).ToList();
			secondCheckData.AddRange(firstCheckData);
			secondCheckData = PeriodsCombiner.Combine(secondCheckData);
			Messages.Clear();

			CheckActivityPeriods(prevPu6, studiesPeriods, secondCheckData);
			return Messages.Count == 0;
		}

		public bool PerformSpecialSuvorovCheck(PU6DTO pu6)
		{
			var studiesPeriods = context.SchoolYearDB.GetStudiesPeriodsWithFactEndDate(pu6);
			var studiesPeriodsForSuvorov = context.SchoolYearDB.GetStudiesPeriodsForSuvorov(pu6);
			// Passes at once only when both lists are empty. If just one list is empty, every
			// period checked against it is reported unless the 1 January exception applies.
			if (studiesPeriods.Count <= 0 && studiesPeriodsForSuvorov.Count <= 0)
			{
				return true;
			}
		    studiesPeriods = studiesPeriods.Select(a => new Period(a.DateFrom, a.DateTo.DayOfWeek == DayOfWeek.Sunday ? a.DateTo.AddDays(-1) : a.DateTo)).ToList();
		    studiesPeriodsForSuvorov = studiesPeriodsForSuvorov.Select(a => new Period(a.DateFrom, a.DateTo.DayOfWeek == DayOfWeek.Sunday ? a.DateTo.AddDays(-1) : a.DateTo)).ToList();

			var checkData = pu6.ActivityPeriods.Select(p => new Period(p.DateFrom, p.DateTo)).ToList();
			CheckActivityPeriodsForSuvorov(pu6, studiesPeriods, studiesPeriodsForSuvorov, checkData);

		    return Messages.Count == 0;
		}

		/// <summary>
		/// Example: a period from 1 June to 31 August 2016 is split in two. 1 June to 9 July is
		/// checked against studiesPeriods, and 10 July to 31 August against
		/// studiesPeriodsForSuvorov. Any messages then show the split dates.
		/// </summary>
		private void CheckActivityPeriodsForSuvorov(PU6DTO pu6, List<Period> studiesPeriods, List<Period> studiesPeriodsForSuvorov, List<Period> pu6Periods)
		{
			foreach (var ap in pu6Periods)
			{
				if(ap.DateTo < new DateTime(2016, 7, 10))
					CheckAP(pu6,studiesPeriods, ap);
				if (ap.DateFrom >= new DateTime(2016, 7, 10))
					CheckAP(pu6, studiesPeriodsForSuvorov, ap);
				// период начался до 10 июля 2016, а закончился после - то разбиваем его на 2 и проверяем по разным приказам
				if (ap.DateFrom < new DateTime(2016, 7, 10) && ap.DateTo >= new DateTime(2016, 7, 10))
				{
					var ap1 = new Period(ap.DateFrom, new DateTime(2016, 7, 09));
					var ap2 = new Period(new DateTime(2016, 7, 10), ap.DateTo);
					CheckAP(pu6, studiesPeriods, ap1);
					CheckAP(pu6, studiesPeriodsForSuvorov, ap2);
				}
			}
		}

		/// <summary>
		/// Applies the same test as CheckActivityPeriods to a single period, using a flag instead
		/// of continue to suppress the 1 January case.
		/// </summary>
		private void CheckAP(PU6DTO pu6, List<Period> periodList, Period ap)
		{
			var check = true;
			if (!periodList.Any(sp => sp.Contains(ap.DateFrom)))
			{
				if (ap.DateFrom.Month == 1)
				{
					if (ap.DateFrom.Day == 1)
					{
						// Плавающий Новый год (230-р)
						var previousForms = context.PU6DB.GetPU6Forms(pu6.EnsuranceNum, pu6.PayerId, pu6.Year - 1)
							.Where(f => f.ActivityTypeCode == pu6.ActivityTypeCode);
						if (
							previousForms.Where(
								prevYearForm =>
									prevYearForm.ActivityPeriods.Any(
										a => a.DateTo.Month == 12 && a.DateTo.Day == 31))
								.Any())
						{
							check = false;
						}
					}
				}
				if (check)
					Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.SchoolYear_124002.Text,
						  ap.DateFrom.ToShortDateString(), ap.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.SpecialMark),
							  ValidationMessages.SchoolYear_124002.Code, pu6.Payer, pu6));
			}
		}

		private void CheckActivityPeriods(PU6DTO pu6, List<Period> studiesPeriods, IEnumerable<Period> pu6Periods)
		{
			foreach (var ap in pu6Periods)
			{
				// Only the start date must fall inside a study period; the end date is not
				// checked.
				if (!studiesPeriods.Any(sp => sp.Contains(ap.DateFrom)))
				{
					if (ap.DateFrom.Month == 1)
					{
						if (ap.DateFrom.Day == 1)
						{
							// Плавающий Новый год (230-р)
							var previousForms = context.PU6DB.GetPU6Forms(pu6.EnsuranceNum, pu6.PayerId, pu6.Year - 1)
								?.Where(f => f.ActivityTypeCode == pu6.ActivityTypeCode);
							// A period starting on 1 January is not reported when some
							// previous-year form with the same activity type has a period ending
							// on 31 December.
							if (
								previousForms != null && previousForms.Where(
									prevYearForm =>
										prevYearForm.ActivityPeriods.Any(
											a => a.DateTo.Month == 12 && a.DateTo.Day == 31))
									.Any())
							{
								continue;
							}
						}
					}
					Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.SchoolYear_124002.Text,
						ap.DateFrom.ToShortDateString(), ap.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.SpecialMark),
							ValidationMessages.SchoolYear_124002.Code, pu6.Payer, pu6));
				}
			}
		}
	}
}
