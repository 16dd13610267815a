/*
 * Adds one warning for each pair of the form's activity periods whose Period.Combine call returns
 * true. Every row is compared with every later row.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class WarningRuleInspectionCombinedPeriods : IRulePU6
    {
        #region Implementation of IRuleWithPayer

        /// <inheritdoc />
        public List<RuleMessage> Messages { get; set; }

        /// <inheritdoc />
        public bool Important { get; set; }

        #endregion

        public WarningRuleInspectionCombinedPeriods()
        {
            Important = false;
            Messages = new List<RuleMessage>();
        }

        /// <summary>
        /// Проверяет, есть ли среди интервалов действия
        /// совпадающие по времени.
        /// </summary>
        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages.Clear();

            // Rows become Period values in their original order, so each index i is paired with
            // every later index exactly once.
            List<Period> periods = pu6.ActivityPeriods.Select(p => new Period(p.DateFrom, p.DateTo)).ToList();
            for (int i = 0; i < periods.Count; i++)
            {
                var el = periods[i];
                // Entries that compare equal to el under != are left out of the pairing.
                foreach (var elt in periods.Skip(i + 1).Where(elt => elt != el))
                {
                    if (elt.Combine(el))
                    {
                        // Each matching pair adds its own identical message, so three rows that
                        // all match one another give three messages.
                        Messages.Add(new RuleMessage(RuleMessageType.All,
                            string.Format(ValidationMessages.Inspection_402001.Text,
                                pu6.Year, pu6.Quarter), ValidationMessages.Inspection_402001.Code,
                            pu6.Payer, pu6));
                    }
                }
            }

            return Messages.Count == 0;
        }
    }
}
