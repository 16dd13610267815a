/*
 * Validates a PU6DTO form by running a fixed series of private checks over its ActivityPeriods and
 * adding one RuleMessage to Messages for each check that fails. Each check picks rows by an exact
 * ActivityTypeCode string. It then sums either days from Period.DaysInPeriod or minutes built from
 * Extra1 and Extra2, and compares the total with bounds that depend on the quarter or on
 * PU6Type.PensionAssignment. The yearly checks pass their totals to CheckWithProportion, which
 * spreads an hour norm over the days the rows cover. Messages is rebuilt on every Check call, so
 * it only describes the form checked last.
 */
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Класс правил верификации плательщика.
    /// </summary>
    public class RulePU6_2_13 : IRulePU6, IRulePU6Base
    {
        #region Implementation of IRule

        /// <inheritdoc />
        public List<RuleMessage> Messages { get; set; }

        /// <inheritdoc />
        public bool Important { get; set; }

        #endregion

        /// <summary>
        /// Messages stays null until the first Check call creates it. Important is set false here
        /// and this class never changes it again.
        /// </summary>
        public RulePU6_2_13()
        {
            Important = false;
        }

        #region Implementation of IRuleWithPayer

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            // Converts the full context with ToBase and delegates to the overload below, so both
            // entry points share one set of checks.
            return Check(validationContext.ToBase(), pu6);
        }

        /// <summary>
        /// The context argument is not read here; every check depends only on the form's own
        /// fields.
        /// </summary>
        public bool Check(IPU6ValidationContextBase validationContext, PU6DTO pu6)
        {
            // A fresh list is made on every call, so messages from an earlier form are dropped. It
            // is created before the early returns, so a skipped form also leaves an empty list
            // rather than a stale one.
            Messages = new List<RuleMessage>();
            // Rejection forms pass without any check.
            if (pu6.PU6Type == PU6Type.Rejection)
            {
                return true;
            }

            // Forms whose IsVELLABEX is false, and forms that PU6Helper reports as having an empty
            // period, also pass before any rule runs.
            if (pu6.IsVELLABEX == false)
                return true;

            if (Helpers.PU6Helper.IsPU6FormWithEmptyPeriod(pu6))
                return true;

            // Every rule below runs whatever the earlier results were, so one form can collect
            // several messages. Each message puts the form's Year and Quarter into its text and
            // carries the payer and the form itself.
            if (!IsRule02Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108002.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108002.Code, pu6.Payer, pu6));
            }
            if (!IsRule03Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108003.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108003.Code, pu6.Payer, pu6));
            }
            if (!IsRule04Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108004.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108004.Code, pu6.Payer, pu6));
            }
            if (!IsRule05Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108005.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108005.Code, pu6.Payer, pu6));
            }
            if (!IsRule06Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108006.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108006.Code, pu6.Payer, pu6));
            }
            if (!IsRule07Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108007.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108007.Code, pu6.Payer, pu6));
            }
            if (!IsRule08Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108008.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108008.Code, pu6.Payer, pu6));
            }
            if (!IsRule09Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108009.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108009.Code, pu6.Payer, pu6));
            }
            if (!IsRule10Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108010.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108010.Code, pu6.Payer, pu6));
            }
            if (!IsRule11Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108011.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108011.Code, pu6.Payer, pu6));
            }
            if (!IsRule12Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108012.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108012.Code, pu6.Payer, pu6));
            }
            if (!IsRule14Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108014.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108014.Code, pu6.Payer, pu6));
            }
            if (!IsRule16Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108016.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108016.Code, pu6.Payer, pu6));
            }
            if (!IsRule18Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108018.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108018.Code, pu6.Payer, pu6));
            }
            if (!IsRule20Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108020.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108020.Code, pu6.Payer, pu6));
            }
            if (!IsRule22Valid(pu6))
            {
                // This message text also gets the form-level ActivityTypeCode as a third format
                // argument.
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108022.Text, pu6.Year, pu6.Quarter,pu6.ActivityTypeCode),
                    ValidationMessages.VM_213_108022.Code, pu6.Payer, pu6));
            }
            if (!IsRule24Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108024.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108024.Code, pu6.Payer, pu6));
            }
            if (!IsRule26Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108026.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108026.Code, pu6.Payer, pu6));
            }
            if (!IsRule28Valid(pu6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_213_108028.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_213_108028.Code, pu6.Payer, pu6));
            }

            // True only when none of the rules above added a message.
            return Messages.Count == 0;
        }

        #endregion

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule02Valid(PU6DTO pu6)
        {
            // Runs only for quarter 4; every other Quarter value, including ones outside 1 to 4,
            // passes.
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ПОЛЕФАКТ
            var activityTypeCode = false;
            // Here the total is a day count from Period.DaysInPeriod, not minutes, even though it
            // is kept in heightMins.
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                // Matching is an exact, case-sensitive string comparison; a row with a null code
                // simply does not match.
                if (activityPeriod.ActivityTypeCode != "ПОЛЕФАКТ")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            // Fails only when at least one ПОЛЕФАКТ row exists and the summed days stay below 180.
            // Rows of 90 and 60 days give 150 and fail; a form with no such row passes whatever
            // its days.
            if (activityTypeCode && heightMins < 180)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule03Valid(PU6DTO pu6)
        {
            // Runs for quarters 1 to 3 only; quarter 4 and any other value pass at once.
            if (pu6.Quarter != 1 && pu6.Quarter != 2 && pu6.Quarter != 3)
            {
                return true;
            }
            //Проверка ИТСИСП120
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСИСП120")
                {
                    continue;
                }
                activityTypeCode = true;
                // Each matching row adds Extra1 times 60 plus Extra2, with Nvl given 0 as the
                // fallback. For Extra1 = 2 and Extra2 = 30 that is 150 minutes. Every minute-based
                // rule below uses the same formula.
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0)*60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            // A matching set whose total is zero or negative fails; in these quarters any positive
            // total passes.
            if (activityTypeCode && heightMins <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule04Valid(PU6DTO pu6)
        {
            // This is the quarter 4 counterpart of rule 03 for the same code.
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ИТСИСП120
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСИСП120")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            // The total must reach 7200 minutes: Extra1 = 119 with Extra2 = 59 gives 7199 and
            // fails, while Extra1 = 120 with Extra2 = 0 passes.
            if (activityTypeCode && heightMins < 7200)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule05Valid(PU6DTO pu6)
        {
            // For quarters 1 to 3 the ИТСИСП50 total must lie strictly between 0 and 7200 minutes.
            if (pu6.Quarter != 1 && pu6.Quarter != 2 && pu6.Quarter != 3)
            {
                return true;
            }
            //Проверка ИТСИСП50
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСИСП50")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                // Both ends are checked. A total of 7200 or more fails just as zero does, while
                // 7199 passes.
                if (heightMins <= 0 || heightMins >= 7200)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule06Valid(PU6DTO pu6)
        {
            // This is the quarter 4 version of rule 05, with a higher floor.
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ИТСИСП50
            var activityTypeCode = false;
            int heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСИСП50")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                // Accepts 3000 to 7199 minutes: 2999 fails, 3000 passes and 7200 fails.
                if (heightMins < 3000 || heightMins >= 7200)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule07Valid(PU6DTO pu6)
        {
            // In quarters 1 to 3 any positive ИТСВЕР60 total passes and zero or less fails.
            if (pu6.Quarter != 1 && pu6.Quarter != 2 && pu6.Quarter != 3)
            {
                return true;
            }
            //Проверка ИТСВЕР60
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСВЕР60")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode && heightMins <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule08Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ИТСВЕР60
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСВЕР60")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            // In quarter 4 the ИТСВЕР60 total must be at least 3600 minutes; Extra1 = 59 with
            // Extra2 = 59 gives 3599 and fails.
            if (activityTypeCode && heightMins < 3600)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule09Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 1 && pu6.Quarter != 2 && pu6.Quarter != 3)
            {
                return true;
            }
            //Проверка ИТСВЕР25
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСВЕР25")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                // In quarters 1 to 3 the ИТСВЕР25 total must be above 0 and below 3600, so exactly
                // 60 hours (3600) fails.
                if (heightMins <= 0 || heightMins >= 3600)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule10Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ИТСВЕР25
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСВЕР25")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                // In quarter 4 the accepted ИТСВЕР25 range is 1500 to 3599 minutes inclusive.
                if (heightMins < 1500 || heightMins >= 3600)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule11Valid(PU6DTO pu6)
        {
            //Проверка ИТСИСП
            var activityTypeCode = false;
            // There is no quarter gate, so this runs for every form that got past the early
            // returns in Check. Matching is exact, so ИТСИСП120 and ИТСИСП50 rows are not counted
            // here. The ИТСИСП total must be 1 to 2999 minutes.
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСИСП")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                if (heightMins <= 0 || heightMins >= 3000)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule12Valid(PU6DTO pu6)
        {
            //Проверка ИТСВЕР
            var activityTypeCode = false;
            // This also runs in every quarter and excludes ИТСВЕР60 and ИТСВЕР25 rows by exact
            // matching. The ИТСВЕР total must be 1 to 1499 minutes.
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИТСВЕР")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            if (activityTypeCode)
            {
                if (heightMins <= 0 || heightMins >= 1500)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule14Valid(PU6DTO pu6)
        {
            // Runs when the form is for quarter 4 or is of type PensionAssignment; any other
            // quarter with any other type passes.
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }
            //Проверка летной работы и определение пропорций

            var activityTypeCode = false;
            var heightMins = 0;
            var periodDays = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ЛЕТСОСТ240")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                // Days are added row by row, so two rows that share days count those days twice.
                periodDays += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            // The minute and day totals are judged by CheckWithProportion against a 240-hour
            // yearly norm for pu6.Year.
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 240, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule16Valid(PU6DTO pu6)
        {
            // Uses the same gate and accumulation as rule 14, but for ЛЕТСОСТ144 rows.
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }
            //Проверка летной работы и определение пропорций

            var activityTypeCode = false;
            var heightMins = 0;
            var periodDays = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ЛЕТСОСТ144")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                periodDays += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            // The norm here is 144 hours, which is 8640 minutes inside CheckWithProportion.
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 144, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule18Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }

            //Проверка пропорций
            bool contains12;
            bool contains20;
            // Rules 18, 20 and 22 split the БОРТОПЕР cases. Rule 18 handles forms with only
            // БОРТОПЕР20 rows, rule 20 forms with only БОРТОПЕР12 rows, and rule 22 forms with
            // both. At most one of them goes past this point for a given form.
            CheckBortoper20And12(pu6, out contains12, out contains20);
            // Returns early unless БОРТОПЕР20 is present and БОРТОПЕР12 absent. Past this line the
            // loop always finds at least one row, so activityTypeCode ends up true.
            if (!contains20 || contains12)
                return true;

            var activityTypeCode = false;
            var heightMins = 0;
            var periodDays = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "БОРТОПЕР20")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                periodDays += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            // Uses the 240-hour norm, the same one rules 20 and 22 use.
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 240, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule20Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }

            //Проверка пропорций
            bool contains12;
            bool contains20;
            CheckBortoper20And12(pu6, out contains12, out contains20);
            // Mirror of rule 18: it goes on only when БОРТОПЕР12 rows exist and no БОРТОПЕР20 row
            // does.
            if (!contains12 || contains20)
                return true;

            var activityTypeCode = false;
            var heightMins = 0;
            var periodDays = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "БОРТОПЕР12")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                periodDays += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            // Days here are again a row-by-row sum of the БОРТОПЕР12 rows.
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 240, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule22Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }

            //Проверка пропорций
            bool contains12;
            bool contains20;
            CheckBortoper20And12(pu6, out contains12, out contains20);

            // Goes on only when both codes occur. Minutes from rows of either code then go into
            // one shared total.
            if (!contains12 || !contains20)
                return true;

            var activityTypeCode = false;
            var heightMins = 0;
            // The periods are collected rather than summed at once, so the day count can be taken
            // after PeriodsCombiner.Combine.
            var periods = new List<Period>();
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "БОРТОПЕР12" && activityPeriod.ActivityTypeCode != "БОРТОПЕР20")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                periods.Add(new Period(activityPeriod.DateFrom, activityPeriod.DateTo));
            }
            // Days are summed over the list that PeriodsCombiner.Combine returns, not over the raw
            // rows as in rules 14 to 20. The guard above ensures the input list is never empty.
            var periodDays = PeriodsCombiner.Combine(periods).Sum(period => Period.DaysInPeriod(period.DateFrom, period.DateTo));
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 240, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule24Valid(PU6DTO pu6)
        {
            // Uses the same gate as rule 14. БОРТПРОВ rows are summed row by row and judged
            // against a 375-hour norm.
            if (pu6.Quarter != 4 && pu6.PU6Type != PU6Type.PensionAssignment)
            {
                return true;
            }

            //Проверка пропорций
            var activityTypeCode = false;
            var heightMins = 0;
            var periodDays = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "БОРТПРОВ")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
                periodDays += Period.DaysInPeriod(activityPeriod.DateFrom, activityPeriod.DateTo);
            }
            if (activityTypeCode && !CheckWithProportion(pu6.Year, 375, heightMins, periodDays))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule26Valid(PU6DTO pu6)
        {
            // Runs in quarter 4 only.
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ВОДОЛАЗ
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ВОДОЛАЗ")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            // A ВОДОЛАЗ total of zero or less fails; there is no upper bound.
            if (activityTypeCode && heightMins <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Правила проверки формы ПУ-6.
        /// </summary>
        private static bool IsRule28Valid(PU6DTO pu6)
        {
            if (pu6.Quarter != 4)
            {
                return true;
            }
            //Проверка ИНСПЕКТИР
            var activityTypeCode = false;
            var heightMins = 0;
            foreach (ActivityPeriodDTO activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode != "ИНСПЕКТИР")
                {
                    continue;
                }
                activityTypeCode = true;
                heightMins += BaseDTO.Nvl(activityPeriod.Extra1, 0) * 60 + BaseDTO.Nvl(activityPeriod.Extra2, 0);
            }
            // Same shape as rule 26 for ИНСПЕКТИР rows: quarter 4 only, and the total must be
            // positive.
            if (activityTypeCode && heightMins <= 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Scans every row once and reports through the out flags whether any БОРТОПЕР12 row and
        /// any БОРТОПЕР20 row exist. Both flags start false, so an empty list yields false for
        /// both.
        /// </summary>
        private static void CheckBortoper20And12(PU6DTO pu6, out bool contains12, out bool contains20)
        {
            contains12 = false;
            contains20 = false;
            foreach (var activityPeriod in pu6.ActivityPeriods)
            {
                if (activityPeriod.ActivityTypeCode == "БОРТОПЕР12")
                    contains12 = true;
                if (activityPeriod.ActivityTypeCode == "БОРТОПЕР20")
                    contains20 = true;
            }
        }

        /// <summary>
        /// Public and static, so it can be called without an instance. Returns true at once when
        /// extraInMins meets the full yearly norm. Otherwise it compares the minutes per covered
        /// day with the norm spread over the calendar days of pu6Year.
        /// </summary>
        public static bool CheckWithProportion(int pu6Year, int yearNormHours, int extraInMins, int periodsInDays)
        {
            var normMins = yearNormHours * 60;
            // Meeting the full norm passes whatever periodsInDays is, even zero or negative.
            if (extraInMins >= normMins)
            {
                return true;
            }
            // Below the norm with no covered days fails, which also keeps the per-day division
            // below away from zero.
            if (periodsInDays <= 0)
            {
                return false;
            }
            // Leap years use 366 days, so a 240-hour norm becomes 14400 / 366, about 39.34 minutes
            // per day.
            var daysInYear = System.DateTime.IsLeapYear(pu6Year) ? 366 : 365;
            //если налетанный период равен году и есть недолет
            if (periodsInDays == daysInYear && extraInMins < normMins)
            {
                // A full calendar year of coverage with fewer minutes than the norm fails
                // outright.
                return false;
            }
            // Partial years are prorated. With 14400 norm minutes in a 365-day year the daily norm
            // is about 39.45 minutes. 100 days with 3000 minutes give 30 per day and fail; 100
            // days with 4000 give 40 and pass.
            if (periodsInDays < daysInYear)
            {
                double actualNorm = ((double)normMins / daysInYear);
                if (((double) extraInMins / periodsInDays) < actualNorm)
                    return false;
            }
            // This line is also reached when periodsInDays exceeds the days in the year, as
            // row-by-row sums of overlapping rows can produce. Such a total then passes even below
            // the norm.
            return true;
        }
    }
}
