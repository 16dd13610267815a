/*
 * Checks, per payer and activity type, that the summed ContributionSum of a personal account's
 * PU-6 forms is not less than the summed Contribution. Check picks which forms to sum, and
 * CheckSums groups them and adds one message for each failing group. Messages is cleared at the
 * start of each Check, so it holds only the last call's results, and the rule passes when it ends
 * empty.
 */
using System.Linq;
using System.Collections.Generic;

using System;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.PU6ToLSZL.Matching;
using VELLABEX.Domain.PU6.DAL.DBLocator;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6LSZL_Sums : IRuleLS
    {
        public List<RuleMessage> Messages { get; set; }
        public Boolean Important { get; set; }
        public RulePU6LSZL_Sums()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }
        public Boolean Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter,PU6Type pu6Type)
        {
            Messages.Clear();
            LSZL contributionSumWorkingLSZLPart = lszl;
            if (!PU6Validator.IsCheckFromRecontrol)
            {
                // On a normal check, if the account holds newly imported forms, only some forms
                // are summed: those up to the checked year, for the first imported form's payer
                // and of the imported activity types. With no new forms, the whole account is
                // summed.
                List<PU6DTO> importedForms = lszl.Where(pu6 => pu6.IsNew).ToList();
                if (importedForms.Count > 0)
                {
                    int payerId = importedForms.First().PayerId;
                    contributionSumWorkingLSZLPart = contributionSumWorkingLSZLPart.Where(
                        f =>
                        f.Year <= year
                        && f.PayerId == payerId
                        && importedForms.Select(i => i.ActivityTypeCode).Contains(f.ActivityTypeCode)).ToLSZLList();

                }
                CheckSums(contributionSumWorkingLSZLPart);
            }
            else
            {
                // On recontrol the sums are checked cumulatively, year by year, from 2009 up to
                // the account's latest year, and the loop stops at the first year that yields a
                // message. Max throws on an empty account.
                for (int checkYear = 2009, lastYear = lszl.Select(f => f.Year).Max(); checkYear <= lastYear; checkYear++)
                {
                    int endCheckYear = checkYear;
                    contributionSumWorkingLSZLPart = lszl.Where(f => f.Year <= endCheckYear).ToLSZLList();
                    CheckSums(contributionSumWorkingLSZLPart);
                    if (Messages.Count > 0)
                        break;
                }
            }
            return Messages.Count == 0;
        }

        private void CheckSums(IEnumerable<PU6DTO> workingLSZLPart)
        {
            var groupedLSZLPart =
                    from pu6Form in workingLSZLPart
                    group pu6Form by new { pu6Form.PayerId, pu6Form.ActivityTypeCode }
            ;
            foreach (var groupLSZL in groupedLSZLPart)
            {
                LSZLSums lszlSum = new LSZLSums();
                int minYear = Int32.MaxValue;
                int maxYear = Int32.MinValue;
                foreach (PU6DTO lszlForm in groupLSZL)
                {
                    lszlSum.SumContributionSum += lszlForm.ContributionSum.Nvl(0);
                    lszlSum.SumContribution += lszlForm.Contribution.Nvl(0);
                    minYear = Math.Min(minYear, lszlForm.Year);
                    maxYear = Math.Max(maxYear, lszlForm.Year);
                }

                // Example: forms with ContributionSum 100 and 50 and Contribution 80 and 90 give
                // 150 < 170, so the group is reported with the smallest and largest years
                // collected above.
                if (lszlSum.SumContributionSum < lszlSum.SumContribution)
                    Messages.Add(new RuleMessage(RuleMessageType.LS, string.Format(ValidationMessages.LSZL_117004.Text, groupLSZL.Key.ActivityTypeCode,
                        minYear,
                        maxYear,
                        lszlSum.SumContributionSum,
                        lszlSum.SumContribution),
                         ValidationMessages.LSZL_117004.Code, groupLSZL.First().Payer, groupLSZL.First()));
            }
        }

    }
}
