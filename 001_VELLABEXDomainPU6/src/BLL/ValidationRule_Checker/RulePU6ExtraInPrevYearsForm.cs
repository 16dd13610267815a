/*
 * Validates PU6 forms for past years according to the form's activity type code. Some codes are
 * checked by total days, some by total working time against a yearly hour norm, and some by time
 * relative to days over all forms that validationContext.PU6DB returns for the same insured
 * number, payer and year. Working time is counted in minutes as Extra1 * 60 + Extra2. Every
 * failing check appends one message to the shared Messages list. The public Check clears that list
 * first, so it only ever holds the result for the last form checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule_Checker
{
   /// <summary>
   /// Проверяет продолжительность работ по видам деятельности в формах ПУ-6 за прошедшие годы.
   /// </summary>
   public class RulePU6ExtraInPrevYearsForm : IRulePU6
    {
        /// <summary>
        /// Created once in the constructor and then cleared rather than replaced. A caller keeping
        /// a reference to this list sees it emptied on the next Check.
        /// </summary>
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6ExtraInPrevYearsForm()
        {
            Important = false;
            Messages = new List<RuleMessage>();
        }

        /// <summary>
        /// Проверяет суммарную продолжительность времени выполнения работ по всем формам ПУ-6 за предыдущие годы.
        /// </summary>
        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages.Clear();
            // Compares against the system clock through DateTime.Today, not against the
            // reporting-period manager's date. Forms for the current or a future year pass without
            // any check.
            if (pu6.Year >= DateTime.Today.Year)
            {
                return true;
            }
            if (pu6.IsDebtRepayments)
            {
                return true;
            }
            return Check(pu6, validationContext);
        }

        /// <summary>
        /// Определяет какую проверку нужно выполнить и проверяет.
        /// </summary>
        /// <returns><c>True</c> - если проверка пройдена успешно. В противном случае возвращает <c>false</c>.</returns>
        private bool Check(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            var result = true;
            // Codes not listed leave result true, so such forms pass with no message.
            switch (pu6.ActivityTypeCode)
            {
                case "ПОЛЕФАКТ":
                    result = CheckPolefact(pu6);
                    break;
                case "ЛЕТСОСТ144":
                    result = CheckLetsost144(pu6, validationContext);
                    break;
                case "ЛЕТСОСТ240":
                    result = CheckLetsost240(pu6 ,validationContext);
                    break;
                case "БОРТПРОВ":
                    result = CheckBortprov(pu6, validationContext);
                    break;
                case "БОРТОПЕР12":
                    result = CheckBortoper12(pu6, validationContext);
                    break;
                case "БОРТОПЕР20":
                    result = CheckBortoper20(pu6, validationContext);
                    break;
                case "ВОДОЛАЗ":
                    result = CheckVodolaz(pu6);
                    break;
                case "ИТСИСП120":
                    result = CheckItsisp120(pu6);
                    break;
                case "ИТСИСП50":
                    result = CheckItsisp50(pu6);
                    break;
                case "ИТСВЕР60":
                    result = CheckItsver60(pu6);
                    break;
                case "ИТСВЕР25":
                    result = CheckItsver25(pu6);
                    break;
            }
            return result;
        }

        private bool CheckPolefact(PU6DTO pu6)
        {
            var result = true;
            // Sums days over this form's own periods that carry the same code, without merging
            // overlapping periods. A total below 180 fails.
            if (pu6.ActivityPeriods.Where(ap => ap.ActivityTypeCode == pu6.ActivityTypeCode).Sum(ap => Period.DaysInPeriod(ap.DateFrom, ap.DateTo)) < 180)
            {
                result = false;
            }
            if (!result)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                         string.Format(ValidationMessages.PU6ExtraInPrevYearsForm_121003.Text, pu6.Year, pu6.Quarter),
                                         ValidationMessages.PU6ExtraInPrevYearsForm_121003.Code, 
                                         pu6.Payer, pu6));
            }
            return result;
        }

        private bool CheckLetsost144(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            return CheckWithProportion(pu6, 144, validationContext, ap => ap.ActivityTypeCode == pu6.ActivityTypeCode);
        }

        private bool CheckLetsost240(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            return CheckWithProportion(pu6, 240, validationContext, ap => ap.ActivityTypeCode == pu6.ActivityTypeCode);
        }

        private bool CheckBortoper12(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            // Periods coded БОРТОПЕР12 and БОРТОПЕР20 are counted together, so a form with either
            // code is checked against their combined time and days with the 240-hour norm.
            // CheckBortoper20 mirrors this.
            return CheckWithProportion(pu6, 240, validationContext, ap => ap.ActivityTypeCode == pu6.ActivityTypeCode || ap.ActivityTypeCode == "БОРТОПЕР20");
        }

        private bool CheckBortoper20(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            return CheckWithProportion(pu6, 240, validationContext, ap => ap.ActivityTypeCode == pu6.ActivityTypeCode || ap.ActivityTypeCode == "БОРТОПЕР12");
        }

        private bool CheckBortprov(PU6DTO pu6, PU6ValidationContext validationContext)
        {
            return CheckWithProportion(pu6, 375, validationContext, ap => ap.ActivityTypeCode == pu6.ActivityTypeCode);
        }

        private bool CheckVodolaz(PU6DTO pu6)
        {
            var result = true;
            var sumOfExta1AndExta2 = 0;
            var isHasPeriodVodolaz = false;
            foreach (var period in pu6.ActivityPeriods)
            {
                if (period.ActivityTypeCode != "ВОДОЛАЗ")
                    continue;
                isHasPeriodVodolaz = true;
                // Extra1 is weighted by 60 and Extra2 is added, so Extra1 = 2 and Extra2 = 30
                // contribute 150.
                sumOfExta1AndExta2 += period.Extra1.Nvl() * 60 + period.Extra2.Nvl();
            }
            // A form with no ВОДОЛАЗ period passes. A form that has one passes only if the total
            // time is greater than zero.
            if (isHasPeriodVodolaz)
            {
                result = sumOfExta1AndExta2 > 0;
            }
            if (!result)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                         string.Format(ValidationMessages.PU6ExtraInPrevYearsForm_121002.Text, pu6.Year, pu6.Quarter),
                                         ValidationMessages.PU6ExtraInPrevYearsForm_121002.Code,
                                         pu6.Payer, pu6));
            }
            return result;
        }

        private bool CheckItsisp120(PU6DTO pu6)
        {
            return CheckItsX(pu6, 120);
        }

        private bool CheckItsisp50(PU6DTO pu6)
        {
            // The two-norm overload requires at least 50 hours and less than 120. A total of 100
            // hours (6000 minutes) passes, while 130 hours fails because it also meets the upper
            // norm.
            return CheckItsX(pu6, 50, 120);
        }

        private bool CheckItsver60(PU6DTO pu6)
        {
            return CheckItsX(pu6, 60);
        }

        private bool CheckItsver25(PU6DTO pu6)
        {
            return CheckItsX(pu6, 25, 60);
        }

        /// <summary>
        /// Проверяет соотношение суммы часов и количества дней по выбранным периодам деятельности из форм ПУ-6 за год.
        /// </summary>
        private bool CheckWithProportion(PU6DTO pu6, int yearNormHours, PU6ValidationContext validationContext, Func<ActivityPeriodDTO, bool> conditionToChoosePeriod)
        {
            var result = true;
            // сумма часов за прошлые периоды для помещения в этот отчет ПУ-6
            int sumOfExta1AndExta2 = 0;
            // Set whenever any period satisfies conditionToChoosePeriod, whatever code that
            // condition selects.
            var isHasPeriod144 = false;
            var periods = new List<Period>();

            // Only periods from the forms this query returns are counted; the pu6 argument
            // supplies just the keys for the query.
            foreach (var pu6FromDb in validationContext.PU6DB.GetPU6Forms(pu6.EnsuranceNum, pu6.PayerId, pu6.Year))
            {
                foreach (var period in pu6FromDb.ActivityPeriods)
                {
                    if (!conditionToChoosePeriod(period))
                    {
                        continue;
                    }
                    isHasPeriod144 = true;
                    sumOfExta1AndExta2 += period.Extra1.Nvl() * 60 + period.Extra2.Nvl();
                    periods.Add(new Period(period.DateFrom, period.DateTo));
                }
            }

            //  количество дней в объединении всех выбранных периодов
            int sumOfDays = PeriodsCombiner.Combine(periods).Sum(period => Period.DaysInPeriod(period.DateFrom, period.DateTo));
           

            // If no period matched, the proportion check is skipped and the form passes.
            if (isHasPeriod144)
            {
                // The decision is delegated to RulePU6_2_13 with the year, the hour norm, the
                // total minutes and the day count of the merged periods.
                result = RulePU6_2_13.CheckWithProportion(pu6.Year , yearNormHours, sumOfExta1AndExta2, sumOfDays);
            }

            if (!result)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                        string.Format(ValidationMessages.PU6ExtraInPrevYearsForm_121004.Text, pu6.Year, pu6.Quarter, pu6.ActivityTypeCode),
                                        ValidationMessages.PU6ExtraInPrevYearsForm_121004.Code,
                                        pu6.Payer, pu6));
                    
                }
            
            return result;
        }

        /// <summary>
        /// Проверяет, что сумма часов по периодам деятельности не меньше нормы
        /// </summary>
        private bool CheckItsX(PU6DTO pu6, int yearNormHoursFrom)
        {
            var result = CheckIts(pu6, yearNormHoursFrom);
            if (!result)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6ExtraInPrevYearsForm_121005.Text, pu6.Year, pu6.Quarter, pu6.ActivityTypeCode, yearNormHoursFrom),
                                             ValidationMessages.PU6ExtraInPrevYearsForm_121005.Code,
                                             pu6.Payer, pu6));
            }
            return result;
        }

        private bool CheckItsX(PU6DTO pu6, int yearNormHoursFrom, int yearNormHoursTo)
        {
            // Passes when the time meets the lower norm and falls short of the upper one. For
            // ИТСВЕР25, 40 hours passes, while 20 hours or 60 hours fails.
            var result = CheckIts(pu6, yearNormHoursFrom) && !CheckIts(pu6, yearNormHoursTo);
            if (!result)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6ExtraInPrevYearsForm_121006.Text, pu6.Year, pu6.Quarter, pu6.ActivityTypeCode, yearNormHoursFrom, yearNormHoursTo),
                                             ValidationMessages.PU6ExtraInPrevYearsForm_121006.Code,
                                             pu6.Payer, pu6));
            }
            return result;
        }

        private static bool CheckIts(PU6DTO pu6, int yearNormHoursFrom)
        {
            var result = true;
            // Converts the norm to minutes to match the summed values, so 120 hours becomes 7200.
            var itogOfHoursForSaveInPU6 = yearNormHoursFrom * 60;
            //  Сумма часов и минут по всем периодам деятельности в форме ПУ – 6 должна быть не меньше нормы
            var sum = pu6.ActivityPeriods.Sum(ap => ap.Extra1.Nvl() * 60 + ap.Extra2.Nvl());
            // A sum equal to the norm passes; only a smaller sum fails.
            if (sum < itogOfHoursForSaveInPU6)
            {
                result = false;
            }
            return result;
        }
    }
}
