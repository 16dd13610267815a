/*
 * Flags contributions whose payment is more than three times the average salary stored for an
 * earlier month. For each contribution it steps back one month and asks AverageSalaryDB for that
 * month's average. If none is stored, it either reports the missing average or steps back one more
 * month, depending on today's day of the month. Messages is rebuilt on every Check call, and the
 * rule passes only when no message was added.
 */
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Сравнение сумм взносов плательщика с размером среднедневной зарплаты..
    /// </summary>
    public class RuleAverageSalary : IRulePU6, IRulePU6Base
    {
        public bool Important { get; set; }

        public RuleAverageSalary()
        {
            Important = false;
        }
        #region IRulePU6 Members

        public List<RuleMessage> Messages { get; set; }

        #endregion
        #region IRule Members

        /// <summary>
        /// Delegates to the base-context overload, so both entry points run the same logic.
        /// </summary>
        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            return Check(validationContext.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase validationContext, PU6DTO pu6)
        {
            // Assigns a new list rather than clearing the old one, so a list taken from an earlier
            // call keeps its contents.
            Messages = new List<RuleMessage>();
            foreach (var con in pu6.Contributions)
            {
                var month = con.Month;
                var year = con.Year;
                // year and month now name the month before the contribution: a contribution for
                // January of year N looks up December of year N-1. The messages below show both
                // the contribution month and this looked-up month.
                FormPreviousMonth(ref year, ref month);
                decimal avgSalary = validationContext.AverageSalaryDB.GetAverageSalary(year, month);
                if (BaseDTO.IsNullValue(avgSalary))
                {
                    // After the 25th of the current month, a missing average is reported at once.
                    // Up to and including the 25th, the rule tries one month further back: a
                    // contribution for March looks up February, then January.
                    if (System.DateTime.Today.Day > 25)
                    {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.AvgSalary_112001.Text, con.Month, con.Year, month, year),
                            ValidationMessages.AvgSalary_112001.Code, pu6.Payer, pu6));
                        // break ends the whole foreach, so contributions after this one are not
                        // checked in this call.
                        break;
                    }
                    else
                    {
                        // year and month move back a second time, so the message below and the
                        // comparison further down both refer to the fallback month.
                        FormPreviousMonth(ref year, ref month);
                        avgSalary = validationContext.AverageSalaryDB.GetAverageSalary(year, month);
                        if (BaseDTO.IsNullValue(avgSalary))
                        {
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.AvgSalary_112001.Text, con.Month, con.Year, month, year),
                            ValidationMessages.AvgSalary_112001.Code, pu6.Payer, pu6));
                            break;
                        }
                    }
                }
                // Uses whichever average was found, first or fallback. With an average of 1000, a
                // PaymentSum of 3000.01 is flagged, while exactly 3000 is not.
                if (con.PaymentSum > (avgSalary * 3))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.AvgSalary_112002.Text, pu6.Year, pu6.Quarter,
                                      con.Month, con.Year, month, year),
                        ValidationMessages.AvgSalary_112002.Code, pu6.Payer, pu6));
                }
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// Moves year and month back one calendar month in place, with January wrapping to December
        /// of the previous year. Any other month value is simply decremented.
        /// </summary>
        private void FormPreviousMonth(ref int year, ref int month)
        {
            var m = month == 1 ? 12 : month - 1;
            var y = month == 1 ? year - 1 : year;
            month = m;
            year = y;
        }

        #endregion
    }
}
