/*
 * Rolls up debt figures in two levels: each PayerDebtDTO adds up its PersonDebtDTO list, and each
 * PersonDebtDTO adds up its DebtRecordDTO list. Sums are recomputed on every read, so both lists
 * must be assigned before any total is read.
 */
using System.Collections.Generic;
using System.Linq;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Данные по задолженности плательщика перед плательщиком
    /// </summary>
    public class PayerDebtDTO
    {
        public VELLABEXPayerDTO payer { get; set; }
        public List<PersonDebtDTO> personDebtRecords { get; set; }

        /// <summary>
        /// Each payer total adds up the matching per-person total, so it calls the per-person
        /// getters and sums their records.
        /// </summary>
        public decimal paymentSumByPayer { get { return personDebtRecords.Sum(el => el.totalPaymentSum); } }
        public decimal contributionSumByPayer { get { return personDebtRecords.Sum(el => el.totalContributionSum); } }
        public decimal contributionByPayer { get { return personDebtRecords.Sum(el => el.totalContribution); } }
        public decimal debtByPayer { get { return personDebtRecords.Sum(el => el.totalDebt); } }
        public decimal pastDueDebtByPayer { get { return personDebtRecords.Sum(el => el.totalPastDueDebt); } }
        public decimal currDebtByPayer { get { return personDebtRecords.Sum(el => el.totalCurrDebt); } }

    }

    /// <summary>
    /// Данные по задолженности плательщика перед лицом
    /// </summary>
    public class PersonDebtDTO
    {
        public PersonDTO person { get; set; }
        public List<DebtRecordDTO> debtRecords { get; set; }

        public decimal totalPaymentSum { get { return debtRecords.Sum(el => el.paymentSum); } }
        public decimal totalContributionSum { get { return debtRecords.Sum(el => el.contributionSum); } }
        public decimal totalContribution { get { return debtRecords.Sum(el => el.contribution); } }
        /// <summary>
        /// These three debt totals are stored rather than summed from debtRecords, so they can
        /// differ from the record values.
        /// </summary>
        public decimal totalDebt { get; set; }
        public decimal totalPastDueDebt { get; set; }
        public decimal totalCurrDebt { get; set; }

        /// <summary>
        /// Groups records by tariff, keeps each tariff's latest-year records, and reports whether
        /// any of them has positive debt. For example, tariff 0.1 with debt 5 in 2019 and 0 in 2020
        /// gives false.
        /// </summary>
        public bool HasDebtCausedByTariffChange { get { return debtRecords.GroupBy(elt => elt.tariff).SelectMany(elt => elt.Where(t => t.year == elt.Max(r => r.year))).Any(elt => elt.debt > 0); } }

    }

    /// <summary>
    /// Объект, содержащий информацию о задолженности
    /// </summary>
    public class DebtRecordDTO
    {
        public decimal tariff { get; set; }
        public int year { get; set; }
        public decimal paymentSum { get; set; }//Начислено
        public decimal contributionSum { get; set; } //уплачено
        public decimal contribution { get; set; }
        public decimal debt { get; set; }//Задолженность
        public decimal pastDueDebt { get; set; }//просроченная
        public decimal currDebt { get; set; }//текущая
    }
}
