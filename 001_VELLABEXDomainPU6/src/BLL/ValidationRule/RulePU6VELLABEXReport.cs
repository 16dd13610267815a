/*
 * Checks that a form's combination of profession, activity codes, tariff and marks has actual
 * periods in the payer's report rows loaded through VELLABEXRowDB. It also checks that every
 * activity period of the form lies inside one of those periods. Rejection forms and forms not
 * flagged IsVELLABEX pass at once. Any failure is reported as one 114001 message of type
 * VELLABEXReport.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6VELLABEXReport : IRulePU6, IRulePU6Base
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6VELLABEXReport()
        {
            Important = false;
        }

        public bool Check(PU6ValidationContext c, PU6DTO pu6)
        {
            return Check(c.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase c, PU6DTO pu6)
        {
            // These early returns happen before Messages is assigned, so after such a call
            // Messages still holds whatever the previous call left, or null on a new instance.
            if (pu6.PU6Type == PU6Type.Rejection)
                return true;

            if (!pu6.IsVELLABEX)
            {
                return true;
            }

            Messages = new List<RuleMessage>();

            //получение типов видов деятельности, которые могут быть представлены в отчетной строке
            var actCodes = ActivityTypeCodes.GetActivityTypeCodesSuchAsInReportRow(pu6.ActivityTypeCode, pu6.ProfessionCode, pu6.ProfessionSubCode);

            // Rows are matched on the payer, the derived activity codes, the tariff, the
            // profession details and both marks.
            var periods = c.VELLABEXRowDB.LoadActualPeriods(
                pu6.PayerId, actCodes, pu6.Tariff,
                pu6.ProfessionCode, pu6.IsOKRB, pu6.ProfessionSubCode,
                pu6.SpecialMark1, pu6.SpecialMark2, pu6.ComplexDoctorCode, pu6.ProfessionDetailCode, pu6.ProfessionDTO.ProfessionDetailTypeCode);

            // With no matching row at all, one 114001 is added and the period checks are skipped.
            if (periods.Count == 0)
            {
                Messages.Add(new RuleMessage(RuleMessageType.VELLABEXReport,
                                             string.Format(ValidationMessages.Report_114001.Text, GetFullProfessionCode(pu6), pu6.ActivityTypeCode, pu6.SpecialMark1, pu6.SpecialMark2, pu6.Year, pu6.Quarter),
                                             ValidationMessages.Report_114001.Code, pu6.Payer, pu6));
                return false;
            }

            //проверка только если есть периоды в форме пу6
            if (pu6.ActivityPeriodCount == 1 &&
                pu6.ActivityPeriods[0].DateFrom.IsNullValue() &&
                pu6.ActivityPeriods[0].DateTo.IsNullValue())
                return true;

            // A period passes when at least one row fully covers it, bounds included. The first
            // uncovered period adds 114001 and ends the loop, so this loop adds at most one
            // message.
            foreach (var activityPeriod in pu6.ActivityPeriods)
            {
                //проверка периодов заполнения ПУ-6
                if (!periods.Any(r => r.DateFrom <= activityPeriod.DateFrom && activityPeriod.DateTo <= r.DateTo))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.VELLABEXReport,
                                                 string.Format(ValidationMessages.Report_114001.Text, GetFullProfessionCode(pu6), pu6.ActivityTypeCode, pu6.SpecialMark1, pu6.SpecialMark2, pu6.Year, pu6.Quarter),
                                                 ValidationMessages.Report_114001.Code, pu6.Payer, pu6));
                    break;
                }
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// Builds "code.sub.detail.doctor" with "-" for each null part and invariant-culture
        /// numbers. For example, code 5 with no subcode, detail 2 and no doctor code gives
        /// "5.-.2.-".
        /// </summary>
        private static string GetFullProfessionCode(PU6DTO pu6)
        {
            return string.Format("{0}.{1}.{2}.{3}",
                pu6.ProfessionCode,
                pu6.ProfessionSubCode.IsNullValue() ? "-" : (pu6.ProfessionSubCode).ToString(System.Globalization.CultureInfo.InvariantCulture),
                pu6.ProfessionDetailCode.IsNullValue() ? "-" : (pu6.ProfessionDetailCode).ToString(System.Globalization.CultureInfo.InvariantCulture),
                pu6.ComplexDoctorCode.IsNullValue() ? "-" : (pu6.ComplexDoctorCode).ToString(System.Globalization.CultureInfo.InvariantCulture));
        }
    }
}
