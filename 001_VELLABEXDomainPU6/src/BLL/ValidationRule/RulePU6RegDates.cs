/*
 * Reports the first activity period of a PU6 form that starts before the payer's state
 * registration date. Check returns true without looking at periods in three cases: rejection
 * forms, debt repayment forms, and a payer not flagged for registration checks during a recontrol
 * run.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6RegDates : IRulePU6
    {
        public List<RuleMessage> Messages  { get; set; }
        public bool Important { get; set; }


        public RulePU6RegDates()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages.Clear();
            if (pu6.Payer.IsCheckRegAndLiqDates == false && PU6Validator.IsCheckFromRecontrol)
                return true;

            if (pu6.PU6Type == PU6Type.Rejection)
                return true;

            if (pu6.IsDebtRepayments)
            {
                return true;
            }

            // pu6.Payer must be set. Periods with a null start are ignored, and Find stops at the
            // first match, so at most one 113005 message is added.
            var firstAP = pu6.ActivityPeriods.Find(a => !a.DateFrom.IsNullValue() && a.DateFrom < pu6.Payer.GosRegDate);
            if (firstAP != null)
            {
	            Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.RegistrationPayer_113005.Text, firstAP.DateFrom.FormatDateToString(), firstAP.DateTo.FormatDateToString(), pu6.Year, pu6.Quarter, pu6.Payer.GosRegDate.FormatDateToString()),
                  ValidationMessages.RegistrationPayer_113005.Code, pu6.Payer, pu6));
	            return false;
            }


            return true;
        }
    }
}
