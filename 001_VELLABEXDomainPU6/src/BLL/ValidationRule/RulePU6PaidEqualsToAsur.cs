/*
 * Compares the payments a pack reports for the three months of its quarter, and for the year so
 * far, with the ASUR bank records for the payer's year. Only initial and pension-assignment packs
 * are checked; other types pass at once. Missing quarters are first added to the ASUR list so the
 * pack's quarter has a record. Each of the four amounts that differs then yields its own message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DAL.DAS;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка 127: 3.1.9.1.5.	Проверка на равенство сумм уплаты за разный периоды
    /// </summary>
    public class RulePU6PaidEqualsToAsur:IRulePack
    {
        public List<RuleMessage> Messages { get; set; }
        
        public bool Important { get; set; }

        public RulePU6PaidEqualsToAsur()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }
        
        public bool Check(PU6ValidationContext validationContext, PackDTO pack)
        {
            Messages.Clear();
            //проверяем для ПУ-6 типа Иформа (Р-, Р-З) и пачек(Начисление, назначение)
            if (!(pack.PU6Type == PU6Type.Initial ||
                pack.PU6Type == PU6Type.PensionAssignment || pack.PU6Type == PU6Type.PensionAssignmentDebt))
                return true;

            List<ASURPaid> asurPaidRec =
                validationContext.ASURBankDb.GetPayedWithFineByYear(pack.PayerId, pack.Year);
            
            //дозаполняем данные по AsurPaid.Month1 во время формирования формы и 
            //во время обработки документа при процедуре Распределения
            PopulateASURPaidWithMissedQuarters(asurPaidRec, pack.Year);

            // A record is found for any quarter from 1 to 4 after the fill-in above; First throws
            // for a quarter outside that range. Quarter strings are read with int.Parse.
            ASURPaid currentASURPaid = asurPaidRec.First(e => int.Parse(e.Quarter) == pack.Quarter);

            // Null pack amounts count as 0. ASUR amounts are rounded to two decimals while pack
            // amounts are compared as given, so 10.004 from ASUR equals a reported 10.00.
            decimal ASURPayedCurrMonth1 = pack.ASURPaidMonth1.IsNullValue() ? 0 : pack.ASURPaidMonth1;
            decimal ASURPayedCurrMonth2 = pack.ASURPaidMonth2.IsNullValue() ? 0 : pack.ASURPaidMonth2;
            decimal ASURPayedCurrMonth3 = pack.ASURPaidMonth3.IsNullValue() ? 0 : pack.ASURPaidMonth3;
            decimal paidYear = pack.PayedYear.IsNullValue() ? 0 : pack.PayedYear;

            if (Math.Round(currentASURPaid.Month1, 2) != ASURPayedCurrMonth1)
            {
                Messages.Add(new RuleMessage(RuleMessageType.LS,
                     string.Format(ValidationMessages.ASURPaidNotEquals.Text, "за 1-й месяц", ASURPayedCurrMonth1,
                                   currentASURPaid.Month1.ToString("N2")),
                     ValidationMessages.ASURPaidNotEquals.Code, pack.Payer));
            }

            if (Math.Round(currentASURPaid.Month2, 2) != ASURPayedCurrMonth2)
            {
                Messages.Add(new RuleMessage(RuleMessageType.LS,
                    string.Format(ValidationMessages.ASURPaidNotEquals.Text, "за 2-й месяц", ASURPayedCurrMonth2,
                                  currentASURPaid.Month2.ToString("N2")),
                    ValidationMessages.ASURPaidNotEquals.Code, pack.Payer));
            }
            if (Math.Round(currentASURPaid.Month3, 2) != ASURPayedCurrMonth3)
            {
                Messages.Add(new RuleMessage(RuleMessageType.LS,
                    string.Format(ValidationMessages.ASURPaidNotEquals.Text, "за 3-й месяц", ASURPayedCurrMonth3,
                                  currentASURPaid.Month3.ToString("N2")),
                    ValidationMessages.ASURPaidNotEquals.Code, pack.Payer));
            }
            // The year-to-date check uses the same record, so for a quarter added by the fill-in,
            // the carried PayedYear is what the pack's PayedYear is compared against.
            if (Math.Round(currentASURPaid.PayedYear, 2) != paidYear)
            {
                Messages.Add(new RuleMessage(RuleMessageType.LS,
                    string.Format(ValidationMessages.ASURPaidNotEquals.Text, "с начала года", paidYear,
                                  currentASURPaid.PayedYear.ToString("N2")),
                    ValidationMessages.ASURPaidNotEquals.Code, pack.Payer));
            }
            return Messages.Count == 0;
        }

        /// <summary>
        /// Processing AsurPaid records to fill Month1 when asur database have no such quaterly data.
        /// This processing helps to avoid mistakes during validation packs and during forms editing. 
        /// </summary>
        /// <param name="asurPaidRec">Record with asur payment data.</param>
        /// <param name="year">Accounting year.</param>
        private void PopulateASURPaidWithMissedQuarters(List<ASURPaid> asurPaidRec, int year)
        {
            // Carries the PayedYear of the latest existing quarter into the quarters added after
            // it, so the year-to-date total stays the same through quarters without data. Quarters
            // before the first record get 0.
            decimal payedYearData = 0;
            
            for (int quarter = 1; quarter <= 4; quarter++)
            {
                // Example: records only for Q1 (PayedYear 100) and Q3 (PayedYear 250) add Q2 with
                // 100 and Q4 with 250, with all months 0. The list passed in is changed in place.
                if (!asurPaidRec.Exists(e => int.Parse(e.Quarter) == quarter))
                {
                    asurPaidRec.Add(new ASURPaid
                                        {Quarter = quarter.ToString(), Year = year.ToString(), PayedYear = payedYearData, Month1 = 0,Month2 = 0,Month3 = 0});
                }
                else
                {
                    int localQuarter = quarter;
                    payedYearData = asurPaidRec.First(e => int.Parse(e.Quarter) == localQuarter).PayedYear;
                }

            }
        }
    }
}
