/*
 * Cross-checks a PU6 form's activity periods against the PU2 periods stored for the same insurance
 * number and payer. Check skips rejection forms and debt repayment forms, loads the PU2 periods,
 * and then applies two independent checks. CanCombinePeriods flags code 115002, and IsRule1Valid
 * flags code 115001 with the first uncovered period. Both checks read form periods built by
 * GetPeriods, and the result is true only when neither check added a message.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    using System.Collections.Generic;
    using System.Globalization;
    using DTO;
    using Helpers;
    using VELLABEX.Domain.Base;
    using System;
    using System.Linq;

    public class RulePU6PU2 : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6PU2()
        {
            Important = false;
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6Form)
        {
            // Messages is only created here, so it is null until the first Check call; each call
            // starts with a fresh list.
            Messages = new List<RuleMessage>();
            // Для форм отказов проверки в ФП означают механизмы, которые в общем случае не отработают
            // Поэтому пропускаем проверку
            if (pu6Form.PU6Type == PU6Type.Rejection)
                return true;

            if (pu6Form.IsDebtRepayments)
            {
                return true;
            }

            var pu2Periods = new List<Period>();
            try
            {
                pu2Periods = context.PU2Db.GetPU2(pu6Form.EnsuranceNum, pu6Form.PayerId);
            }
            catch (Exception exception)
            {
                // A lookup failure is logged with the payer and insurance number and then
                // rethrown, so the rule returns no result in that case.
                context.Log?.Error(string.Format("payerId={0}, ensuranceNum={1}", pu6Form.PayerId, pu6Form.EnsuranceNum), exception);
                throw;
            }
            // With no PU2 periods this finds nothing to group and adds no message; IsRule1Valid
            // still reports that case.
            if (CanCombinePeriods(pu2Periods, GetPeriods(pu6Form)))
            {
                Messages.Add(new RuleMessage(RuleMessageType.PU2,
                    string.Format(ValidationMessages.pu2_115002.Text, pu6Form.Year, pu6Form.Quarter),
                    ValidationMessages.pu2_115002.Code, pu6Form.Payer, pu6Form));
            }
            Period incorrectPU6Period;
            if (IsRule1Valid(pu2Periods, pu6Form, out incorrectPU6Period) == false)
            {
                // incorrectPU6Period is null when there are no PU2 periods at all, so the message
                // shows the null date value for both ends.
                Messages.Add(new RuleMessage(RuleMessageType.PU2,
                    string.Format(ValidationMessages.pu2_115001.Text,
                        Formatters.FormatDateToString(incorrectPU6Period == null ? BaseDTO.DateTime_NullValue : incorrectPU6Period.DateFrom),
                        Formatters.FormatDateToString(incorrectPU6Period == null ? BaseDTO.DateTime_NullValue : incorrectPU6Period.DateTo),
                        pu6Form.Year, pu6Form.Quarter),
                    ValidationMessages.pu2_115001.Code, pu6Form.Payer, pu6Form));
            }
            return Messages.Count == 0;
        }

        /// <summary>
        /// Every form period must lie inside at least one PU2 period, and the first one that does
        /// not is returned through incorrectPU6Period. An empty PU2 list fails at once, while an
        /// empty form period list passes when PU2 periods exist.
        /// </summary>
        private static bool IsRule1Valid(ICollection<Period> pu2Periods, PU6DTO pu6Form, out Period incorrectPU6Period)
        {
            var pu6Periods = GetPeriods(pu6Form);
            incorrectPU6Period = null;
            if (pu2Periods.Count <= 0)
                return false;

            foreach (var pu6Period in pu6Periods)
            {
                bool hasPeriod = false;
                foreach (var pu2Period in pu2Periods)
                {
                    if (pu2Period.Contains(pu6Period))
                    {
                        hasPeriod = true;
                        break;
                    }
                }
                if (hasPeriod == false)
                {
                    incorrectPU6Period = pu6Period;
                    return false;
                }
            }

            return true;
        }

        // Метод пытаемся объединить периоды действия пу6 с периодами действия из пу2 и объединить их по двум направлениям одновременно
        // Например, есть период из д.у. с 1 января по 15 января и с 16 января по 15 февраля
        // И есть период из пу6 с 10 января по 18 февраля
        // Тогда объединить эти периоды невозможно. Но при объединении д.у. получается период с 1 января по 15 февраля
        // Это и является ошибкой
        private static bool CanCombinePeriods(IEnumerable<Period> pu2Periods, List<Period> pu6Periods)
        {
            // Dictionary<key, значение>, где key = 'начало_действия конец_действия периода из д.у.'
            var dict = new Dictionary<string, List<Period>>();
            // Each form period is filed under every PU2 period that contains it, so one form
            // period can appear in several groups.
            foreach (var pu2Period in pu2Periods)
            {
                foreach (var pu6Period in pu6Periods)
                {
                    // если производственный период (из пу6) содержится в периоде д.у.
                    if (pu2Period.Contains(pu6Period))
                    {
                        // Groups are keyed by the PU2 period's start and end, joined as
                        // invariant-culture strings.
                        if (dict.ContainsKey(GetKeyForPU6MapToPU2(pu2Period)))
                            dict[GetKeyForPU6MapToPU2(pu2Period)].Add(pu6Period);
                        else
                        {
                            var fiz = new List<Period> { pu6Period };
                            dict.Add(GetKeyForPU6MapToPU2(pu2Period), fiz);
                        }
                    }
                }
            }

            // A group counts as an error when PeriodsCombiner.Combine returns a different number
            // of periods than it was given; the first such group ends the search with true.
            foreach (var dictPair in dict)
            {
                var pu6period = dictPair.Value;
                var combinedPeriods = PeriodsCombiner.Combine(pu6period);
                if (pu6period.Count != combinedPeriods.Count)
                    return true;
            }

            return false;
        }

        private static string GetKeyForPU6MapToPU2(Period period)
        {
            return period.DateFrom.ToString(CultureInfo.InvariantCulture) + period.DateTo.ToString(CultureInfo.InvariantCulture);
        }

        private static List<Period> GetPeriods(PU6DTO pu6Form)
        {
            var pu6Periods = new List<Period>();
            // ActivityPeriods must not be null; each entry is copied into a plain Period from its
            // start and end dates.
            foreach (var activityPeriodDTO in pu6Form.ActivityPeriods)
            {
                pu6Periods.Add(new Period(activityPeriodDTO.DateFrom, activityPeriodDTO.DateTo));
            }

            return pu6Periods;
        }
    }
}
