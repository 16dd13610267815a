/*
 * Checks a pack's money totals and form count against its forms. It sums the payment,
 * contribution-in and contribution amounts over every form in the pack. Unless the pack is a
 * Rejection type, it compares each sum with the matching header value on the pack. It then
 * compares the declared form count with the real number of forms. Each failed comparison adds one
 * message carrying the pack's payer, and Check returns true only when no message was added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6Alg : IRulePack, IRulePackBase
    {
        /// <summary>
        /// Replaced with a fresh list on every Check call, so it holds only the failures of the
        /// most recent pack.
        /// </summary>
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6Alg()
        {
            Important = true;
        }

        /// <summary>
        /// Converts the context to its base form and delegates, so both overloads share one
        /// implementation.
        /// </summary>
        public bool Check(PU6ValidationContext context, PackDTO pack)
        {
            return Check(context.ToBase(), pack);
        }

        public bool Check(IPU6ValidationContextBase context, PackDTO pack)
        {
            Messages = new List<RuleMessage>();

            // The sums start as the null marker and become 0 only when the pack has forms. A pack
            // with no forms therefore compares as null, and IsEqualContribution accepts a header
            // of null or 0 against it.
            var sumContribution = BaseDTO.Decimal_NullValue;
            var sumContributionInPu = BaseDTO.Decimal_NullValue;
            var sumContributionPlus = BaseDTO.Decimal_NullValue;

            if (pack.PU6Forms != null && pack.PU6Forms.Count > 0)
            {
                sumContributionPlus = 0;
                sumContributionInPu = 0;
                sumContribution = 0;
                foreach (var pu6 in pack.PU6Forms)
                {
                    // A null amount on a form adds zero, so one missing value does not turn the
                    // whole sum null.
                    sumContribution += BaseDTO.IsNullValue(pu6.PaymentSum) ? decimal.Zero : pu6.PaymentSum;
                    sumContributionInPu += BaseDTO.IsNullValue(pu6.ContributionSum) ? decimal.Zero : pu6.ContributionSum;
                    sumContributionPlus += BaseDTO.IsNullValue(pu6.Contribution) ? decimal.Zero : pu6.Contribution;
                }
            }

            // Rejection packs skip the three amount comparisons but still get the count check
            // below.
            if (pack.PU6Type != PU6Type.Rejection)
            {
                if (!IsEqualContribution(pack.PaymentSum, sumContribution))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.VM_28_107001.Text,
                                                 ValidationMessages.VM_28_107001.Code, pack.Payer));

                if (!IsEqualContribution(pack.ContributionSum, sumContributionInPu))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.VM_28_107002.Text,
                                                 ValidationMessages.VM_28_107002.Code, pack.Payer));

                if (!IsEqualContribution(pack.Contribution, sumContributionPlus))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.VM_28_107003.Text,
                                                 ValidationMessages.VM_28_107003.Code, pack.Payer));
            }

            // A null form list counts as zero forms; e.g. PU6Count 3 with 2 forms adds one 107004
            // message.
            if (pack.PU6Count != (pack.PU6Forms == null ? 0 : pack.PU6Forms.Count))
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.VM_28_107004.Text,
                                             ValidationMessages.VM_28_107004.Code, pack.Payer));

            return Messages.Count == 0;
        }

        /// <summary>
        /// Null and zero are treated as equal: (null, null), (null, 0) and (0, null) all pass. Any
        /// other pair must be exactly equal as decimals, so 10.00 against 10 passes because decimal
        /// equality ignores scale.
        /// </summary>
        private static bool IsEqualContribution(decimal value1, decimal value2)
        {
            //при проверке не учитывается значение null и 0 - считается, что эти значения эквивалентны
            if (value1.IsNullValue() && value2.IsNullValue())
                return true;

            if (value1.IsNullValue() && value2 == 0)
                return true;

            if (value2.IsNullValue() && value1 == 0)
                return true;

            return (value1 == value2);
        }
    }
}
