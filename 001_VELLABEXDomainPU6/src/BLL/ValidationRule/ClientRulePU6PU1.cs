/*
 * Checks that the person on a PU6 form can be found in the client person database by insurance
 * number, last name and the initials of the first and middle names. The overload taking the full
 * context converts it with ToBase and delegates, so both overloads run the same lookup and add at
 * most one message.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using System.Globalization;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class ClientRulePU6PU1 : IRulePU6, IRulePU6Base
    {
        #region IRule Members

        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        #endregion

        #region Rules

        public ClientRulePU6PU1()
        {
            Important = true;
        }

        #endregion

        #region IRulePU Members

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            return Check(context.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase context, PU6DTO pu6)
        {
            // Messages is replaced on every call, so a message from an earlier form never carries
            // over.
            Messages = new List<RuleMessage>();

            // An empty or null first or middle name sends null instead of an initial; e.g. a first
            // name "Ivan" sends "I".
            if (context.ClientPersonDB.GetPerson(pu6.EnsuranceNum, pu6.LName,
                 !string.IsNullOrEmpty(pu6.FName) ? pu6.FName[0].ToString(CultureInfo.InvariantCulture) : null,
                 !string.IsNullOrEmpty(pu6.MName) ? pu6.MName[0].ToString(CultureInfo.InvariantCulture) : null) == null)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    ValidationMessages.Client_pu1_122001.Text,
                    ValidationMessages.Client_pu1_122001.Code, pu6.Payer, pu6));
            }

            return Messages.Count == 0;
        }

        #endregion
    }
}
