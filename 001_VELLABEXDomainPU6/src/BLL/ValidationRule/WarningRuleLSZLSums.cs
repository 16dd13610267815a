/*
 * Warns when, in a payer's person account, the accumulated ContributionSum of an activity type is
 * lower than its accumulated Contribution. Check takes the payer and the activity types from the
 * account's own forms. It then walks cut-off years after the reported year, and for each one
 * CheckSums totals each activity type's forms up to that year. The walk stops at the first cut-off
 * year that produces a message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
    
    public class WarningRuleLSZLSums : IRuleLS {

        #region Implementation of IRule

        public List<RuleMessage> Messages { get; set; }

        public bool Important { get; set; }

        #endregion

        /// <summary>
        /// Starts as BaseDTO's null marker for int, so that Check can tell whether a payer was
        /// taken from the account.
        /// </summary>
        public int PayerId { get; set; }

        public List<string> ActicityTypeCodes { get; set; }

        public WarningRuleLSZLSums() {
            Messages = new List<RuleMessage>();
            Important = false;
            PayerId = BaseDTO.GetNullValue<int>(PayerId);
        }

        #region Implementation of IRuleLS

        public bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type) {
            PayerId = lszl.Payer.PayerId;
            // These codes come from the same account's forms, so the Contains filter below keeps
            // every form whose PayerId matches.
            ActicityTypeCodes = lszl.Select(pu6 => pu6.ActivityTypeCode).Distinct().ToList();
            if(BaseDTO.IsNullValue(PayerId)) {
                throw new ApplicationException("PayerId не установлен.");
            }
            if(ActicityTypeCodes==null) {
                throw new ApplicationException("ActicityTypeCodes не установлен.");
            }
            // Cleared only after the guards, so one instance can be reused across accounts;
            // messages from an earlier call are dropped.
            Messages.Clear();
            var allSamePayerLSZL = lszl.Where(f => f.PayerId == PayerId && ActicityTypeCodes.Contains(f.ActivityTypeCode)).ToLSZLList();
            if(allSamePayerLSZL.Count > 0) {
                                  var maxYear = allSamePayerLSZL.Select(f => f.Year).Max();
                // Example: with year 2015 and forms up to 2017, the first pass sums forms up to
                // 2016 and the second sums all forms. If no form is later than the reported year,
                // the loop never runs and the rule passes.
                for(var endCheckYear = year + 1; endCheckYear <= maxYear; ++endCheckYear) {
                    var workingLSZLPart = allSamePayerLSZL.Where(f => f.Year <= endCheckYear).ToLSZLList();
                    CheckSums(workingLSZLPart);
                    if(Messages.Count>0) {
                        break;
                    }
                }
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// Each activity-type group adds at most one message. The message carries the first form's
        /// payer and form, plus the earliest and latest years that were summed.
        /// </summary>
        private void CheckSums(IEnumerable<PU6DTO> workingLSZLPart) {
            var activityTypesGroup = workingLSZLPart.GroupBy(pu6 => pu6.ActivityTypeCode);
            foreach(var grouping in activityTypesGroup) {
                    var lszlSums = new LSZLSums();
                    var minYear = Int32.MaxValue;
                    var maxYear = Int32.MinValue;
                    foreach(var pu6 in grouping) {
                        // BaseDTO.Nvl, with a 0m fallback, feeds each field into the running
                        // totals.
                        lszlSums.SumContributionSum += BaseDTO.Nvl(pu6.ContributionSum, 0m);
                        lszlSums.SumContribution += BaseDTO.Nvl(pu6.Contribution, 0m);
                        minYear = Math.Min(minYear, pu6.Year);
                        maxYear = Math.Max(maxYear, pu6.Year);
                    }
                    // Example: ContributionSum values 100 and 50 against Contribution values 80
                    // and 90 give 150 < 170, so an LSZL_117004 message is added. Equal totals
                    // pass.
                    if(lszlSums.SumContributionSum < lszlSums.SumContribution)
                        Messages.Add(new RuleMessage(RuleMessageType.LS, String.Format(ValidationMessages.LSZL_117004.Text, grouping.Key, minYear, maxYear, lszlSums.SumContributionSum, lszlSums.SumContribution), ValidationMessages.LSZL_117004.Code, grouping.First().Payer,grouping.First()));
            }
        }

        #endregion
    }
    
}
