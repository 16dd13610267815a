/*
 * Validates a whole pack in one pass over its forms. Each form's type, payer id, year and quarter
 * must match the pack. Rejection forms must not have both extra values set on their first period.
 * Form amounts are summed for comparison with the pack header, and forms are grouped by
 * EnsuranceNum to look for duplicates. After the pass, messages are added in a fixed order
 * (duplicates, payer, type, period, Rejection extras, the three sums unless the pack is Rejection,
 * then the count), and Check returns true when there are none.
 */
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePackValues : IRulePack, IRulePackBase
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePackValues()
        {
            Important = true;
        }

        public bool Check(PU6ValidationContext context, PackDTO pack)
        {
            return Check(context.ToBase(), pack);
        }

        public bool Check(IPU6ValidationContextBase context, PackDTO pack)
        {
            Messages = new List<RuleMessage>();
            // The sums start at zero, so a pack with no forms compares as 0, which
            // IsEqualContribution accepts against a null header.
            decimal sumContribution = 0;
            decimal sumContributionPu =  0;
            decimal sumContributionPlus = 0;
            bool typeIsInconsistent = false;
            bool registerNumberIsInconsistent = false;
            bool reportingPeriodIsInconsistent = false;
            bool isPeriodFromTo = false;
            //проверка на дублирование кодов ЕПС
            var ensuranceNum = new Dictionary<string, List<PU6DTO>>();
            foreach (var pu6 in pack.PU6Forms)
            {
                // The flags stay true once set, so each kind of mismatch gives at most one message
                // however many forms differ.
                typeIsInconsistent = typeIsInconsistent || !(pu6.PU6Type == pack.PU6Type);
                registerNumberIsInconsistent = registerNumberIsInconsistent || !(pu6.PayerId == pack.PayerId);
                reportingPeriodIsInconsistent = reportingPeriodIsInconsistent || !(pu6.Year == pack.Year);
                reportingPeriodIsInconsistent = reportingPeriodIsInconsistent || !(pu6.Quarter == pack.Quarter);
                // Checks only the first activity period's Extra1 and Extra2, and only on Rejection
                // forms.
                isPeriodFromTo = isPeriodFromTo
                                 || (pu6.PU6Type == PU6Type.Rejection && !pu6.ActivityPeriods[0].Extra1.IsNullValue()
                                     && !pu6.ActivityPeriods[0].Extra2.IsNullValue());    

                // A null amount on a form adds zero to its sum.
                sumContribution += BaseDTO.IsNullValue(pu6.PaymentSum) ? decimal.Zero : pu6.PaymentSum;
                sumContributionPu += BaseDTO.IsNullValue(pu6.ContributionSum) ? decimal.Zero : pu6.ContributionSum;
                sumContributionPlus += BaseDTO.IsNullValue(pu6.Contribution) ? decimal.Zero : pu6.Contribution;

                if (ensuranceNum.ContainsKey(pu6.EnsuranceNum))
                    ensuranceNum[pu6.EnsuranceNum].Add(pu6);
                else
                {
                    var list = new List<PU6DTO> {pu6};
                    ensuranceNum.Add(pu6.EnsuranceNum, list);
                }
            }

            foreach (var p in ensuranceNum)
            {
                // A group of one form cannot hold a duplicate. In a larger group, any two distinct
                // forms equal in every listed field make it a duplicate, and one message is added
                // per EnsuranceNum however many pairs match. Example: three forms share a number
                // and two of them are identical, which gives one 101001 for that number.
                if (p.Value.Count > 1)
                {
                    var isDuplicate = false;
                    foreach (var pu6 in p.Value)
                    {
                        foreach (var pu6a in p.Value)
                        {
                            // Reference comparison stops a form from matching itself, while two
                            // separate but identical objects still count as a duplicate.
                            if (!ReferenceEquals(pu6a, pu6) &&
                                pu6.ProfessionCode == pu6a.ProfessionCode &&
                                pu6.ProfessionSubCode == pu6a.ProfessionSubCode &&
                                pu6.ProfessionDetailCode == pu6a.ProfessionDetailCode &&
                                pu6.ComplexDoctorCode == pu6a.ComplexDoctorCode &&
                                pu6.IsOKRB == pu6a.IsOKRB &&
                                pu6.ActivityTypeCode == pu6a.ActivityTypeCode &&
                                pu6.SpecialMark1 == pu6a.SpecialMark1 &&
                                pu6.SpecialMark2 == pu6a.SpecialMark2)
                            {
                                isDuplicate = true;
                            }
                        }
                    }
                    if (isDuplicate)
                        Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PackValues_101001.Text, p.Key), ValidationMessages.PackValues_101001.Code, pack.Payer));
                }
            }


            if (registerNumberIsInconsistent)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101002.Text, ValidationMessages.PackValues_101002.Code, pack.Payer));

            if (typeIsInconsistent)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101003.Text, ValidationMessages.PackValues_101003.Code, pack.Payer));

            if (reportingPeriodIsInconsistent)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101004.Text, ValidationMessages.PackValues_101004.Code, pack.Payer));

            if (isPeriodFromTo)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101005.Text, ValidationMessages.PackValues_101005.Code, pack.Payer));
            
            // Each sum message shows both the pack's header value and the computed total.
            if (pack.PU6Type != PU6Type.Rejection)
            {
                if (!IsEqualContribution(sumContribution, pack.PaymentSum))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PackValues_101006.Text, pack.PaymentSum, sumContribution), ValidationMessages.PackValues_101006.Code, pack.Payer));
                if (!IsEqualContribution(sumContributionPu, pack.ContributionSum))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PackValues_101007.Text, pack.ContributionSum, sumContributionPu), ValidationMessages.PackValues_101007.Code, pack.Payer));
                if (!IsEqualContribution(sumContributionPlus, pack.Contribution))
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PackValues_101008.Text, pack.Contribution, sumContributionPlus), ValidationMessages.PackValues_101008.Code, pack.Payer));
            }

            // Compares the declared count with the actual number of forms in the list.
            if (pack.PU6Count != pack.PU6Forms.Count)
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PackValues_101009.Text, ValidationMessages.PackValues_101009.Code, pack.Payer));

                
            return Messages.Count == 0;
        }

        /// <summary>
        /// Same null-and-zero rule: (null, null), (null, 0) and (0, null) pass. Any other pair
        /// needs exact decimal equality.
        /// </summary>
        private static bool IsEqualContribution(decimal value1, decimal value2)
        {
            //при проверке не учитывается значение null и 0 - считается, что эти значения эквивалентны
            if (value1.IsNullValue() && value2.IsNullValue())
                return true;

            if (value1.IsNullValue() && value2 == decimal.Zero)
                return true;

            if (value2.IsNullValue() && value1 == decimal.Zero)
                return true;

            return (value1 == value2);
        }
    }
}
