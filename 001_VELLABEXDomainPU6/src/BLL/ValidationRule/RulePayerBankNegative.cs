/*
 * Fails a payer when the actual bank for any year, as the bank database returns it with PU6 data,
 * is below zero.
 */
using VELLABEX.Domain.PU6.DTO;
using System.Collections.Generic;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{

    public class RulePayerBankNegative : IRulePayer
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public bool Check(PU6ValidationContext validationContext, VELLABEXPayerDTO payer)
        {
            Messages = new List<RuleMessage>();

            Dictionary<int, decimal> banks = validationContext.ASURBankDb.GetActualBankWithPU6(payer.PayerId);
            foreach (var bank in banks)
            {
                int year = bank.Key;
                decimal actualBank = bank.Value;

                if (actualBank < 0)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, 
                        string.Format(ValidationMessages.VM_4p_111005.Text, year, year, actualBank), ValidationMessages.VM_4p_111005.Code, payer));
                    // Only the first negative year found is reported, and the year fills two
                    // places in the message text.
                    break;
                }
            }
            return Messages.Count == 0;
        }
    }
}
