/*
 * Compares a person's PU6 forms with the PU3 forms stored for the same payer and reports the
 * months where they disagree. Check picks which forms and months to examine, and ControlPU3 then
 * groups the forms by payer and runs two checks on each group. ControlPU3Payments flags months
 * whose PU6 payment total exceeds the PU3 payment total plus a margin. ControlPU3Illness flags
 * full months inside PU6 activity periods for which a PU3 form reports a positive illness sum.
 * Findings go into Messages and DataPU6vsPU3, and the helpers read the monthsToCheck and
 * newPU6Forms fields, which Check sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;
using VELLABEX.Domain.PU6.BLL.ValidationRule.RulesPU6vsPU3;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6LSZLvsPU3 : IRuleLS
    {
        /// <summary>
        /// Starts as all twelve months; each Check call overwrites it, and GetContributions uses it
        /// to filter PU6 contributions.
        /// </summary>
        private List<int> monthsToCheck = Enumerable.Range(1, 12).ToList();
        /// <summary>
        /// Filled only in the non-recontrol branch of Check; MonthExistsInPU6FormsToAdd reads it,
        /// and that method is only called when IsCheckFromRecontrol is false.
        /// </summary>
        private List<PU6DTO> newPU6Forms;
        /// <summary>
        /// Set by SetValidationContext or Check; SkipMonth reads its Settings for the current date,
        /// so it must be set before SkipMonth is called directly.
        /// </summary>
        private PU6ValidationContext _validationContext;

        public List<RuleMessage> Messages { get; set; }
        /// <summary>
        /// Per-month detail records, cleared at the start of each Check and handed to the context's
        /// DataPU6vsPU3Rule at the end.
        /// </summary>
        public List<ItemDataFromPU6vsPU3Rule> DataPU6vsPU3 { get; set; }
        public bool Important { get; set; }

        public RulePU6LSZLvsPU3()
        {
            Messages = new List<RuleMessage>();
            Important = false;
            DataPU6vsPU3 = new List<ItemDataFromPU6vsPU3Rule>();
        }

        public void SetValidationContext(PU6ValidationContext validationContext)
        {
            _validationContext = validationContext;
        }

        /// <summary>
        /// Returns true when neither check produced a message; both result lists are cleared first
        /// so a previous call's findings are not carried over.
        /// </summary>
        public bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            Messages.Clear();
            DataPU6vsPU3.Clear();

            _validationContext = validationContext;

            // Recontrol checks every distinct year on its own, using the highest quarter among
            // that year's forms; forms for quarters 1 and 3 of one year give pu6Quarter 3.
            if (PU6Validator.IsCheckFromRecontrol)
            {
                monthsToCheck = Enumerable.Range(1, 12).ToList();
                foreach (int y in lszl.OrderBy(f => f.Year).Select(f => f.Year).Distinct())
                {
                    int yLocal = y;
                    LSZL lszlfiltered = lszl.Where(f => f.Year == yLocal).ToLSZLList();
                    int pu6Quarter = lszlfiltered.Max(a => a.Quarter);
                    ControlPU3(validationContext, lszlfiltered, yLocal, pu6Quarter);
                }
            }
            else
            {
                // Only months named in the contributions of new forms are checked; with no new
                // forms the month list is empty and neither check can record a month.
                this.newPU6Forms = lszl.Where(pu6 => pu6.IsNew).ToList();
                monthsToCheck = this.newPU6Forms.SelectMany(e => e.Contributions.Select(c => c.Month)).Distinct().ToList();
                // Forms are limited to the given year and, when new forms exist, to the payer of
                // the first new form; pu6Quarter comes from that first new form, or else from the
                // first remaining form.
                LSZL tempLszl = lszl.Where(f => f.Year == year && (this.newPU6Forms.Count == 0 || f.PayerId == this.newPU6Forms[0].PayerId)).ToLSZLList();
                int pu6Quarter = newPU6Forms.Count > 0 ? newPU6Forms[0].Quarter : tempLszl[0].Quarter;
                ControlPU3(validationContext, tempLszl, year, pu6Quarter);
            }

            // Appended even when empty, so the context always receives this call's result list.
            validationContext.DataPU6vsPU3Rule.AddItemData(DataPU6vsPU3);

            return Messages.Count == 0;
        }

        /// <summary>
        /// A null Person on the first form stops the whole check, and payer groups that have no PU3
        /// forms are skipped.
        /// </summary>
        private void ControlPU3(PU6ValidationContext validationContext, LSZL lszl, int year, int pu6Quarter)
        {
            if (lszl.Count == 0)
            {
                return;
            }
            if (lszl[0].Person == null)
            {
                return;
            }

            foreach (var lszlGroupedByPayerId in lszl.GroupBy(pu6 => pu6.PayerId))
            {
                // The lookup uses the Person and PayerId of the group's first form, so every form
                // in the group is matched against the same PU3 list.
                List<PU3Form> pu3Forms = validationContext.PU3DB.GetPU3Forms(lszlGroupedByPayerId.First().Person, lszlGroupedByPayerId.First().PayerId);

                if (pu3Forms.Count == 0)
                {
                    continue;
                }

                ControlPU3Payments(lszlGroupedByPayerId.ToList(), pu3Forms, pu6Quarter);
                ControlPU3Illness(lszlGroupedByPayerId.ToList(), pu3Forms);
            }
        }

        private void ControlPU3Payments(List<PU6DTO> pu6Forms, List<PU3Form> pu3Forms, int pu6Quarter)
        {
            // Only KKZL_01 and KKZL_02 forms from the same year as the first PU6 form take part in
            // the payment comparison.
            List<PU3Form> pu3To01Forms = pu3Forms.Where(pu3 => (pu3.KKZL == PU3FormKKZL.KKZL_01 || pu3.KKZL == PU3FormKKZL.KKZL_02) && pu3.Year == pu6Forms[0].Year).ToList();
            if (pu3To01Forms.Count == 0)
            {
                return;
            }

            List<ContributionDTO> contributions = GetContributions(pu6Forms);
            var unproved = new List<int>();
            // Months are visited in ascending order, so the message lists them in order; a month
            // covered by a KKZL_03 form, or one SkipMonth rejects, is not compared.
            foreach (int month in contributions.Select(c => c.Month).Distinct().OrderBy(m => m))
            {
                if (HasKKZLForm(pu6Forms, pu3Forms, month))
                {
                    continue;
                }
                if (SkipMonth(pu6Forms[0], pu6Quarter, month, pu3To01Forms, PU6Validator.IsCheckFromRecontrol))
                {
                    continue;
                }

                decimal pu6SumVsNow = CountPU6PaymentSum(contributions, month);
                decimal pu3SumVsNow = CountPU3PaymentSum(pu3To01Forms, month);

                // The margin tolerates small differences: PU6 1000 against PU3 950 with margin 30
                // gives 980 < 1000, so the month is unproved, while margin 50 gives 1000 >= 1000
                // and it passes.
                if (pu3SumVsNow + RulePU6vsPU3Settings.GetMargin(pu6Forms[0].Year, month) >= pu6SumVsNow)
                {
                    continue;
                }

                unproved.Add(month);

                // The record carries the first KKZL_01/02 form and the PU3 illness total for the
                // month alongside both payment totals.
                decimal pu3IllnessSumVsNow = CountPU3IllnessSum(pu3To01Forms, month);

                ItemDataFromPU6vsPU3Rule data = new ItemDataFromPU6vsPU3Rule(
                    pu6Forms[0].PUPId,
                    (long)ValidationMessages.PU3_126001.Code,
                    month,
                    pu6Forms[0],
                    pu3To01Forms[0],
                    pu6SumVsNow,
                    pu3SumVsNow,
                    pu3IllnessSumVsNow);
                DataPU6vsPU3.Add(data);
            }

            // At most one message per payer group, listing all unproved months together with the
            // year.
            if (unproved.Count > 0)
            {
                Messages.Add(new RuleMessage(RuleMessageType.LS, string.Format(ValidationMessages.PU3_126001.Text,
                        pu6Forms[0].Year, Period.GetStringFromMonthList(unproved)), ValidationMessages.PU3_126001.Code, pu6Forms[0].Payer, pu6Forms[0]));
            }
        }

        /// <summary>
        /// True means the month is not checked yet. With the person flag set during recontrol the
        /// month is always checked. A PU3 form for pu6Quarter or a PU3 contribution for the month
        /// forces a check; otherwise the month waits until the reporting period end date has
        /// passed.
        /// </summary>
        public bool SkipMonth(PU6DTO pu6, int pu6Quarter, int month, List<PU3Form> pu3Forms, bool isCheckFromRecontrol)
        {
            int pu6Year = pu6.Year;
            PU6Type type = pu6.PU6Type;

            if (pu6.Person.ЕстьЗаявлениеНоНеВынесеноРешение && isCheckFromRecontrol)
            {
                return false;
            }

            DateTime repPeriodEndDate = new RulePU3Required().PU3RepPeriodEndDate(pu6Year, pu6Quarter);
            int repsCountOnCurrentQuarter = pu3Forms.Count(pu3 => pu3.Quarter == pu6Quarter);

            if (type == PU6Type.PensionAssignment || type == PU6Type.PensionAssignmentDebt)
            {
                // Pension assignment forms skip months in pu6Quarter or later until the period
                // ends: month 5 gives ceil(5/3) = 2, skipped when pu6Quarter is 2, while month 3
                // gives 1 and goes on to the next tests.
                if (_validationContext.Settings.GetCurrentDate() <= repPeriodEndDate &&
                    (Convert.ToInt32(Math.Ceiling((double)month / 3)) >= pu6Quarter))
                {
                    return true;
                }
            }

            if (repsCountOnCurrentQuarter > 0)
            {
                return false;
            }

            // Если по месяцу есть документ на выплату - проверка должна пройти.
            bool pu3FormWithContributionForMonthExists = pu3Forms
                .Select(pu3Form => pu3Form.Contributions.FirstOrDefault(pu3 => pu3.Month == month))
                .Where(pu3contrib => pu3contrib != null)
                .Count() > 0;

            if (pu3FormWithContributionForMonthExists)
            {
                return false;
            }

            if (_validationContext.Settings.GetCurrentDate() <= repPeriodEndDate)
            {
                return true; // На текущую дату отчетность не сдана.
            }

            return false;
        }

        /// <summary>
        /// Keeps only contributions whose month is in monthsToCheck, dropping those with
        /// ContributionSum exactly 0.01 whose month starts before the cut-off date in the
        /// condition; the month filter ignores the contribution's year.
        /// </summary>
        private List<ContributionDTO> GetContributions(List<PU6DTO> pu6Forms)
        {
            var contributions = new List<ContributionDTO>();
            foreach (PU6DTO pu6Form in pu6Forms)
            {
                contributions.AddRange(pu6Form.Contributions
                .Where(e => monthsToCheck.Contains(e.Month)
                && !(new DateTime(e.Year, e.Month, 1) < new DateTime(2016, 7, 1) && e.ContributionSum == 0.01M)));
            }
            return contributions;
        }

        /// <summary>
        /// True when any KKZL_03 form of the same year has a contribution for the month, which
        /// exempts that month from the payment comparison.
        /// </summary>
        private static bool HasKKZLForm(List<PU6DTO> pu6Forms, List<PU3Form> pu3Forms, int month)
        {
            return pu3Forms.Count(pu3 => pu3.KKZL == PU3FormKKZL.KKZL_03 &&
                                         pu3.Year == pu6Forms[0].Year &&
                                         pu3.Contributions
                                             .FirstOrDefault(c => c.Month == month) != null) != 0;
        }

        private static decimal CountPU6PaymentSum(List<ContributionDTO> contributions, int month)
        {
            // Sums over all PU6 forms of the payer group, so several forms for one month add up.
            return contributions.Where(c => c.Month == month).Sum(c => c.PaymentSum);
        }

        /// <summary>
        /// Takes at most the first contribution per form for the month; forms without one add
        /// nothing, and no match gives 0.
        /// </summary>
        private static decimal CountPU3PaymentSum(List<PU3Form> pu3Forms, int month)
        {
            return pu3Forms
                .Select(pu3Form => pu3Form.Contributions.FirstOrDefault(pu3 => pu3.Month == month))
                .Where(pu3Contrib => pu3Contrib != null)
                .Sum(pu3Contrib => pu3Contrib.PaymentSum);
        }

        /// <summary>
        /// Same selection as CountPU3PaymentSum, summing IllnessSum instead of PaymentSum.
        /// </summary>
        private static decimal CountPU3IllnessSum(List<PU3Form> pu3Forms, int month)
        {
            return pu3Forms
                .Select(pu3Form => pu3Form.Contributions.FirstOrDefault(pu3 => pu3.Month == month))
                .Where(pu3Contrib => pu3Contrib != null)
                .Sum(pu3Contrib => pu3Contrib.IllnessSum);
        }

        private void ControlPU3Illness(List<PU6DTO> pu6Forms, List<PU3Form> pu3Forms)
        {
            List<ActivityPeriodDTO> pu6ActivityPeriodsToControlIllness = GetPU6ActivityPeriodsToControlIllness(pu6Forms);
            // Overlapping activity periods from several forms are merged first, so GetFullMonths
            // is applied to the combined periods rather than to each form's own periods.
            List<Period> combinedPU6ActivityPeriodsToControlIllness = PeriodsCombiner.Combine(pu6ActivityPeriodsToControlIllness.Select(ap => new Period(ap.DateFrom, ap.DateTo)).ToList());

            var unproved = new List<int>();
            int pu6Year = pu6Forms[0].Year;
            foreach (Period pu6ActivityPeriod in combinedPU6ActivityPeriodsToControlIllness)
            {
                foreach (int month in pu6ActivityPeriod.GetFullMonths())
                {
                    foreach (PU3Form pu3Form in pu3Forms.Where(pu3 => pu3.Year == pu6Year))
                    {
                        // PU3 forms with any ПОСОБИЕ activity period are left out of the illness
                        // check entirely.
                        if (pu3Form.ActivityPeriods.Any(elt => elt.PU3ActivityTypeCode == PU3ActivityTypeCodes.ПОСОБИЕ))
                        {
                            continue;
                        }

                        PU3FormContribution c = pu3Form.Contributions.FirstOrDefault(a => a.Month == month);
                        if (c == null)
                        {
                            continue;
                        }
                        // Nvl turns a missing illness sum into 0, so only a strictly positive
                        // amount flags the month.
                        if (BaseDTO.Nvl(c.IllnessSum, 0M) <= 0)
                        {
                            continue;
                        }

                        // Recontrol flags every such month; otherwise only months present in a new
                        // PU6 form's contributions are flagged, and a month may be added once for
                        // each matching PU3 form.
                        if (PU6Validator.IsCheckFromRecontrol)
                        {
                            unproved.Add(month);

                            DataPU6vsPU3.Add(
                                new ItemDataFromPU6vsPU3Rule(
                                    pu6Forms[0].PUPId,
                                    (long)ValidationMessages.PU3_126002.Code, pu6Year,
                                    pu6Forms[0].PayerId,
                                    pu6Forms[0].PU6Type,
                                    0,
                                    month,
                                    pu3Form.PU3Type,
                                    c.IllnessSum,
                                    0));
                        }
                        else if (MonthExistsInPU6FormsToAdd(month))
                        {
                            unproved.Add(month);

                            DataPU6vsPU3.Add(
                                new ItemDataFromPU6vsPU3Rule(
                                    pu6Forms[0].PUPId,
                                    (long)ValidationMessages.PU3_126002.Code, pu6Year,
                                    pu6Forms[0].PayerId,
                                    pu6Forms[0].PU6Type,
                                    0,
                                    month,
                                    pu3Form.PU3Type,
                                    c.IllnessSum,
                                    0));
                        }
                    }
                }
            }

            // At most one illness message per payer group, built from the first form's year, payer
            // and the collected months.
            if (unproved.Count > 0)
            {
                Messages.Add(
                    new RuleMessage(
                        RuleMessageType.LS,
                        string.Format(
                            ValidationMessages.PU3_126002.Text,
                            pu6Forms[0].Year,
                            Period.GetStringFromMonthList(unproved)),
                        ValidationMessages.PU3_126002.Code,
                        pu6Forms[0].Payer,
                        pu6Forms[0]));
            }
        }

        /// <summary>
        /// Gives the same answer as a monthsToCheck lookup in the non-recontrol branch, because
        /// monthsToCheck is built from the same contribution months.
        /// </summary>
        private bool MonthExistsInPU6FormsToAdd(int fullMonth)
        {
            return this.newPU6Forms.Exists(f => f.Contributions.Exists(c => c.Month == fullMonth));
        }

        /// <summary>
        /// Forms with null or empty ActivityPeriods, or with an activity type listed in
        /// Pu6vsPu3ExclusiveActivityTypes, contribute no periods.
        /// </summary>
        private static List<ActivityPeriodDTO> GetPU6ActivityPeriodsToControlIllness(List<PU6DTO> pu6Forms)
        {
            var pu6ActivityPeriods = new List<ActivityPeriodDTO>();
            foreach (PU6DTO pu6 in pu6Forms)
            {
                if (pu6.ActivityPeriods != null && pu6.ActivityPeriods.Count > 0
                    && !RulePU6vsPU3Settings.Pu6vsPu3ExclusiveActivityTypes.Contains(pu6.ActivityTypeCode))
                {
                    pu6ActivityPeriods.AddRange(pu6.ActivityPeriods);
                }
            }
            return pu6ActivityPeriods;
        }
    }

    public class LSZLSums
    {
        public decimal SumContributionSum { get; set; }
        public decimal SumContribution { get; set; }
    }
}
