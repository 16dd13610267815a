/*
 * Checks PU6 forms that are neither rejections nor VELLABEX forms against the payer's existing
 * report rows. For each activity period it reads the leading number of the profession code and
 * maps the activity type to the form used in report rows. It then loads the matching report
 * periods from the report-row database. The period must find some report period, and on a form
 * that is not a debt repayment it must also lie inside one of them. The first failing period adds
 * a single message and ends the scan.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using System.Linq;
using System;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RuleOldPU6VELLABEXReport : IRulePU6
    {
        #region IRulePU Members

        public List<RuleMessage> Messages { get; set; }

        public bool Important { get; set; }

        public RuleOldPU6VELLABEXReport()
        {
            Important = false;
        }

        public bool Check(PU6ValidationContext c, PU6DTO pu6)
        {
            if (pu6.PU6Type == PU6Type.Rejection)
            {
                return true;
            }

            if (pu6.IsVELLABEX)
            {
                return true;
            }

            Messages = new List<RuleMessage>();

            // A payer with no report row, or a form without activity periods, passes with no
            // message.
            if (c.VELLABEXRowDB.IsExistReportRow(pu6.PayerId) && pu6.ActivityPeriods != null)
            {
                foreach (ActivityPeriodDTO period in pu6.ActivityPeriods)
                {
                    int? professionCode;
                    professionCode = null;

                    string activityTypeCode = period.ActivityTypeCode;
                    string professionCodeText = period.ProfessionCodeText;
                    bool validProfessionCode = false;

                    if (!string.IsNullOrEmpty(professionCodeText))
                    {
                        // Only the text before the first dot counts, and only as a number from
                        // 10000 to 99999; e.g. "12345.6" gives 12345, while "123.4" leaves
                        // professionCode null and the message shows no profession code.
                        string[] pr = professionCodeText.Split('.');

                        int profCode;
                        if (pr.Length > 0 && int.TryParse(pr[0], out profCode) && profCode >= 10000 && profCode <= 99999)
                        {
                            professionCode = profCode;
                            validProfessionCode = true;
                        }
                    }

                    string activityTypeCodes =
                        ActivityTypeCodes.GetActivityTypeCodesSuchAsInReportRow(activityTypeCode, professionCodeText);

                    // A null profession code is passed on when the text was empty or out of range.
                    List<Period> periods = c.VELLABEXRowDB.LoadActualPeriodsForOldPU6(pu6.PayerId, activityTypeCodes,
                                                                                 professionCode);

                    // Finding no report period fails the form at once, so later activity periods
                    // are not checked.
                    if (periods.Count == 0)
                    {
                        Messages.Add(
                            new RuleMessage(RuleMessageType.VELLABEXReport,
                                    string.Format(ValidationMessages.Report_114001.Text, 
                                        validProfessionCode ? period.ProfessionCodeText : null, 
                                        pu6.ActivityTypeCode, pu6.SpecialMark1, pu6.SpecialMark2, 
                                        pu6.Year, pu6.Quarter),
                                        ValidationMessages.Report_114001.Code, pu6.Payer, pu6));
                        return false;
                    }
                    else
                    {
                        // On a debt repayment form, report periods only need to exist; they do not
                        // have to cover the activity dates.
                        if (!pu6.IsDebtRepayments)
                        {
                            // A single report period must hold the whole activity period; e.g.
                            // April to June inside a January to December row passes, but a period
                            // split across two report rows fails.
                            if (!periods.Any(r => r.DateFrom <= period.DateFrom && period.DateTo <= r.DateTo))
                            {
                                Messages.Add(
                                    new RuleMessage(RuleMessageType.VELLABEXReport,
                                    string.Format(ValidationMessages.Report_114001.Text, 
                                        validProfessionCode ? period.ProfessionCodeText : null, 
                                        pu6.ActivityTypeCode, pu6.SpecialMark1, pu6.SpecialMark2, 
                                        pu6.Year, pu6.Quarter), ValidationMessages.Report_114001.Code, 
                                    pu6.Payer, pu6));
                                // break stops after the first uncovered period, so at most one
                                // message is added.
                                break;
                            }
                        }
                    }
                }
            }

            return Messages.Count == 0;
        }

        #endregion
    }
}
