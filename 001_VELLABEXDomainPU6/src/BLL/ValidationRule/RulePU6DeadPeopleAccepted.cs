/*
 * Flags a form whose person is marked dead while that person is either locked for forms or has the
 * divided-income incident type. Forms without a person, or for a living person, pass, and at most
 * one message is added per call.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;

using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// RulePU6DeadPeopleAccepted - Переданные персоны, находящиеся в "Решении"
    /// 10.09.2015: з-ка 413076
    /// </summary>
    public class RulePU6DeadPeopleAccepted : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6DeadPeopleAccepted()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            Messages.Clear();
            if (pu6.Person == null || !pu6.Person.IsDead)
            {
                return true;
            }

            // Either condition alone is enough for the message.
            if (pu6.Person.IsPU6Locked || pu6.Person.IncidentType == IncidentType.IsIncomeDevided)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.Dead_118001.Text, ValidationMessages.Dead_118001.Code, pu6.Payer, pu6));
            }

            return Messages.Count == 0;
        }
    }
}
