/*
 * Fails a PU-6 form whose own activity periods overlap each other. ActivityPeriodsHelper finds an
 * overlapping pair, and the pair is reported in one message.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DAL.DBLocator;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка формы ПУ-6
    /// Проверка на пересечения периодов деятельности в одной ПУ-6
    /// </summary>
    public class RulePU6PeriodsCrossingInForm : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public Boolean Important { get; set; }
        public RulePU6PeriodsCrossingInForm()
        {
            Important = false;
        }
        /// <summary>
        /// Проверка на пересечения периодов деятельности в одной ПУ-6
        /// </summary>
        public Boolean Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            // Messages is replaced on each call and is null until the first Check.
            Messages = new List<RuleMessage>();
            // Rejections and debt-repayment forms are not checked and always pass.
            if (pu6.PU6Type != PU6Type.Rejection && !pu6.IsDebtRepayments)
            {
                ActivityPeriodDTO firstActivityPeriod, secondActivityPeriod;
                // Only the pair returned through the out parameters is reported, however many
                // overlaps exist.
                if (ActivityPeriodsHelper.IsActivityPeriodsCrossing(pu6.ActivityPeriods, out firstActivityPeriod, out secondActivityPeriod))
                {
                    // Both periods belong to this form, so its year and quarter appear twice. The
                    // profession code comes from the form when IsVELLABEX is set and from each
                    // period otherwise.
                    Messages.Add(new RuleMessage(RuleMessageType.LS, string.Format(ValidationMessages.LSZL_117003.Text, pu6.ActivityTypeCode,
                        firstActivityPeriod.DateFrom.ToShortDateString(), firstActivityPeriod.DateTo.ToShortDateString(),
                        pu6.IsVELLABEX ? pu6.GetFullProfessionCode() : firstActivityPeriod.ProfessionCodeText,
                        pu6.Year, pu6.Quarter,
                        secondActivityPeriod.DateFrom.ToShortDateString(), secondActivityPeriod.DateTo.ToShortDateString(),
                        pu6.IsVELLABEX ? pu6.GetFullProfessionCode() : secondActivityPeriod.ProfessionCodeText,
                        pu6.Year, pu6.Quarter),
                        ValidationMessages.LSZL_117003.Code, pu6.Payer, pu6));
                }
            }
            return Messages.Count == 0;
        }
    }
}
