/*
 * Flags each activity period of a non-rejection form that ends after the death date of a person
 * marked dead. Rejection forms, forms without a person and living persons pass without any period
 * check.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;

using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// RulePU6DeadPeoplePeriods - Стаж после даты смерти
    /// 10.09.2015: з-ка 413076
    /// </summary>
    public class RulePU6DeadPeoplePeriods : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6DeadPeoplePeriods()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            Messages.Clear();
            if (pu6.PU6Type == PU6Type.Rejection)
            {
                return true;
            }

            if (pu6.Person == null || !pu6.Person.IsDead)
            {
                return true;
            }

            foreach (ActivityPeriodDTO period in pu6.ActivityPeriods)
            {
                // One message per offending period, so three late periods give three messages; a
                // period ending on the death date itself passes.
                if (period.DateTo > pu6.Person.DeathDate)
                {
                    // Both dates are formatted as short date strings in the current culture,
                    // together with the form's year and quarter.
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.DeathDate_120001.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, pu6.Person.DeathDate.ToShortDateString()), ValidationMessages.DeathDate_120001.Code, pu6.Payer, pu6));
                }
            }

            return Messages.Count == 0;
        }
    }
}
