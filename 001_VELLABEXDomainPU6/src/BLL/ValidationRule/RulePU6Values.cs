/*
 * Checks one form's values against today's date. The reporting year must lie between 2009 and the
 * current year. For IsVELLABEX forms outside a recontrol check, the fill date must be no later
 * than today and no earlier than the previous calendar year. No activity period may end after
 * today. Each failure adds a message, and Check returns true if there are none.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6Values : IRulePU6, IRulePU6Base
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6Values()
        {
            Important = false;
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            return Check(context.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase context, PU6DTO pu6)
        {
            Messages = new List<RuleMessage>();

            // If the current year is Y, years 2009 through Y pass.
            if (pu6.Year < 2009 || pu6.Year > DateTime.Today.Year)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6Values_102001.Text, ValidationMessages.PU6Values_102001.Code, pu6.Payer, pu6));

            if (!context.IsCheckFromRecontrol && pu6.IsVELLABEX)
            {
                // A fill date passes from 1 January of Y−1 through today, where Y is the current
                // year.
                if (pu6.FillDate > DateTime.Today || pu6.FillDate.Year < DateTime.Today.Year - 1)
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6Values_102002.Text, ValidationMessages.PU6Values_102002.Code, pu6.Payer, pu6));
            }

            // Forms with an empty period are skipped here. Otherwise each period ending after
            // today adds its own 102003.
            if (!PU6Helper.IsPU6FormWithEmptyPeriod(pu6))
            {
                foreach (var actPeriod in pu6.ActivityPeriods)
                {
                    if (actPeriod.DateTo > DateTime.Today)
                        Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PU6Values_102003.Text, actPeriod.DateTo.ToShortDateString()), ValidationMessages.PU6Values_102003.Code, pu6.Payer, pu6));
                }
            }

            return Messages.Count == 0;
        }
    }
}
