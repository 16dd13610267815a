/*
 * Builds one composite correction record per tariff for a PU6 pack, merging the pack's per-tariff
 * corrections with the latest matching records already stored. Create first settles the report
 * year and quarter, using the pack's own period when ReportingPeriodFromPU6Pack says so and the
 * current reporting period otherwise. For each tariff it adds the corrections to two baselines:
 * the stored record for that report period, and the stored record for the pack's year. It also
 * copies the bank figures from the given rule unchanged. The caller's person dictionary is shared
 * across calls and grows as packs for the report year are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6
{
    /// <summary>
    /// Сущность для АГ-4_ПУ6
    /// </summary>
    public class CompositCorrs
    {
        /// <summary>
        /// Create never sets Id; stored records are ranked by Id, and the highest is taken as the
        /// latest.
        /// </summary>
        public long Id;
        public long PU6PackId;
        public int PayerId;
        public int ReportYear;
        public int ReportQuarter;
        /// <summary>
        /// Report* sums are the report-period baseline plus the corrections, while PaymentSum,
        /// ContributionSum and Contribution are the pack-year baseline plus the same corrections.
        /// </summary>
        public decimal ReportPaymentSum;
        public decimal ReportContributionSum;
        public decimal ReportContribution;

        public decimal Tariff;

        public int Year;
        public decimal PaymentSum;
        public decimal ContributionSum;
        public decimal Contribution;

        /// <summary>
        /// Bank figures are copied from DataPU6BankRule and are identical across all tariffs of one
        /// Create call.
        /// </summary>
        public decimal ActualVELLABEXBank;
        public decimal UsedByOtherYears;
        public decimal MinAvailableBank;
        public decimal ReportPeriodBankInit;
        public decimal ReportPeriodBank;
        public decimal ReportPeriodFine;

        public decimal CorrPaymentSum;
        public decimal CorrContributionSum;
        public decimal CorrContribution;

        public int PeopleCount;

        /// <summary>
        /// Chooses the pack's period over the current one: pension assignment types always, and a
        /// rejection only when its period is later. Periods compare as year*4+quarter, so year 9
        /// quarter 4 gives 40 and year 10 quarter 1 gives 41, making the latter later.
        /// </summary>
        public static bool ReportingPeriodFromPU6Pack(PackDTO pack, ReportingPeriod reportingPeriod)
        {
            if (new[] { PU6Type.PensionAssignment, PU6Type.PensionAssignmentDebt }.Contains(pack.PU6Type))
            {
                return true;
            }
            if ((pack.PU6Type == PU6Type.Rejection) &&
                (pack.Year * 4 + pack.Quarter) > (reportingPeriod.ReportYear * 4 + reportingPeriod.ReportQuarter))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns one record per key of packCorrs, so an empty dictionary yields an empty list;
        /// nothing here writes to the store.
        /// </summary>
        public static List<CompositCorrs> Create(IReportingPeriodsManager reportingPeriodsManager, PackDTO pack, 
            Dictionary<decimal, PackCorrs> packCorrs, DataPU6BankRule dataPu6BankRule, 
            List<CompositCorrs> compositDocLastRecords, Dictionary<decimal, List<long>> repCompositDocPeople)
        {

            List<CompositCorrs> compositCorrsList = new List<CompositCorrs>();

            int payerId = pack.PayerId;
            ReportingPeriod reportingPeriod = reportingPeriodsManager.CurrentRepotingPeriod;
            int reportYear = reportingPeriod.ReportYear;
            int reportQuarter = reportingPeriod.ReportQuarter;

            if (ReportingPeriodFromPU6Pack(pack, reportingPeriod))
            {
                reportYear = pack.Year;
                reportQuarter = pack.Quarter;
            }

            //обрабатываем корректировки (если имеются)
            foreach (KeyValuePair<decimal, PackCorrs> packCor in packCorrs)
            {
                decimal curTariff = packCor.Key;
                //смотрим какие записи есть уже в базе
                CompositCorrs lastRecordReportPeriod =
                    compositDocLastRecords
                        .OrderByDescending(a => a.Id)
                        .FirstOrDefault(c => c.ReportYear == reportYear && c.ReportQuarter == reportQuarter
                                        && c.Tariff == curTariff);

                // The year baseline matches on tariff and pack year only, ignoring the report
                // period, so it can be a record from any quarter.
                CompositCorrs lastRecordYear =
                    compositDocLastRecords
                        .OrderByDescending(a => a.Id)
                        .FirstOrDefault(c => c.Tariff == curTariff && c.Year == pack.Year);

                // When no stored record matches, the baselines stay zero and the sums equal the
                // corrections alone.
                decimal prevPaymentSum = 0;
                decimal prevContributionSum = 0;
                decimal prevContribution = 0;

                decimal paymentSum = 0;
                decimal contributionSum = 0;
                decimal contribution = 0;




                if (lastRecordReportPeriod != null)
                {
                    paymentSum = lastRecordReportPeriod.PaymentSum;
                    contributionSum = lastRecordReportPeriod.ContributionSum;
                    contribution = lastRecordReportPeriod.Contribution;
                }

                if (lastRecordYear != null)
                {
                    prevPaymentSum = lastRecordYear.PaymentSum;
                    prevContributionSum = lastRecordYear.ContributionSum;
                    prevContribution = lastRecordYear.Contribution;
                }

                // Example: a stored period PaymentSum of 100, a stored year PaymentSum of 300 and
                // a correction of 20 give ReportPaymentSum 120 and PaymentSum 320.
                paymentSum += packCor.Value.CorrPaymentSum;
                contributionSum += packCor.Value.CorrContributionSum;
                contribution += packCor.Value.CorrContribution;

                prevPaymentSum += packCor.Value.CorrPaymentSum;
                prevContributionSum += packCor.Value.CorrContributionSum;
                prevContribution += packCor.Value.CorrContribution;

                int peopleCount = 0;
                // People are counted only when the pack's year is the report year; otherwise
                // PeopleCount stays 0 and the dictionary is untouched.
                if (pack.Year == reportYear)
                {
                    AddPackPeopleToDoc(pack, repCompositDocPeople, curTariff);
                    peopleCount = repCompositDocPeople[curTariff].Count;
                }


                CompositCorrs compositCorrs = new CompositCorrs
                {
                    PU6PackId = pack.PU6PackId,
                    PayerId = payerId,
                    Tariff = curTariff,
                    ReportYear = reportYear,
                    ReportQuarter = reportQuarter,
                    PaymentSum = prevPaymentSum,
                    ContributionSum = prevContributionSum,
                    Contribution = prevContribution,

                    ActualVELLABEXBank = dataPu6BankRule.ActualVELLABEXBank,
                    UsedByOtherYears = dataPu6BankRule.UsedByOtherYears,
                    MinAvailableBank = dataPu6BankRule.MinAvailableBank,
                    ReportPeriodBankInit = dataPu6BankRule.ReportPeriodInitBank,
                    ReportPeriodBank = dataPu6BankRule.ReportPeriodBank,
                    ReportPeriodFine = dataPu6BankRule.ReportFine,
                    PeopleCount = peopleCount,
                    CorrPaymentSum=packCor.Value.CorrPaymentSum,
                    CorrContributionSum=packCor.Value.CorrContributionSum,
                    CorrContribution=packCor.Value.CorrContribution,
                    ReportPaymentSum=paymentSum,
                    ReportContributionSum=contributionSum,
                    ReportContribution=contribution,
                    Year=pack.Year                  
                };

                compositCorrsList.Add(compositCorrs);
            }


            return compositCorrsList;
        }

        /// <summary>
        /// Appends the pack's PUPId values under the tariff, creating the list on first use, then
        /// removes duplicates so a person sent in several packs is counted once.
        /// </summary>
        private static void AddPackPeopleToDoc(PackDTO pack,
                                              Dictionary<decimal, List<long>> repCompositDocPeople, decimal tariff)
        {
            if (!repCompositDocPeople.ContainsKey(tariff))
            {
                repCompositDocPeople[tariff] = new List<long>();
            }
            repCompositDocPeople[tariff].AddRange(pack.PU6Forms.Select(f => f.PUPId));
            repCompositDocPeople[tariff] = repCompositDocPeople[tariff].Distinct().ToList();
        }

    }
}
