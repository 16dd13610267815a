/*
 * Checks a PU6 form's reporting year and activity periods against the payer's state registration
 * date. The overload taking PU6ValidationContext converts it with ToBase and delegates to the
 * overload taking IPU6ValidationContextBase, which holds all the logic. Each breach adds its own
 * message, and the result is true only when none were added.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6RegistrationPayer : IRulePU6, IRulePU6Base
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6RegistrationPayer()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        /// <summary>

        /// Проверка отчетного периода формы на попадание в связку с датой регистрации(ликвидации) ПП

        /// </summary>
        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            return Check(validationContext.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase validationContext, PU6DTO pu6)
        {
            Messages.Clear();
            // With no payer or no registration date there is nothing to compare, so the form
            // passes.
            if (pu6.Payer == null || pu6.Payer.GosRegDate == BaseDTO.DateTime_NullValue)
                return true;

            if (pu6.Payer.IsCheckRegAndLiqDates == false && validationContext.IsCheckFromRecontrol)
                return true;

            // Only the year is compared: a form for 2019 passes this step even if registration was
            // in December 2019.
            if (pu6.Year < pu6.Payer.GosRegDate.Year)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other
                    , string.Format(ValidationMessages.RegistrationPayer_113003.Text, pu6.Year, pu6.Quarter, pu6.Payer.GosRegDate.ToShortDateString())
                    , ValidationMessages.RegistrationPayer_113003.Code, pu6.Payer, pu6));
            }

            // Во всех остальных случаях также проверяем нет ли периодов до даты регистрации ПП
            foreach (var actPeriod in pu6.ActivityPeriods)
            {
                // Runs whether or not 113003 was added, and each offending period adds its own
                // message. With registration on 1 March 2019, a period starting 1 January 2019
                // adds 113005.
                if (actPeriod.DateFrom != BaseDTO.DateTime_NullValue &&
                    actPeriod.DateFrom < pu6.Payer.GosRegDate)
                {
	                Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.RegistrationPayer_113005.Text, actPeriod.DateFrom.ToShortDateString(), actPeriod.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, pu6.Payer.GosRegDate.ToShortDateString()),
	                  ValidationMessages.RegistrationPayer_113005.Code, pu6.Payer, pu6));
                }
            }
            return Messages.Count == 0;
        }




    }
}
