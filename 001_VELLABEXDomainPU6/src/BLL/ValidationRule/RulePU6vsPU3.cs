/*
 * Compares a PU6 form's activity periods with the person's PU3 forms for the same payer and year,
 * for two PU3 activity types. Each crossing pair of periods is reported, and the months they share
 * are recorded. Check clears both lists and skips forms without a person, debt repayments,
 * rejections, and forms of the current year unless recontrol is on. It then runs
 * PeriodsControlCommon once per PU3 type and hands the month items to the context.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;
using VELLABEX.Domain.PU6.DTO.PU3Form;
using VELLABEX.Domain.PU6.BLL.ValidationRule.RulesPU6vsPU3;


namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
    /// <summary>
    /// Класс реализует проверку 126 ПУ-6vsПУ-3
    /// </summary>
    public class RulePU6vsPU3 : IRulePU6 {
        public List<RuleMessage> Messages { get; set; }
        public List<ItemDataFromPU6vsPU3Rule> DataPU6vsPU3 { get; set; }
        public bool Important { get; set; }

        public RulePU6vsPU3() {
            Messages = new List<RuleMessage>();
            DataPU6vsPU3 = new List<ItemDataFromPU6vsPU3Rule>();
            Important = false;
        }



        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6) {
            // Both lists live on the instance and are cleared here, so results from a previous
            // form do not carry over.
            Messages.Clear();
            DataPU6vsPU3.Clear();

            if (pu6.Person == null)
                return true;

            // The current year comes from the context settings; forms of that year pass unchecked
            // unless the static IsCheckFromRecontrol flag is set.
            if (!PU6Validator.IsCheckFromRecontrol && pu6.Year == validationContext.Settings.GetCurrentDate().Year)
                return true;

            if (pu6.IsDebtRepayments || pu6.PU6Type == PU6Type.Rejection)
                return true;

            var activityPeriods = validationContext.PU3DB.GetPU3Forms(pu6.Person, pu6.PayerId);


            PU3ControlChildren(pu6, activityPeriods);
            PU3ControlPosobie(pu6, activityPeriods);


            validationContext.DataPU6vsPU3Rule.AddItemData(DataPU6vsPU3);
            return Messages.Count == 0;
        }

        private void PU3ControlChildren(PU6DTO pu6, List<PU3Form> pu3Forms) {
            PeriodsControlCommon(pu6, pu3Forms, PU3ActivityTypeCodes.ДЕТИ, ValidationMessages.PU3_126003);
        }

        private void PU3ControlPosobie(PU6DTO pu6, List<PU3Form> pu3Forms) {
            PeriodsControlCommon(pu6, pu3Forms, PU3ActivityTypeCodes.ПОСОБИЕ, ValidationMessages.PU3_126005);
        }

        private void PeriodsControlCommon(PU6DTO pu6, List<PU3Form> pu3Forms, PU3ActivityTypeCodes pu3ActivityTypeCode, ValidationMessage validationMessage) {
            var pu6MonthsIntersection = new List<int>();

            // Forms whose activity code is in the exclusive list are not compared at all.
            if (RulePU6vsPU3Settings.Pu6vsPu3ExclusiveActivityTypes.Contains(pu6.ActivityTypeCode)) {
                return;
            }

            var pu3Periods = new List<Period>();
            foreach (var pu3Form in pu3Forms.Where(pu3 => pu3.Year == pu6.Year)) {
                foreach (var pu3FormActivityPeriod in pu3Form.ActivityPeriods.Where(a => a.PU3ActivityTypeCode == pu3ActivityTypeCode)) {
                    pu3Periods.Add(new Period(pu3FormActivityPeriod.DateFrom, pu3FormActivityPeriod.DateTo));
                }
            }

            foreach (var pu6Period in pu6.ActivityPeriods.Select(ap => new Period(ap.DateFrom, ap.DateTo))) {
                foreach (var pu3Period in pu3Periods) {
                    if (pu6Period.IsCross(pu3Period)) {
                        var pu6Months = pu6Period.MonthsListInPeriod();
                        var pu3PeriodMonths = pu3Period.MonthsListInPeriod();
                        // The cross join keeps the months found in both periods; for example, PU6
                        // months 1-3 and PU3 months 3-5 give 3. Each crossing pair also adds its
                        // own message.
                        pu6MonthsIntersection.AddRange(pu6Months.SelectMany(pu6Month => pu3PeriodMonths, (pu6Month, pu3Month) => new { pu6Month, pu3Month }).Where(a => a.pu6Month == a.pu3Month).Select(a => a.pu6Month));
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(validationMessage.Text, pu6Period.DateFrom.ToShortDateString(), pu6Period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter,
                                pu3Period.DateFrom.ToShortDateString(), pu3Period.DateTo.ToShortDateString()),
                            validationMessage.Code,
                            pu6.Payer, pu6));
                    }
                }
            }
            // Duplicates are removed and the months sorted, so each month yields one data item in
            // ascending order.
            pu6MonthsIntersection = pu6MonthsIntersection.Distinct().OrderBy(m => m).ToList();
            if (pu6MonthsIntersection.Count > 0) {
                // The PU3 type is taken from the first PU3 form of that year, and all amounts are
                // passed as zero.
                var pu3Type = pu3Forms.Where(pu3 => pu3.Year == pu6.Year).Select(c => c.PU3Type).FirstOrDefault();
                foreach (var m in pu6MonthsIntersection) {
                    DataPU6vsPU3.Add(new ItemDataFromPU6vsPU3Rule(pu6.PUPId, validationMessage.Code, pu6.Year,
                        pu6.PayerId, pu6.PU6Type, decimal.Zero, m, pu3Type, decimal.Zero, decimal.Zero));
                }
            }
        }
    }
}
