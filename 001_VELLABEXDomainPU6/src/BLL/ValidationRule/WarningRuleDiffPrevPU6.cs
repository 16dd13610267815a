/*
 * Compares the contribution months of the previous form, as returned by PU6DB.GetPrevPU6, with
 * those of the current form. It adds one warning listing the months that appear only in the
 * previous form. Nothing is checked when there is no previous form, when that form is from another
 * year, when the current form is a Rejection, or when the previous form has no contribution list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6;


namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Класс правил верификации плательщика.
    /// </summary>
    public class WarningRuleDiffPrevPU6 : IRulePU6
    {
        #region Implementation of IRuleWithPayer

        /// <inheritdoc />
        public List<RuleMessage> Messages { get; set; }

        /// <inheritdoc />
        public bool Important { get; set; }
        

        /// <summary>
        /// The list is created once and cleared at the start of each Check, so callers always see
        /// the same instance.
        /// </summary>
        public WarningRuleDiffPrevPU6()
        {
            Important = false;
            Messages = new List<RuleMessage>();
        }

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages.Clear();
            try
            {
                var prevPU6 = validationContext.PU6DB.GetPrevPU6(pu6);
                if (prevPU6 != null && prevPU6.Year == pu6.Year && pu6.PU6Type != PU6Type.Rejection &&
                    prevPU6.Contributions != null)
                {
                    var hasForgottenMonths = false;
                    var forgottenMonths = new List<int>();
                    var strForgotten = new StringBuilder();
                    foreach (var prevContibution in prevPU6.Contributions)
                    {
                        // With no contribution list on the current form, every previous month
                        // counts as missing. Otherwise a month is missing when Find returns no
                        // contribution with that Month.
                        if (pu6.Contributions != null)
                        {
                            if (pu6.Contributions.Find(c => c.Month == prevContibution.Month) == null)
                            {
                                hasForgottenMonths = true;
                                forgottenMonths.Add(prevContibution.Month);
                            }
                        }
                        else
                        {
                            hasForgottenMonths = true;
                            forgottenMonths.Add(prevContibution.Month);
                        }
                    }
                    //есть пропущенные месяцы
                    if (hasForgottenMonths == true)
                    {
                        // Months are sorted ascending and joined with commas. A month that appears
                        // twice in the previous form is listed twice.
                        forgottenMonths.Sort();

                        foreach (var month in forgottenMonths)
                        {
                            strForgotten.Append(string.Format("{0},", month));
                        }
                        // Drops the trailing comma. At least one month was appended, so the length
                        // is never zero; missing months 3 and 1 become "1,3".
                        strForgotten = strForgotten.Remove(strForgotten.Length - 1, 1);

                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.DiffPrevPU6_119001.Text,
                                prevPU6.Year, pu6.Quarter,
                                strForgotten, pu6.Year, pu6.Quarter,
                                pu6.Year),
                            ValidationMessages.DiffPrevPU6_119001.Code,
                            pu6.Payer, pu6));
                    }
                }
            }
            catch (PersonMissingException)
            {
            }
                // A PersonMissingException is swallowed above. Since Messages was cleared first,
                // the rule then passes unless a message had already been added.
                return Messages.Count == 0;
        }

        #endregion
    }
}
