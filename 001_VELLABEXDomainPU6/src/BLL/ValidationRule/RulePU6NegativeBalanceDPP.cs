/*
 * For persons whose case type is DPP, rebuilds the personal account from the forms stored for the
 * insurance number. Each imported form replaces its stored earlier form, and RuleLSNegativeBalance
 * is then run on the result. Persons of any other case type pass.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6NegativeBalanceDPP : IRuleLS
    {
        #region IRuleLS Members

        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            Messages = new List<RuleMessage>();

            PersonDTO person = lszl.Person;

            if (person.CaseType != CaseType.DPP)
            {
                return true;
            }

            LSZL newLSZL = new LSZL(validationContext.PU6DB.GetPU6Forms(person.EnsuranceNumber));

            foreach (PU6DTO pu6 in lszl.ImportedPU6)
            {
                PU6DTO prevForm = validationContext.PU6DB.GetPrevPU6(pu6);
                if (prevForm != null)
                {
                    // First throws if the earlier form that was found is not among the loaded
                    // forms.
                    newLSZL.RemoveForm(newLSZL.First(f => f.PU6Id == prevForm.PU6Id));
                }

                newLSZL.AddForm(pu6);
            }

            RuleLSNegativeBalance rule = new RuleLSNegativeBalance();
            if (!rule.Check(validationContext, newLSZL, year, quarter, pu6Type))
            {
                // This DPP message is added in place of the inner rule's own message and points at
                // the first row of the incoming account.
                Messages.Add(new RuleMessage(RuleMessageType.LS, ValidationMessages.LsNegativeBalanceDPP.Text,
                    ValidationMessages.LsNegativeBalanceDPP.Code, null, lszl[0]));
            }

            return Messages.Count == 0;
        }

        #endregion
    }
}
