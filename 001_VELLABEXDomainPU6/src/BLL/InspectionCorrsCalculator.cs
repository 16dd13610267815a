/*
 * Calculates how much a PU6 form changes contribution sums within the months covered by
 * inspections. CalcFor finds the form's inspections and adds up CalcCorrs for each. CalcCorrs
 * chooses the contributions to compare against, trims both lists to the inspection's months and
 * returns current minus previous.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL
{
    public class InspectionCorrsCalculator
    {
        /// <summary>
        /// Supplies InspectionDb for finding inspections and PU6DB for finding the previous form.
        /// </summary>
        private PU6ValidationContext _ctx;
        public InspectionCorrsCalculator(PU6ValidationContext ctx)
        {
            _ctx = ctx;
        }

        public decimal CalcFor(PU6DTO pu6)
        {
            var insps = InspectionHelpers.GetInspectionsForPu6(pu6, _ctx.InspectionDb);
            // Stays zero when no inspections are found.
            decimal corrs = 0m;
            foreach (var i in insps)
            {
                corrs += CalcCorrs(pu6, i);
            }
            return corrs;
        }

        public decimal CalcCorrs(PU6DTO pu6, Inspection inspection)
        {
            // begin: определить текущую ПУ6, определить форму ПУ6 с которой сравнение
            // begin: если форма ПУ6 - отказ, то сравнивать с той, которая в проверке
            // end:
            // сравнить взносы формы формы ПУ6 с формой ПУ6 из проверки
            // end:

            List<ContributionDTO> prevContribs;

            var contribsTemp = pu6.Contributions;
            var contribsCur = CloneObject.Clone<List<ContributionDTO>>(contribsTemp);

            // A rejection is compared with the form stored in the inspection; every other type is
            // compared with the previous form from PU6DB.
            if (pu6.PU6Type == PU6Type.Rejection)
            {
                var tInsp = InspectionHelpers.GetFormFromInspection(pu6, inspection);
                var contribsTemp2 = tInsp.Contributions;
                var contribsTemp3 = CloneObject.Clone<List<ContributionDTO>>(contribsTemp2);
                prevContribs = contribsTemp3;
            }
            else
            {
                var tPrevPU6 = _ctx.PU6DB.GetPrevPU6(pu6);
                var contribsTemp4 = tPrevPU6.Contributions;
                var contribsTemp5 = CloneObject.Clone<List<ContributionDTO>>(contribsTemp4);
                prevContribs = contribsTemp5;
            }

            // Both lists are trimmed by the same inspection, so the two sums cover the same
            // months.
            prevContribs = TrimContribsByInspPeriod(prevContribs, inspection);
            contribsCur = TrimContribsByInspPeriod(contribsCur, inspection);

            return CalcCorr(contribsCur, prevContribs);
        }

        private List<ContributionDTO> TrimContribsByInspPeriod(List<ContributionDTO> contribs, Inspection insp)
        {
            // Months are compared as year*12+month, inclusive at both ends. For an inspection from
            // March to June of year Y, March gives Y*12+3 and is kept, while July gives Y*12+7 and
            // is dropped.
            return contribs.Where(c => insp.PeriodFrom.Year * 12 + insp.PeriodFrom.Month <= c.Year * 12 + c.Month && !(c.Year * 12 + c.Month > insp.PeriodTo.Year * 12 + insp.PeriodTo.Month)).ToList();
        }

        private decimal CalcCorr(List<ContributionDTO> curContribs, List<ContributionDTO> prevContribs)
        {
            var tSumPrev = prevContribs.Aggregate(decimal.Zero, (acc, el) => acc + el.ContributionSum);
            // A positive result means the current form has more contributions in the period, e.g.
            // 150 against 100 gives 50.
            return curContribs.Aggregate(decimal.Zero, (acc, el) => acc + el.ContributionSum) - tSumPrev;
        }
    }
}
