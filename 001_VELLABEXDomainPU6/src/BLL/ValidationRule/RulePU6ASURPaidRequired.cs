/*
 * Checks that a pack's three monthly paid amounts and its paid-year value are present exactly when
 * the pack type needs them: initial, pension-assignment and pension-assignment-debt packs must
 * have all four, and every other type must have none. The overload that takes the full validation
 * context converts it with ToBase and delegates to the base overload, which clears Messages and
 * does the work.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверяет правило 101010 - недостаточно данных по АСУ РСО
    /// </summary>
    public class RulePU6ASURPaidRequired : IRulePack, IRulePackBase
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6ASURPaidRequired()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext validationContext, PackDTO pack)
        {
            return Check(validationContext.ToBase(), pack);
        }

        public bool Check(IPU6ValidationContextBase validationContext, PackDTO pack)
        {
            Messages.Clear();
            // For these types, one or more values equal to the Decimal_NullValue sentinel add a
            // single message; four missing values still give just one.
            if (pack.PU6Type == PU6Type.Initial || pack.PU6Type == PU6Type.PensionAssignment || pack.PU6Type == PU6Type.PensionAssignmentDebt)
            {
                if (pack.ASURPaidMonth1 == BaseDTO.Decimal_NullValue || pack.ASURPaidMonth2 == BaseDTO.Decimal_NullValue || pack.ASURPaidMonth3 == BaseDTO.Decimal_NullValue ||
                     pack.PayedYear == BaseDTO.Decimal_NullValue)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101010.Text, ValidationMessages.PackValues_101010.Code, pack.Payer));
                }
            }
            else
            {
                // For every other type, a single filled value is enough to add the message.
                if (pack.ASURPaidMonth1 != BaseDTO.Decimal_NullValue || pack.ASURPaidMonth2 != BaseDTO.Decimal_NullValue || pack.ASURPaidMonth3 != BaseDTO.Decimal_NullValue ||
                    pack.PayedYear != BaseDTO.Decimal_NullValue)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101011.Text, ValidationMessages.PackValues_101011.Code, pack.Payer));
                }              
            }

            // True only when neither branch added a message.
            return Messages.Count == 0;
        }
    }
}
