/*
 * Checks that each month of a PU6 form's activity periods that has no full contribution row is
 * unpaid for fewer than ten days. Check filters out the forms the rule does not apply to, and
 * DoCheck tests the form's own periods. When that fails outside client validation, DoCheck finds
 * the same person's form under the previous payer. If the two forms join without a gap, it tests
 * the merged periods and contributions again. The context saved by Check is shared by every later
 * step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU610Days : IRulePU6
    {
        /// <summary>
        /// Set on each Check and read by DoCheck, PeriodsValid and GetPrevPU6OfPrevPayer, so those
        /// need Check to have run on this instance first.
        /// </summary>
        private PU6ValidationContext context;

        public List<RuleMessage> Messages { get; set; }

        public bool Important { get; set; }

        public RulePU610Days()
        {
            Important = false;
        }

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages = new List<RuleMessage>();
            context = validationContext;

            // A form without a contribution list passes.
            if (pu6.Contributions == null)
            {
                return true;
            }

            // All is true on an empty list, so a form with no contribution rows passes here too;
            // one zero sum or payment sends the form on to the later checks.
            if (pu6.Contributions.All(a => (a.ContributionSum != 0)))
            {
                if (pu6.Contributions.All(a => (a.PaymentSum != 0)))
                {
                    //если всё заполнено, то не должна быть ошибка
                    return true;
                }
            }

            if (pu6.PU6Type == PU6Type.Rejection)
            {
                return true;
            }

            if (pu6.ActivityPeriodCount == 0)
            {
                return true;
            }

            if (pu6.ActivityPeriods == null)
            {
                return true;
            }

            // These activity type codes are exempt from the rule.
            if (pu6.ActivityTypeCode == "ЛЕТСОСТ144" || pu6.ActivityTypeCode == "ЛЕТСОСТ240"
                || pu6.ActivityTypeCode == "ЛЕТИСПЫТ" || pu6.ActivityTypeCode == "ИНСПЕКТИР"
                || pu6.ActivityTypeCode == "ИТСИСП120" || pu6.ActivityTypeCode == "ИТСВЕР60"
                || pu6.ActivityTypeCode == "ИТСИСП50" || pu6.ActivityTypeCode == "ИТСВЕР25"
                || pu6.ActivityTypeCode == "БОРТОПЕР20" || pu6.ActivityTypeCode == "БОРТОПЕР12" 
                || pu6.ActivityTypeCode == "БОРТПРОВ")
            {
                return true;
            }

            // One message with the form's year and quarter is added when the periods fail, even
            // after any merge with the previous payer's form.
            if (!DoCheck(pu6))
            {
                Messages.Add( 
                    new RuleMessage(RuleMessageType.Other, 
                        string.Format(ValidationMessages.VM_25_105008.Text, pu6.Year, pu6.Quarter),
                        ValidationMessages.VM_25_105008.Code, pu6.Payer, pu6));
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// If no earlier form is found under the previous payer, the first failing result stands.
        /// </summary>
        private bool DoCheck(PU6DTO pu6)
        {
            bool periodsValid = PeriodsValid(pu6.Payer,
                                             pu6.ActivityPeriods.Select(
                                                 a => new Period(a.DateFrom, a.DateTo)), pu6.Contributions);

            if (!periodsValid)
            {
                if (context.ValidationLocation == ValidationLocation.CLIENT
                    || context.ValidationLocation == ValidationLocation.CLIENTDENO)
                {
                    //всё что не сходится при клиентской проверке - верно
                    return true;
                }

                PU6DTO prevPU6 = GetPrevPU6OfPrevPayer(pu6);

                if (prevPU6 != null)
                {
                    List<Period> combinedPeriods = null;
                    List<ContributionDTO> combinedContributions = null;

                    // A gap between the two forms fails the form without merging.
                    if (FormsHasHole(pu6, prevPU6))
                    {
                        return false;
                    }

                    CombinePeriodsAndContributions(pu6, prevPU6, out combinedPeriods, out combinedContributions);

                    periodsValid = PeriodsValid(pu6.Payer, combinedPeriods, combinedContributions);
                }
            }

            return periodsValid;
        }

        /// <summary>
        /// The forms count as joined only when the previous form's latest end date plus one day
        /// equals this form's earliest start; e.g. an end on 31 March and a start on 1 April leave
        /// no hole, while a start on 2 April, or any overlap, is a hole.
        /// </summary>
        private bool FormsHasHole(PU6DTO pu6, PU6DTO prevPU6)
        {
            DateTime prevRightDate = prevPU6.ActivityPeriods.Max(p => new Range<DateTime>(p.DateTo).EndDate);
            DateTime leftDate = pu6.ActivityPeriods.Min(p => new Range<DateTime>(p.DateFrom).StartDate);

            if (prevRightDate.AddDays(1) == leftDate)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Walks each period month by month by month number. The first month starts at the period's
        /// start day and the last ends at its end day, and the months between run from 1 to 31. A
        /// month is paid only if the row with that month number has nonzero contribution and
        /// payment sums.
        /// </summary>
        public bool PeriodsValid(VELLABEXPayerDTO payer, IEnumerable<Period> periods, List<ContributionDTO> contributions)
        {
            foreach (Period period in periods)
            {
                int firstMonthId = period.DateFrom.Month;
                int lastMonthId = period.DateTo.Month;

                for (int monthId = firstMonthId; monthId <= lastMonthId; monthId++)
                {
                    int firstDayOfMonth, lastDayOfMonth;

                    if (monthId == firstMonthId)
                    {
                        firstDayOfMonth = period.DateFrom.Day;
                    }
                    else
                    {
                        firstDayOfMonth = 1;
                    }

                    if (monthId == lastMonthId)
                    {
                        lastDayOfMonth = period.DateTo.Day;
                    }
                    else
                    {
                        lastDayOfMonth = 31;
                    }

                    bool contribsExists = true;
                    ContributionDTO contribution = contributions.Find(c => c.Month == monthId);

                    if (contribution == null)
                    {
                        contribsExists = false;
                    }

                    else if (contribution.ContributionSum == 0 || contribution.PaymentSum == 0)
                    {
                        contribsExists = false;
                    }

                    if (contribsExists == false)
                    {
                        // Ten or more unpaid days fail; e.g. days 1 to 15 give 14 and fail, while
                        // days 22 to 31 give 9 and go on.
                        if ((lastDayOfMonth - firstDayOfMonth) >= 10)
                        {
                            return false;
                        }
                        // At client locations the first short unpaid span returns valid for the
                        // whole call and skips any later months and periods.
                        if (context.ValidationLocation == ValidationLocation.CLIENT
                            || context.ValidationLocation == ValidationLocation.CLIENTDENO)
                        {
                            return true;
                        }
                        // Without a payer, the date compared falls back to 1 January 1900.
                        DateTime goaRegDate = new DateTime(1900, 1, 1);
                        if (payer != null)
                        {
                            goaRegDate = payer.GosRegDate;
                        }

                        // A short unpaid span that starts mid-month passes only if the period
                        // starts on the payer's GosRegDate; a span starting on day 1, such as the
                        // end of a period, passes.
                        if (firstDayOfMonth != 1 && goaRegDate != period.DateFrom)
                        {
                            return false;
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Both forms' periods go through PeriodsCombiner.Combine together, and their contributions
        /// through PU6Helper.CombineContributions.
        /// </summary>
        private void CombinePeriodsAndContributions(PU6DTO pu6, PU6DTO prevPU6, out List<Period> combinedPeriods,
                                                    out List<ContributionDTO> combinedContributions)
        {
            var allPeriods = new List<ActivityPeriodDTO>(pu6.ActivityPeriods);
            allPeriods.AddRange(prevPU6.ActivityPeriods);

            combinedPeriods = PeriodsCombiner.Combine(allPeriods.Select(p => new Period(p.DateFrom, p.DateTo)));
            combinedContributions = PU6Helper.CombineContributions(pu6.Contributions, prevPU6.Contributions);
        }

        /// <summary>
        /// Returns null if the person has no previous payer. Otherwise it builds a probe form that
        /// copies this form's identifying fields but carries the previous payer and its id, and
        /// asks the PU6 database for the matching earlier form.
        /// </summary>
        private PU6DTO GetPrevPU6OfPrevPayer(PU6DTO pu6)
        {
            VELLABEXPayerDTO prevPayer = context.PayerDB.GetPreviousPayer(pu6.Payer, pu6.Person);
            if (prevPayer == null)
            {
                return null;
            }

            PU6DTO tmpPU6 = new PU6DTO()
            {
                PayerId = prevPayer.PayerId,
                EnsuranceNum = pu6.EnsuranceNum,
                Year = pu6.Year,
                Quarter = pu6.Quarter,
                ActivityTypeCode = pu6.ActivityTypeCode,
                Tariff = pu6.Tariff,
                SpecialMark1 = pu6.SpecialMark1,
                SpecialMark2 = pu6.SpecialMark2,
                ProfessionCode = pu6.ProfessionCode,
                ProfessionSubCode = pu6.ProfessionSubCode,
                ProfessionDetailCode = pu6.ProfessionDetailCode,
                ComplexDoctorCode = pu6.ComplexDoctorCode,
                IsOKRB = pu6.IsOKRB,
                PU6Type = pu6.PU6Type,
                Payer = prevPayer
            };

            return context.PU6DB.GetPrevPU6(tmpPU6);
        }
    }
}
