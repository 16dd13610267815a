/*
 * Compares a PU6 form against each inspection found for it and reports periods or contributions
 * that disagree with the form recorded in that inspection. Each inspection from
 * InspectionHelpers.GetInspectionsForPu6 is first trimmed to full months. A normal form then has
 * its activity periods clipped to the inspection range and compared in both directions with the
 * inspection form's periods, and its contributions are handed to RulePU6InspectionContribsChecker.
 * A rejection is checked instead against the previously saved form. Every step appends to the
 * Messages list that Check recreates, and the rule passes only when that list stays empty.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6Inspection : IRulePU6
    {
        public bool Important { get; set; }

        public RulePU6Inspection()
        {
            Important = false;
        }

        #region IRulePU6 Members

        public List<RuleMessage> Messages { get; set; }

        /// <summary>
        /// db supplies two stores: the inspection store, used to find inspections, and the PU6
        /// store, used only for rejections.
        /// </summary>
        public bool Check(PU6ValidationContext db, PU6DTO pu6)
        {
            Messages = new List<RuleMessage>();
            var formInspections = InspectionHelpers.GetInspectionsForPu6(pu6, db.InspectionDb);
            foreach (var insp in formInspections)
            {
                // The helper's result is not used, so its effect is on insp itself, which every
                // check below then reads.
                InspectionHelpers.CutInspectionDownToFullMonths(insp);
                // Rejections go to CheckRejection, which needs the PU6 store to load the earlier
                // form. Every other form type gets the period and contribution comparison.
                if (pu6.PU6Type != PU6Type.Rejection)
                    Check(pu6, insp);
                else
                    CheckRejection(pu6, insp, db.PU6DB);
            }
            return Messages.Count == 0;
        }

        #endregion

        /// <summary>
        /// Compares a non-rejection form with one inspection. The form's periods are clipped to the
        /// inspection range and matched against the form stored in the inspection.
        /// </summary>
        private void Check(PU6DTO pu6, Inspection insp)
        {
            var inspectionForm = InspectionHelpers.GetFormFromInspection(pu6, insp);
            var pu6Periods = GetPU6PeriodsInsideInspPeriod(pu6, insp);
            // Neither side has anything within this inspection, so there is nothing to compare.
            if (inspectionForm == null && pu6Periods.Count == 0)
                return;

            // This fails only when there is no inspection form but at least one clipped period
            // exists, so indexing pu6Periods[0] below is in range. Only the first clipped period
            // is reported before returning.
            if (!PU6HasSomeCorrespondingInspForm(inspectionForm, pu6Periods))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123001.Text,
                    pu6Periods[0].DateFrom.ToShortDateString(), pu6Periods[0].DateTo.ToShortDateString(), pu6.GetFullProfessionCode(), pu6.ActivityTypeCode, pu6.SpecialMark,
                    pu6.Year, pu6.Quarter, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123001.Code, pu6.Payer, pu6));
                return;
            }

            // Reached only with a non-null inspectionForm: a null form with no periods returned
            // above, and a null form with periods was reported above.
            var inspPeriods = inspectionForm.ActivityPeriods.Select(ap => new Period(ap.DateFrom, ap.DateTo)).ToList();
            ComparePU6PeriodsWithInspPeriods(pu6Periods, inspPeriods, pu6, insp);
            CompareInspPeriodsWithPu6Periods(pu6Periods, inspPeriods, pu6, insp);

            // The checker is handed this rule's own Messages list, the same list Check uses to
            // decide the result.
            new RulePU6InspectionContribsChecker(pu6, insp, inspectionForm, Messages).Compare();
        }

        /// <summary>
        /// Except compares by Period's default equality, so a PU6 period passes only if an
        /// inspection period is equal to it. Each distinct unmatched PU6 period gets its own 123001
        /// message.
        /// </summary>
        private void ComparePU6PeriodsWithInspPeriods(List<Period> pu6Periods, List<Period> inspPeriods, PU6DTO pu6, Inspection insp)
        {
            var exceptPU6Periods = pu6Periods.Except(inspPeriods).ToList();
            foreach (var period in exceptPU6Periods)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123001.Text,
                    period.DateFrom.ToShortDateString(), period.DateTo.ToShortDateString(), pu6.GetFullProfessionCode(), pu6.ActivityTypeCode,
                    pu6.SpecialMark, pu6.Year, pu6.Quarter, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123001.Code, pu6.Payer, pu6));
            }
        }

        /// <summary>
        /// Unlike the opposite direction, any number of inspection periods missing from the PU6
        /// form produce a single 123003 message.
        /// </summary>
        private void CompareInspPeriodsWithPu6Periods(List<Period> pu6Periods, List<Period> inspPeriods, PU6DTO pu6, Inspection insp)
        {
            var exceptInspPeriods = inspPeriods.Except(pu6Periods).ToList();

            if (exceptInspPeriods.ToList().Count != 0)
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123003.Text,
                pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.ActivityTypeCode,
                pu6.SpecialMark, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123003.Code, pu6.Payer, pu6));
        }

        /// <summary>
        /// Returns false only for a missing inspection form combined with at least one overlapping
        /// PU6 period. A present form with no overlapping PU6 periods passes here, and the
        /// comparison after it then reports the form's periods as missing from the PU6.
        /// </summary>
        private bool PU6HasSomeCorrespondingInspForm(PU6DTO inspectionForm, List<Period> pu6Periods)
        {
            if (inspectionForm == null && pu6Periods.Count != 0)
                return false;
            return true;
        }

        /// <summary>
        /// Keeps only the activity periods that cross the inspection range and clips each one to
        /// that range. An activity running from mid-January to mid-March, checked against an
        /// inspection covering only February, becomes the whole of February.
        /// </summary>
        private List<Period> GetPU6PeriodsInsideInspPeriod(PU6DTO pu6, Inspection insp)
        {
            var pu6Dates = pu6.ActivityPeriods.Where(ap => Period.IsCross(new Period(ap.DateFrom, ap.DateTo), insp.Period)).Select(ap =>
             new Period(Period.Max(ap.DateFrom.Date, insp.PeriodFrom), Period.Min(ap.DateTo.Date, insp.PeriodTo.Date))).ToList();
            return pu6Dates;
        }

        private void Check_old(PU6DTO pu6, Inspection insp)
        {
            var inspectionForm = InspectionHelpers.GetFormFromInspection(pu6, insp);

            foreach (var ap in pu6.ActivityPeriods.Where(ap => Period.IsCross(new Period(ap.DateFrom, ap.DateTo), new Period(insp.PeriodFrom, insp.PeriodTo))))
            {
                if (inspectionForm == null)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123001.Text,
                        ap.DateFrom.ToShortDateString(), ap.DateTo.ToShortDateString(), pu6.GetFullProfessionCode(), pu6.ActivityTypeCode, pu6.SpecialMark, 
                        pu6.Year, pu6.Quarter, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123001.Code, pu6.Payer, pu6));
                    return;
                }

                var correspondingForm = inspectionForm.ActivityPeriods.FirstOrDefault(f => f.DateFrom.Date == Period.Max(ap.DateFrom.Date, insp.PeriodFrom.Date)
                    && (f.DateTo.Date == Period.Min(ap.DateTo.Date, insp.PeriodTo.Date) ||
                        (f.DateTo.Year == insp.PeriodTo.Year) && (f.DateTo.Month == insp.PeriodTo.Month)));
                if (correspondingForm != null && (!IsLastDayOfMonth(insp.PeriodTo) || correspondingForm.DateTo.Date == Period.Min(ap.DateTo.Date, insp.PeriodTo.Date)))
                    continue;
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123001.Text,
                    ap.DateFrom.ToShortDateString(), ap.DateTo.ToShortDateString(), pu6.GetFullProfessionCode(), pu6.ActivityTypeCode, pu6.SpecialMark, pu6.Year, pu6.Quarter, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123001.Code, pu6.Payer, pu6));

            }

            if (pu6.ActivityPeriods.Any(ap => Period.IsCross(new Period(ap.DateFrom.Date, ap.DateTo.Date), new Period(insp.PeriodFrom.Date, insp.PeriodTo.Date))))
            {
                foreach (var period in inspectionForm.ActivityPeriods.Where(ap => BaseDTO.IsNullValue(ap.PU6AId)))
                {
                    if (!pu6.ActivityPeriods.Any(ap => ap.DateFrom.Date == period.DateFrom.Date && Period.Min(ap.DateTo.Date, insp.PeriodTo.Date) == period.DateTo.Date))
                    {
                        Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123003.Text,
                            pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.ActivityTypeCode,
                            pu6.SpecialMark, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123003.Code, pu6.Payer, pu6));
                        break;
                    }
                }
            }

            foreach (var item in pu6.Contributions)
            {
                var contrib = item;
                if (contrib.Year * 12 + contrib.Month < insp.PeriodFrom.Year * 12 + insp.PeriodFrom.Month)
                    continue;
                if (contrib.Year * 12 + contrib.Month > insp.PeriodTo.Year * 12 + insp.PeriodTo.Month)
                    continue;

                var inspectionFormContrib = inspectionForm.Contributions.FirstOrDefault(c => c.Month == contrib.Month);
                if (inspectionFormContrib == null || contrib.PaymentSum != inspectionFormContrib.PaymentSum)
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123002.Text,
                        contrib.PaymentSum, pu6.Year, pu6.Quarter, contrib.Month, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123002.Code, pu6.Payer, pu6));
            }
        }

        private static bool IsLastDayOfMonth(System.DateTime date)
        {
            return date.Day == System.DateTime.DaysInMonth(date.Year, date.Month);
        }

        /// <summary>
        /// The rejection's own periods are not compared. Instead, the previously saved form is
        /// loaded, and if its form in this inspection has any activity period with a set DateFrom,
        /// one 123003 message is added. No saved form, or no inspection form for it, means no
        /// message.
        /// </summary>
        private void CheckRejection(PU6DTO pu6, Inspection insp, IPU6DB pu6DB)
        {
            var savedPU6 = pu6DB.GetPrevPU6(pu6);
            if (savedPU6 == null)
                return;
            var savedInspectionForm = InspectionHelpers.GetFormFromInspection(savedPU6, insp);
            if (savedInspectionForm != null)
            {
                if (savedInspectionForm.ActivityPeriods.Any(ap => !BaseDTO.IsNullValue(ap.DateFrom)))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123003.Text,
                        pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.ActivityTypeCode,
                        pu6.SpecialMark, insp.ActDate.ToShortDateString(), insp.ActNumber), ValidationMessages.Inspection_123003.Code, pu6.Payer, pu6));
                }
            }
        }


    }
}
