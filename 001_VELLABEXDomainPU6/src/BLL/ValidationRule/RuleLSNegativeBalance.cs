/*
 * Fails a personal account when what was earned is less than what was received. Earned is the sum
 * of the contributions on the account's rows plus the income stored for the person; received is
 * compensation plus paid pension. The message list is created once and cleared on each Check, so
 * one instance can be reused.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using System.Linq;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RuleLSNegativeBalance : IRuleLS
    {
        #region IRule Members

        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        #endregion

        public RuleLSNegativeBalance()
        {
            Messages = new List<RuleMessage>();
        }

        #region IRuleLS Members

        public bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            Messages.Clear();

            // The seed 0 gives 0 for an empty account; e.g. contributions 100 and 50 plus income
            // 20 earn 170, which fails against compensation 120 plus pension 60, that is 180.
            decimal contribSum = lszl.Aggregate(0.0m, (acc, next) => acc + next.Contribution);
            decimal incomes = validationContext.LSDB.GetIncome(lszl.Person.PersonId);
            decimal comp = validationContext.LSDB.GetCompensation(lszl.Person.PersonId);
            decimal payedPension = validationContext.LSDB.GetPayedPension(lszl.Person.PersonId);
            
            decimal totalEarned = contribSum + incomes;
            decimal totalObtained = comp + payedPension;
            
            if (totalEarned < totalObtained)
            {
                // The message points at the first row, so lszl needs at least one row whenever the
                // balance fails.
                Messages.Add(new RuleMessage(RuleMessageType.LS, ValidationMessages.LSNegativeBalance.Text,
                    ValidationMessages.LSNegativeBalance.Code, null, lszl[0]));
            }

            return Messages.Count == 0;
        }

        #endregion
    }

}
