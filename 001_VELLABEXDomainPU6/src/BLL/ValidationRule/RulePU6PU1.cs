/*
 * Checks that a PU6 form can be tied to a person and that none of its periods reach the person's
 * pension-age date. Check runs three exclusive branches. With no person and no PUPId it adds
 * 110001, and with no person but a PUPId it adds 110002. Otherwise IsPeriodsValid compares
 * activity periods and contributions against the date from PensionAge. Messages is cleared at the
 * start of every call, so it only holds the result for the latest form.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    using System.Collections.Generic;
    using DTO;
    using VELLABEX.Domain.Base;

    public class RulePU6PU1 : IRulePU6
    {
        public bool Important { get; set; }
        public List<RuleMessage> Messages { get; set; }

        public RulePU6PU1()
        {
            // Marked important, while the other rules in this document default to false.
            Important = true;
            Messages = new List<RuleMessage>();
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            Messages.Clear();
            if (pu6.Person == null && BaseDTO.IsNullValue(pu6.PUPId))
            {
                // The payer argument is null here, so the message carries an empty payer object
                // rather than pu6.Payer.
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.pu1_110001.Text, pu6.EnsuranceNum),
                        ValidationMessages.pu1_110001.Code, null, pu6));
            }
            else if (pu6.Person == null && BaseDTO.IsNullValue(pu6.PUPId) == false)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    ValidationMessages.pu1_110002.Text, ValidationMessages.pu1_110002.Code, pu6.Payer, pu6));
            }
            else
            {
                var pensionAge = new PensionAge(context.PensionAgeDB);
                if (!IsPeriodsValid(pu6, pensionAge))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        ValidationMessages.pu1_110003.Text, ValidationMessages.pu1_110003.Code, pu6.Payer, pu6));
                }
            }
            return Messages.Count == 0;
        }

        private static bool IsPeriodsValid(PU6DTO pu6, PensionAge pensionAge)
        {
            // pu6.Person is non-null here, because Check only calls this in its last branch.
            bool isValid = true;
            // проверка периодов на то, что они попадают на момент, когда гражданин уже пенсионер
            var pensionAgeDate = pensionAge.GetOUPVDate(pu6.Person.BirthDate, pu6.Person.Sex);
            // проверяем страховой стаж и заработную плату
            if (pu6.ActivityPeriods != null)
            {
                foreach (var p in pu6.ActivityPeriods)
                {
                    // The comparison is inclusive, so a period ending exactly on the pension-age
                    // date already fails.
                    if (p.DateTo >= pensionAgeDate)
                    {
                        isValid = false;
                        break;
                    }
                }
            }
            // Contributions are checked only if the activity periods passed, and are compared by
            // year and month alone. With a pension-age date of 15 May 2020, a contribution for May
            // 2020 passes and one for June 2020 fails.
            if (isValid && pu6.Contributions != null)
            {
                foreach (var contribution in pu6.Contributions)
                {
                    // если ПУ6 за тот год и месяц, когда уже наступил пенсионный возраст
                    if (contribution.Year > pensionAgeDate.Year ||
                        (contribution.Year == pensionAgeDate.Year && contribution.Month > pensionAgeDate.Month))
                    {
                        isValid = false;
                        break;
                    }
                }
            }

            return isValid;
        }
    }
}
