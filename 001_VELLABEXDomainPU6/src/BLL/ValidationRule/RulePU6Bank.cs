/*
 * Checks that a payer's cumulative contributions never exceed the yearly bank figures, first year
 * by year from 2009 and then as a grand total. Check loads contributions per year, adds the
 * correction-pack total to the pack's year, loads yearly bank values, replaces the reporting
 * year's value with the bank at that quarter's end, and carries values forward into missing years.
 * CalculateAvailableBank then gives each year the smallest remaining balance of that year or any
 * later one. A negative value reports the first such year; otherwise CheckTotal compares the
 * latest bank with all current contributions. Figures for the pack's year are also stored in the
 * context's DataPU6BankRule.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VELLABEX.Domain.PU6.DAL;
using System.Globalization;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// 111005 – Неправильный банк по ПУ6
    /// </summary>
    public class RulePU6Bank : IRulePack
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        /// <summary>
        /// Проверяет правило 111005 – Неправильный банк по ПУ6
        /// </summary>
        /// <param name="validationContext">контекст валидации</param>
        /// <param name="pack">проверяемый пакет ПУ6</param>
        /// <returns></returns>
        public bool Check(PU6ValidationContext validationContext, PackDTO pack)
        {
            if (pack.PU6Type == PU6Type.Rejection)
            {
                return true;
            }

            Messages = new List<RuleMessage>();
            // Pension-assignment packs use their own year and quarter as the period; an unknown
            // period fails the check without a message.
            ReportingPeriod rp = validationContext.ReportingPeriods.CurrentRepotingPeriod;
            if (pack.PU6Type == PU6Type.PensionAssignment)
            {
                rp = validationContext.ReportingPeriods.GetReportingPeriod(pack.Year, pack.Quarter);
            }

            if (rp == null)
            {
                return false;
            }

            // The pack's year gets a zero entry if absent so the indexing below cannot miss it.
            Dictionary<int, decimal> pu6PayerContributions = validationContext.PU6DB.GetPU6ContributionsForPayerByYearsWithRewind(pack.PayerId, rp.ReportYear, rp.ReportQuarter);
            PayerPU6FormsProjection proj = validationContext.PayerPU6StateProjection;
            if (!pu6PayerContributions.ContainsKey(pack.Year))
            {
                pu6PayerContributions[pack.Year] = 0;
            }

            // Определяем отчисления по коррекция, добавляем их к текщим за год пенсионного назначения
            decimal corrContribution = proj.packCorrs.Select(c => c.Value).Aggregate(0M, (acc, next) => acc + next.CorrContribution);
            // Only the pack's year is raised, e.g. 500 stored plus corrections of 200 and -50
            // gives 650.
            pu6PayerContributions[pack.Year] = pu6PayerContributions[pack.Year] + corrContribution;

            Dictionary<int, decimal> assuredAssuranceForIDStatusFromASUR = validationContext.ASURBankDb.GetActualBankFromAsurByYears(pack.PayerId);
            // Taken before the reporting year is overwritten below: the value of the highest
            // stored year, or 0 when nothing is stored.
            decimal totalBankTillNow = GetTotalBankTillNow(assuredAssuranceForIDStatusFromASUR);

            DateTime tillDate = GetBankEndDate(rp.ReportYear, rp.ReportQuarter);
            decimal currentBank = validationContext.ASURBankDb.GetActualBankTillDate(pack.PayerId, tillDate);

            // decimal.MinValue from the lookup means no bank up to the quarter end, and the yearly
            // value is kept.
            if (currentBank != decimal.MinValue)
            {
                assuredAssuranceForIDStatusFromASUR[rp.ReportYear] = currentBank;
            }

            // Must run before CalculateAvailableBank and the indexing below, so every year from
            // 2009 to now has a value.
            PopulateBankWithMissedYears(assuredAssuranceForIDStatusFromASUR);

            Dictionary<int, decimal> minAvaialbleBank = CalculateAvailableBank(assuredAssuranceForIDStatusFromASUR, pu6PayerContributions);

            validationContext.DataPU6BankRule.ActualVELLABEXBank = GetBank(assuredAssuranceForIDStatusFromASUR, pack.Year);
            validationContext.DataPU6BankRule.MinAvailableBank = minAvaialbleBank[pack.Year];
            // E.g. bank 1000, contributions 300 and minimum available 400 give 300 used by other
            // years.
            validationContext.DataPU6BankRule.UsedByOtherYears = assuredAssuranceForIDStatusFromASUR[pack.Year] - pu6PayerContributions[pack.Year] - minAvaialbleBank[pack.Year];

            // Проверяем только положительные корректирующие пакеты
            if (corrContribution < 0)
            {
                // The context figures above are already stored even when the checks are skipped.
                return true;
            }

            // Stops at the first year with a negative minimum, so this loop adds at most one
            // message.
            int toCheck = Math.Max(assuredAssuranceForIDStatusFromASUR.Keys.Max(), pu6PayerContributions.Keys.Max());
            int from = Math.Min(assuredAssuranceForIDStatusFromASUR.Keys.Min(), pu6PayerContributions.Keys.Min());
            for (int year = from; year <= toCheck; ++year)
            {
                if (minAvaialbleBank[year] < 0)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.VM_4p_111005.Text, year, year, minAvaialbleBank[year]), ValidationMessages.VM_4p_111005.Code, pack.Payer));
                    break;
                }
            }

            if (Messages.Count > 0)
                return Messages.Count == 0;

            // Все периоды начиная с 2009-го выполняют условия для банка, проверяем сумму (сумма у нас не привязана к датам - положительные пакеты, только сверяются корректии)
            CheckTotal(validationContext, pack, totalBankTillNow, corrContribution);

            return Messages.Count == 0;
        }

        /// <summary>
        /// The latest year's value, not a sum, e.g. {2015: 800, 2017: 1200} gives 1200.
        /// </summary>
        private static decimal GetTotalBankTillNow(Dictionary<int, decimal> bank)
        {
            if (bank.Count == 0)
                return 0;
            return bank[bank.Keys.Max()];
        }

        /// <summary>
        /// The message reuses the yearly text with 2009 as both years and the negative remainder as
        /// the amount.
        /// </summary>
        private void CheckTotal(PU6ValidationContext validationContext, PackDTO pack, decimal totalBank, decimal packCorrsContribution)
        {
            decimal allPU6Contribution = validationContext.PU6DB.GetTotalCurrentContributionForPayer(pack.PayerId) + packCorrsContribution;
            decimal availableTotalBank = totalBank - allPU6Contribution;
            if (availableTotalBank < 0)
            {
                this.Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.VM_4p_111005.Text, 2009, 2009, availableTotalBank), ValidationMessages.VM_4p_111005.Code, pack.Payer));
            }
        }

        /// <summary>
        /// Ascending years let a filled year feed the next, e.g. {2010: 500} gives 2009 = 0 and 500
        /// for every year after 2010 up to the current year.
        /// </summary>
        private void PopulateBankWithMissedYears(Dictionary<int, decimal> bank)
        {
            for (int year = 2009; year <= DateTime.Now.Year; year++)
            {
                if (!bank.ContainsKey(year))
                {
                    bank[year] = GetBank(bank, year - 1);
                }
            }
        }

        /*
            Дано:
            0. PU6, PPSbank как наборы вида {Year}=>{Значение }

            1. Пробегаем по всем периодам от 2009-го до Now
            2. Для каждого года вычисляем 
                2.1 Tech  = sum(PU6) по годам <= Current
                2.2 Bank  = Bank в конце Current
                2.3 Total = Bank - Tech 
                Пишем в Total[Current]

            3. Пробегаем по всем периодам в обратном направлении
            4 Вычисляем минимально допустимый банк BankMin =  MIN(Total[y]), y >= current
         
        */
        public Dictionary<int, decimal> CalculateAvailableBank(Dictionary<int, decimal> bankData, Dictionary<int, decimal> pu6Data)
        {
            // Пробегаем по всем отчетным периодам и вычисляем сумму допустимого банка
            Dictionary<int, decimal> resultBankByYears = new Dictionary<int, decimal>();
            // The result always starts at 2009; contributions from earlier years still count in
            // the running sums below.
            int maxStoredYear = Math.Max(bankData.Keys.Max(), pu6Data.Keys.Max());
            Dictionary<int, decimal> availableBankByYears = new Dictionary<int, decimal>();
            for (int i = 2009; i <= maxStoredYear; i++)
            {
                // Contributions are cumulative while the bank is that year's alone, e.g. bank
                // {2009: 1000, 2010: 1000} and contributions {2009: 600, 2010: 500} give balances
                // 400 and -100.
                decimal pu6Summary = pu6Data
                                        .Where(a => a.Key <= i)
                                        .Sum(a => a.Value);
                decimal storedBankSummary = bankData
                                        .Where(a => a.Key == i)
                                        .Sum(a => a.Value);
                availableBankByYears.Add(i, storedBankSummary - pu6Summary);
            }

            // Пробегаем по всем перидам и вычисляем требуемый минимум для каждого периода
            for (int year = 2009; year <= maxStoredYear; year++)
            {
                // Continuing the example, both 2009 and 2010 get -100, so a later shortfall also
                // marks every earlier year.
                decimal minimumRequiredBank = availableBankByYears.Where(a => a.Key >= year).Min(a => a.Value);
                resultBankByYears.Add(year, minimumRequiredBank);
            }

            return resultBankByYears;
        }

        /// <summary>
        /// Quarters 1 to 4 map to their last calendar day; any other quarter gives
        /// DateTime.MinValue.
        /// </summary>
        private static DateTime GetBankEndDate(int year, int quarter)
        {
            DateTime tillDate = DateTime.MinValue;
            if (quarter == 1)
            {
                tillDate = DateTime.ParseExact("31.03." + year, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }

            if (quarter == 2)
            {
                tillDate = DateTime.ParseExact("30.06." + year, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }

            if (quarter == 3)
            {
                tillDate = DateTime.ParseExact("30.09." + year, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }

            if (quarter == 4)
            {
                tillDate = DateTime.ParseExact("31.12." + year, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            }

            return tillDate;
        }

        private decimal GetBank(Dictionary<int, decimal> bank, int year)
        {
            if (!bank.ContainsKey(year))
            {
                return 0;
            }

            return bank[year];
        }

    }
}
