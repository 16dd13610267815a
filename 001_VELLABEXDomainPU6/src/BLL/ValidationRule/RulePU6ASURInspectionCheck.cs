/*
 * Sums the contribution amounts of every form in a payer's projection by year and month, then
 * flags each month whose sum exceeds the checked contribution figure that the inspection database
 * returns for that payer. Messages are rebuilt on each call, and Check returns true only when none
 * were added.
 */
using System.Collections.Generic;
using System.Linq;

using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Сверяет данные по ПУ6 (взносы) c проверенными данными по проверочному балансу.
    /// 09.12.2016: з-ка 339903
    /// </summary>
    public class RulePU6ASURInspectionCheck : IRuleProjection
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6ASURInspectionCheck()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext validationContext, PayerPU6FormsProjection formsProjectionToCheck)
        {
            Messages.Clear();
            // Inspection rows are fetched only for the first form's payer, so the projection must
            // hold at least one form.
            IEnumerable<ASURInspectionCheck> inspectionCheckRes = validationContext.InspectionDb.GetASURInspectionsCheck(formsProjectionToCheck[0].PayerId);
            Dictionary<string,decimal> newPU6Data = new Dictionary<string,decimal>();
            string key="";
            decimal val;

            foreach (PU6DTO elt in formsProjectionToCheck)
            {
                foreach (ContributionDTO contrib in elt.Contributions)
                {
                    // The key joins year and month as text, e.g. year 2016 and month 3 give
                    // "20163"; inspection rows build the same key so the two sides match.
                    key = contrib.Year.ToString() + contrib.Month.ToString();
                    // The same month in several forms or contributions adds up, e.g. 100 and 50
                    // for 2016/3 leave 150 under that key.
                    if (newPU6Data.TryGetValue(key, out val))
                        newPU6Data[key] = (val += contrib.ContributionSum);
                    else
                        newPU6Data.Add(key, contrib.ContributionSum);
                }
            }
            foreach (ASURInspectionCheck row in inspectionCheckRes.OrderBy(el=>el.Year).ThenBy(el=>el.Month))
            {
                key = row.Year.ToString() + row.Month.ToString();
                // Months with no summed contribution are skipped, and a sum equal to the checked
                // figure passes.
                if (newPU6Data.TryGetValue(key, out val) && val > row.ContributionsCheck)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.Inspection_123006.Text, val, row.Year, row.Month, row.ContributionsCheck), ValidationMessages.Inspection_123006.Code, formsProjectionToCheck.Payer));
                }
            }

            return Messages.Count == 0;
        }
    }
}
