/*
 * Checks one PU6 form against its payer's state: when PayerStateCode is 5, it records one message
 * of type Other built from the form's year and quarter and returns false; otherwise it returns
 * true with no messages.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule_Checker
{
    /// <summary>
    /// Проверяет наличие сведений на застрахованное лицо за периоды деятельности в случае, когда страхователь
    /// переехал.
    /// </summary>
    public class MovedPayerRule : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            // A new list is created on every call, so messages from a previous form are never
            // carried over.
            Messages = new List<RuleMessage>();
            if (pu6.Payer.PayerStateCode == 5)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.ExistPU6ForMovedPayer_113004.Text, pu6.Year, pu6.Quarter) ,ValidationMessages.ExistPU6ForMovedPayer_113004.Code, pu6.Payer, pu6));
            }
            return (Messages.Count == 0);
        }
    }
}
