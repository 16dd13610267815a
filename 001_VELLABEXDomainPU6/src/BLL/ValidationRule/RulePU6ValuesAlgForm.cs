/*
 * Checks a PU-6 record's monthly contribution rows against its declared totals, counts and
 * quarter, and records each problem as a RuleMessage instead of throwing. Check creates a new
 * Messages list and returns true at once when IsVELLABEX is false. Otherwise it runs
 * CheckMonthContributions, which checks the tariff for each month, and then the sum, row-count,
 * period-count, month-uniqueness, rejection-emptiness and month-range checks, all adding to the
 * same list. The result is true only when no message was added. CheckMonthContributions writes
 * into Messages, so it needs Check to have created the list first.
 */
using System;
using System.Collections.Generic;
using System.Text;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка расчётов по итоговым данным
    /// <remarks>Работает только для СПВ</remarks>
    /// </summary>
    public class RulePU6ValuesAlgForm : IRulePU6, IRulePU6Base
    {
        #region Реализация IRulePU6

        /// <summary>
        /// Результат работы правила
        /// </summary>
        public List<RuleMessage> Messages { get; set; }

        /// <summary>
        /// Признак важного правила
        /// </summary>
        public bool Important { get; set; }

        /// <summary>
        /// Конструктор правила
        /// </summary>
        public RulePU6ValuesAlgForm()
        {
            // Messages is left unset here, and each Check call creates it.
            this.Important = false;
        }

        /// <summary>
        /// Проверить правило на корректность
        /// </summary>
        /// <param name="context">Контекст проверки ПУ-6</param>
        /// <param name="pu6">ПУ-6, для которой производится проверка</param>
        /// <returns></returns>
        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            // Converts the full context to its base interface and delegates, so both overloads
            // share one body.
            return Check(context.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase context, PU6DTO pu6)
        {
            // A fresh list on every call keeps messages from an earlier record from carrying over,
            // and the early return below still leaves an empty list.
            this.Messages = new List<RuleMessage>();

            if (!pu6.IsVELLABEX)
                return true;

            #region Проверяем помесячные суммы по расчёту

            // This runs first, so tariff mismatches for single months come before the total-sum
            // messages in Messages.
            CheckMonthContributions(context, pu6);
            #endregion

            #region Проверяем суммы по расчёту (кроме ПУ-6 только с денежной начислениям \ без НП)

            // Totals are compared only when IsDebtRepayments is false.
            if (!pu6.IsDebtRepayments)
            {
                // The sums start as the null marker, so with no monthly rows a declared total
                // matches only if it also holds the null marker.
                var paymentSum = BaseDTO.Decimal_NullValue;
                var contributionSum = BaseDTO.Decimal_NullValue;
                if (pu6.Contributions != null && pu6.Contributions.Count > 0)
                {
                    // The sums switch to zero only when rows exist and then accumulate, e.g.
                    // payments 100.00 and 250.50 give 350.50, which must equal pu6.PaymentSum
                    // exactly.
                    paymentSum = 0;
                    contributionSum = 0;
                    // Перебираем помесячные значения
                    foreach (var contributionDTO in pu6.Contributions)
                    {
                        paymentSum += contributionDTO.PaymentSum;
                        contributionSum += contributionDTO.ContributionSum;
                    }
                }

                //Начисления
                if (pu6.PaymentSum != paymentSum)
                {
                    // The message arguments are the declared total, the computed total, then year
                    // and quarter.
                    var message = String.Format(ValidationMessages.VM_28_106001.Text, pu6.PaymentSum, paymentSum, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106001.Code, pu6.Payer, pu6));
                }
                //Страховые взносы
                if (pu6.ContributionSum != contributionSum)
                {
                    var message = String.Format(ValidationMessages.VM_28_106003.Text, pu6.ContributionSum, contributionSum, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106003.Code, pu6.Payer, pu6));
                }
            }
            #endregion


            #region Для всех ПУ-6 кроме ПУ-6 аннулирования проверяем минимальное и максимальное количество перечислений по расчёту

            if (pu6.PU6Type != PU6Type.Rejection)
            {
                // This fails when the row list is null, when ContributionCount differs from the
                // real number of rows, or when the count is outside 0..12, so a count of 0 with an
                // empty list passes.
                if (pu6.Contributions == null || pu6.ContributionCount != pu6.Contributions.Count ||
                    pu6.ContributionCount < 0 || pu6.ContributionCount > 12)
                {
                    var message = String.Format(ValidationMessages.VM_28_106004.Text, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106004.Code, pu6.Payer, pu6));
                }
            }

            #endregion

            #region Проверяем минимальное и максимальное количество сроков деятельности

            // This applies to every record type, rejections included, and it reads ActivityPeriods
            // directly, so that list is expected to be non-null. The declared count must match the
            // list and lie in 1..180.
            if (pu6.ActivityPeriodCount != pu6.ActivityPeriods.Count ||
                pu6.ActivityPeriodCount < 1 || pu6.ActivityPeriodCount > 180)
            {
                var message = String.Format(ValidationMessages.VM_28_106005.Text, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106005.Code, pu6.Payer, pu6));
            }

            #endregion

            #region Для всех ПУ-6 кроме ПУ-6 аннулирования проверяем уникальность месяцев в помесячных расчётах

            if (pu6.PU6Type != PU6Type.Rejection)
            {
                // A null row list counts as valid here, because the row-count check above already
                // reports it.
                if (!IsRule10Valid(pu6.Contributions))
                {
                    var message = String.Format(ValidationMessages.VM_28_106006.Text, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106006.Code, pu6.Payer, pu6));
                }
            }

            #endregion

            #region Проверяем, что для ПУ-6 аннулирования заполнены только поля ГруппаКонтейнер, Документ и РегистрационныйНомерЛица

            // For rejection records, PaymentSum, ContributionSum and Contribution must all hold
            // the null marker, and any filled one is reported.
            if (pu6.PU6Type == PU6Type.Rejection &&
                (!BaseDTO.IsNullValue(pu6.PaymentSum) ||
                !BaseDTO.IsNullValue(pu6.ContributionSum) ||
                !BaseDTO.IsNullValue(pu6.Contribution)))
            {
                var message = String.Format(ValidationMessages.VM_28_106007.Text, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106007.Code, pu6.Payer, pu6));
            }

            #endregion

            #region Для всех ПУ-6 кроме ПУ-6 аннулирования проверяем, что в помесячных расчётах месяц не превышает периода ПУ-6

            string outMonth;
            // outMonth means something only when IsRule13Valid returns false, and it then holds
            // the months that are out of range, joined by commas.
            if (pu6.PU6Type != PU6Type.Rejection && !IsRule13Valid(pu6, out outMonth))
            {
                var message = String.Format(ValidationMessages.VM_28_106008.Text, outMonth, pu6.Quarter, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106008.Code, pu6.Payer, pu6));
            }

            #endregion

            return (Messages.Count == 0);
        }
        #endregion

        #region Вспомогательные функции

        /// <summary>
        /// Проверка за полученный период помесячных расчётов, которые связаны с ПУ-6
        /// </summary>
        /// <returns></returns>
        public void CheckMonthContributions(IPU6ValidationContextBase context, PU6DTO pu6)
        {
            if (pu6.Contributions != null && pu6.Contributions.Count > 0)
            {
                // Перебираем помесячные значения
                foreach (var contributionDTO in pu6.Contributions)
                {
                    // The expected contribution is Tariff percent of the payment, rounded to 2
                    // decimals with halves away from zero, e.g. Tariff 22 and PaymentSum 1234.57
                    // give 271.6054, rounded to 271.61, which must equal ContributionSum exactly.
                    var tariff = Math.Round(pu6.Tariff * contributionDTO.PaymentSum / 100, 2, MidpointRounding.AwayFromZero);

                    if (tariff != contributionDTO.ContributionSum)
                    {
                        // One message is added per mismatching month, with arguments year,
                        // quarter, stored sum and expected sum.
                        var message = String.Format(ValidationMessages.VM_28_106002.Text, pu6.Year, pu6.Quarter, contributionDTO.ContributionSum, tariff);
                        Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_28_106002.Code, pu6.Payer, pu6));
                    }
                }
            }
        }

        /// <summary>
        /// Проверка правила 10
        /// Для всех ПУ-6 кроме ПУ-6 аннулирования проверяем уникальность месяцев в помесячных расчётах
        /// </summary>
        /// <returns>Признак корректности</returns>
        private static bool IsRule10Valid(IEnumerable<ContributionDTO> list)
        {
            // A missing list has no duplicates to find.
            if (list == null)
                return true;

            var listMonth = new List<int>();
            foreach (var contributionDTO in list)
            {
                // This returns at the first repeated month, e.g. months 1, 2, 1 fail on the third
                // row.
                if (listMonth.Contains(contributionDTO.Month))
                    return false;
                listMonth.Add(contributionDTO.Month);
            }

            return true;
        }

        /// <summary>
        /// Проверка правила 13
        /// Для всех ПУ-6 кроме ПУ-6 аннулирования проверяем, что в помесячных расчётах месяц не превышает периода ПУ-6
        /// </summary>
        /// <returns>Признак корректности</returns>
        private static bool IsRule13Valid(PU6DTO pu6, out string outMonth)
        {
            outMonth = null;
            var result = true;

            // This is the last month of the quarter, e.g. quarter 2 gives 6, so a row for month 7
            // or later fails.
            var maxMonth = pu6.Quarter * 3;

            if (pu6.Contributions != null)
            {
                var strBldr = new StringBuilder();
                foreach (var contributionDTO in pu6.Contributions)
                {
                    if (contributionDTO.Month > maxMonth)
                    {
                        // Each month over the bound is added with a trailing comma, e.g. months 5
                        // and 8 in quarter 1 build "5,8,".
                        strBldr.Append(String.Format("{0},", contributionDTO.Month));
                        result = false;
                    }
                }
                // Формируем сообщения для вывода
                if (!result)
                {
                    // This drops the final comma to give "5,8". result is false only after at
                    // least one append, so the buffer is never empty here.
                    strBldr = strBldr.Remove(strBldr.Length - 1, 1);
                    outMonth = strBldr.ToString();
                }
            }

            return result;
        }

        #endregion
    }
}
