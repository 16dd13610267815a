/*
 * Compares a PU6 form with a previous form; StopDPPPaymentsIfPU6DiffersFromPrevPU6 returns true
 * when they differ or when there is no previous form. Header fields are checked first, then
 * activity periods, then contributions, and the first difference found ends the check. The two
 * static comparers define item equality for the list checks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public class DPPPaymentsStopper
    {
        /// <summary>
        /// Two contributions match only if payer, year, month, payment sum, contribution sum and
        /// tariff are all equal; other fields are not looked at.
        /// </summary>
        private static readonly Func<ContributionDTO, ContributionDTO, bool> ContributionsComparer =
            (c1, c2) =>
            {
                if (c1.PayerId != c2.PayerId) return false;
                if (c1.Year != c2.Year) return false;
                if (c1.Month != c2.Month) return false;
                if (c1.PaymentSum != c2.PaymentSum) return false;
                if (c1.ContributionSum != c2.ContributionSum) return false;
                if (c1.Tariff != c2.Tariff) return false;
                return true;
            };

        /// <summary>
        /// Activity periods match when both dates and every listed profession, code, mark and extra
        /// field agree; the dates use Equals.
        /// </summary>
        private static readonly Func<ActivityPeriodDTO, ActivityPeriodDTO, bool> ActivityPeriodsComparer =
            (a1, a2) =>
            {
                if (!a1.DateFrom.Equals(a2.DateFrom)) return false;
                if (!a1.DateTo.Equals(a2.DateTo)) return false;
                if (a1.ActivityTypeCode != a2.ActivityTypeCode) return false;
                if (a1.VELLABEXProfessionId != a2.VELLABEXProfessionId) return false;
                if (a1.ProfessionId != a2.ProfessionId) return false;
                if (a1.ProfessionCodeText != a2.ProfessionCodeText) return false;
                if (a1.ProfessionCodeText != a2.ProfessionCodeText) return false;
                if (a1.ProfessionCode != a2.ProfessionCode) return false;
                if (a1.ProfessionSubCode != a2.ProfessionSubCode) return false;
                if (a1.ProfessionDetailCode != a2.ProfessionDetailCode) return false;
                if (a1.ComplexDoctorCode != a2.ComplexDoctorCode) return false;
                if (a1.IsOKRB != a2.IsOKRB) return false;
                if (a1.SpecialMark1 != a2.SpecialMark1) return false;
                if (a1.SpecialMark2 != a2.SpecialMark2) return false;
                if (a1.Extra1 != a2.Extra1) return false;
                if (a1.Extra2 != a2.Extra2) return false;
                return true;
            };

        
        /// <summary>
        /// prevPU6 is null-checked first because every helper dereferences it; after that, any
        /// single helper reporting a difference yields true.
        /// </summary>
        public static bool StopDPPPaymentsIfPU6DiffersFromPrevPU6(PU6DTO pu6, PU6DTO prevPU6)
        {
            if (prevPU6 == null)
            {
                return true;
            }
            if (DifferencesInPU6MainPart(pu6, prevPU6))
            {
                return true;
            }
            if (DifferencesInActivityPeriods(pu6, prevPU6))
            {
                return true;
            }
            if (DifferencesInContributions(pu6, prevPU6))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ActivityPeriodCount and ContributionCount are compared here, so differing counts return
        /// true before any list is read.
        /// </summary>
        private static bool DifferencesInPU6MainPart(PU6DTO pu6, PU6DTO prevPU6)
        {
            if (pu6.PayerId != prevPU6.PayerId) return true;
            if (pu6.PaymentSum != prevPU6.PaymentSum) return true;
            if (pu6.ContributionSum != prevPU6.ContributionSum) return true;
            if (pu6.Contribution != prevPU6.Contribution) return true;
            if (pu6.ActivityPeriodCount != prevPU6.ActivityPeriodCount) return true;
            if (pu6.ContributionCount != prevPU6.ContributionCount) return true;
            if (pu6.ActivityTypeCode != prevPU6.ActivityTypeCode) return true;
            if (pu6.VELLABEXProfessionId != prevPU6.VELLABEXProfessionId) return true;
            if (pu6.ProfessionId != prevPU6.ProfessionId) return true;
            if (pu6.ProfessionDetailId != prevPU6.ProfessionDetailId) return true;
            if (pu6.ComplexDoctorCode != prevPU6.ComplexDoctorCode) return true;
            if (pu6.SpecialMark1 != prevPU6.SpecialMark1) return true;
            if (pu6.SpecialMark2 != prevPU6.SpecialMark2) return true;
            return false;
        }

        /// <summary>
        /// Both lists null counts as equal; exactly one null counts as different.
        /// </summary>
        private static bool DifferencesInActivityPeriods(PU6DTO pu6, PU6DTO prevPU6)
        {
            List<ActivityPeriodDTO> aps1 = pu6.ActivityPeriods;
            List<ActivityPeriodDTO> aps2 = prevPU6.ActivityPeriods;

            if (aps1 != null && aps2 == null) return true;
            if (aps1 == null && aps2 != null) return true;
            if (aps1 == null) return false;

            // After the count check, matching is by existence, not one to one. With equal counts,
            // current [a, a] against previous [a, b] finds a match for both items and reports no
            // difference. Cost grows with the square of the count.
            if (aps1.Count != aps2.Count) return true;

            foreach (var tAp in aps1)
            {
                if (!aps2.Any(p => ActivityPeriodsComparer(tAp, p)))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows the same rules as the activity-period check, using ContributionsComparer. Null
        /// lists are handled first, then counts are compared, then each current contribution must
        /// have an equal one in the previous list.
        /// </summary>
        private static bool DifferencesInContributions(PU6DTO pu6, PU6DTO prevPU6)
        {
            List<ContributionDTO> contribs1 = pu6.Contributions;
            List<ContributionDTO> contribs2 = prevPU6.Contributions;

            if (contribs1 != null && contribs2 == null) return true;
            if (contribs1 == null && contribs2 != null) return true;
            if (contribs1 == null) return false;

            if (contribs1.Count != contribs2.Count) return true;

            foreach (var tContrib in contribs1)
            {
                if (!contribs2.Any(p => ContributionsComparer(tContrib, p)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
