/*
 * Fails a PU-6 form when the composite document already has corrections for periods after the one
 * the form maps to. CompositDoc.ReportYearQuarterForPU6 turns the form's type, year and quarter,
 * together with the current reporting period, into a report year (First) and quarter (Second).
 * CompositDocDb is then asked about later corrections for that payer and PUPId.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.BLL.PU6;
using VELLABEX.Domain.PU6.DAL.DAS;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// 3.1.4.2.2.	Правило 82. Нарушение порядковой последовательности сдачи Композитного документа
    /// </summary>
    public class RulePU6OrderByComposit : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public Boolean Important { get; set; }
        public RulePU6OrderByComposit()
        {
            Important = false;
        }
        public Boolean Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            // Messages is created on each call rather than in the constructor, so it is null until
            // the first Check.
            Messages = new List<RuleMessage>();

            var curReportingPeriod =  validationContext.ReportingPeriods.CurrentRepotingPeriod;
            var compositPeriod = new CompositDoc().ReportYearQuarterForPU6(pu6.PU6Type, pu6.Year, pu6.Quarter, curReportingPeriod);
            int reportYear = compositPeriod.First;
            int reportQuarter = compositPeriod.Second;

            if (validationContext.CompositDocDb.HasCompositCorrsInFuturePeriods(pu6.PayerId, pu6.PUPId, reportYear, reportQuarter))
            {
                // The message also names the quarter after the form's, wrapping Q4 into Q1 of the
                // next year; for example, 2011 Q4 gives 2012 Q1.
                int newQuater = pu6.Quarter + 1;
                int newYear = pu6.Year;
                if(newQuater == 5)
                {
                    newQuater = 1;
                    newYear += 1;
                }
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.VM_CD_999999.Text, pu6.Year, pu6.Quarter, newYear, newQuater)
                   , ValidationMessages.VM_CD_999999.Code, pu6.Payer, pu6));
            }

            return Messages.Count == 0;
        }
    }
}
