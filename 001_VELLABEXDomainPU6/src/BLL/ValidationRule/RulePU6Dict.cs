/*
 * Checks one form's codes against reference directories reached through the context: activity type
 * codes with their tariffs, special marks and professions. Forms not flagged IsVELLABEX pass at
 * once. Otherwise it looks up every referenced record and reports codes that are not found. For
 * non-Rejection forms with a filled period, it then checks each activity period: the activity
 * code, the tariff validity window, the validity of the profession and both marks and, on server
 * validation, the profession-to-mark relation period. The field _isRule103008Ignored is per-call
 * state that is reset in Check, set by Analyze_Okrb2009To2018_Issue and read by the 103008 check,
 * so the helper has to run before that check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6Dict : IRulePU6, IRulePU6Base
    {
        /// <summary>
        /// Reset to false at the start of each Check call, set only by
        /// Analyze_Okrb2009To2018_Issue, and read only by the 103008 comparison.
        /// </summary>
        private bool _isRule103008Ignored;

        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6Dict()
        {
            Important = true;
        }

        /// <summary>
        /// For forms from 2018 on with a non-empty period, this sets IsOKRBSpecialMark to false on
        /// the looked-up mark object, so the 103008 comparison and the 103009 branch that follow
        /// both treat the mark as non-OKRB. For debt-repayment or Rejection forms from 2018 on, it
        /// also sets the flag that skips 103008. Example: Year 2019 with IsDebtRepayments true sets
        /// the flag, so 103008 is skipped and the 103009 branch is evaluated instead.
        /// </summary>
        private void Analyze_Okrb2009To2018_Issue(PU6DTO pu6, SpecialMarkDTO specialMark1)
        {
            if (pu6.Year >= 2018
                && !PU6Helper.IsPU6FormWithEmptyPeriod(pu6)
                && specialMark1 != null)
            {
                specialMark1.IsOKRBSpecialMark = false;
            }

            if (pu6.IsDebtRepayments || pu6.PU6Type == PU6Type.Rejection)
            {
                if (pu6.Year >= 2018)
                {
                    _isRule103008Ignored = true;
                }
            }
        }

        public bool Check(PU6ValidationContext c, PU6DTO pu6)
        {
            return Check(c.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase c, PU6DTO pu6)
        {
            // Messages and the flag are both reset here so results from a previous form do not
            // carry into this one.
            Messages = new List<RuleMessage>();
            _isRule103008Ignored = false;

            // No directory lookups are made for such forms, and Messages stays empty.
            if (!pu6.IsVELLABEX)
            {
                return true;
            }

            //справочники, в которых проверяется соответствие кодов из пу6
            /* справочник типов вида деятельности типам тарифов*/
            var actTypeCodes = c.ActivityTypeCodeDB.GetActivityTypeCodes(pu6.ActivityTypeCode);
            // Stays null when the form names no mark or when the directory returns nothing. The
            // later 103006 check separates these two cases by also testing pu6.SpecialMark1.
            SpecialMarkDTO specialMark1 = null;
            if (pu6.SpecialMark1 != null)
            {
                specialMark1 = c.SpecialMarkDB.GetSpecialMark(pu6.SpecialMark1);

                // Has to run before the 103008 check because it may change
                // specialMark1.IsOKRBSpecialMark and may set the flag that check reads.
                Analyze_Okrb2009To2018_Issue(pu6, specialMark1);

                if (specialMark1 != null)
                {
                    // 103008 requires the mark's OKRB kind to match the form's IsOKRB; the last
                    // format argument shows true as 1 and false as 2. The else branch (103009)
                    // runs only when this condition is false, that is when the kinds match or the
                    // check is being skipped.
                    if (!_isRule103008Ignored && specialMark1.IsOKRBSpecialMark != pu6.IsOKRB)
                    {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                     string.Format(ValidationMessages.PU6Dict_103008.Text,
                                                                   pu6.SpecialMark1, pu6.Year, pu6.Quarter, specialMark1.IsOKRBSpecialMark ? 1 : 2),
                                                     ValidationMessages.PU6Dict_103008.Code, pu6.Payer, pu6));
                    }
                    else if (pu6.PU6Type != PU6Type.Rejection && !specialMark1.IsOKRBSpecialMark &&
                        !c.SpecialMarkDB.IsSpecialMarkEnabledForVELLABEXProfession(specialMark1.SpecialMarkId, pu6.ProfessionCode, pu6.ProfessionSubCode, pu6.ActivityTypeCode))
                    {
                        // The profession is shown as the code, with ".subcode" appended only when
                        // the subcode is not null; e.g. code 123 with subcode 4 gives "123.4".
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                     string.Format(ValidationMessages.PU6Dict_103009.Text,
                                                                   pu6.SpecialMark1, pu6.Year, pu6.Quarter,
                                                                   pu6.ProfessionCode + (pu6.ProfessionSubCode.IsNullValue() ? "" : ("." + pu6.ProfessionSubCode))),
                                                     ValidationMessages.PU6Dict_103009.Code, pu6.Payer, pu6));
                    }
                }
            }
            // The second mark is only looked up here; unlike the first, it gets no OKRB-kind
            // check.
            SpecialMarkDTO specialMark2 = null;
            if (pu6.SpecialMark2 != null)
            {
                specialMark2 = c.SpecialMarkDB.GetSpecialMark(pu6.SpecialMark2);
            }
            // запись из справочника профессий
            ProfessionDTO profession = pu6.ProfessionCode.IsNullValue()
                                           ? null
                                           : c.ProfessionDB.GetProfession(pu6.ProfessionCode, pu6.ProfessionSubCode, pu6.IsOKRB);

            // поиск тарифа
            if (actTypeCodes.Count == 0)
            {
                // With no directory rows for the activity code, a non-Rejection form also gets
                // 103002 below, and 103003 inside the period loop, because no row can match its
                // tariff.
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103001.Text, pu6.ActivityTypeCode, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103001.Code, pu6.Payer, pu6));
            }

            // profession is also null when ProfessionCode itself is null, so an absent code is
            // reported here too; OKRB and non-OKRB forms use different codes.
            if (pu6.IsOKRB && profession == null)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103004.Text, pu6.OkrbCodeAndSubcode, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103004.Code, pu6.Payer, pu6));
            }

            // Same condition as above, reported under 103005 for non-OKRB forms.
            if (!pu6.IsOKRB && profession == null)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103005.Text, pu6.OkrbCodeAndSubcode, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103005.Code, pu6.Payer, pu6));
            }

            // The form names a first mark that the directory did not return.
            if (pu6.SpecialMark1 != null && specialMark1 == null)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103006.Text, pu6.SpecialMark1, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103006.Code, pu6.Payer, pu6));
            }

            // Same check for the second mark, under 103007.
            if (pu6.SpecialMark2 != null && specialMark2 == null)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103007.Text, pu6.SpecialMark2, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103007.Code, pu6.Payer, pu6));
            }


            // проверяем код тарифа внутри периода заполнения
            if ( (pu6.PU6Type != PU6Type.Rejection) && (actTypeCodes.Count(atc => atc.Tariff == pu6.Tariff) == 0))
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                             string.Format(ValidationMessages.PU6Dict_103002.Text, pu6.ActivityTypeCode, pu6.Year, pu6.Quarter),
                                             ValidationMessages.PU6Dict_103002.Code, pu6.Payer, pu6));

            // Только для не оправдательных
            if (pu6.PU6Type != PU6Type.Rejection && !PU6Helper.IsPU6FormWithEmptyPeriod(pu6))
            {
                // Keeps 103003 to one message per form: once a period has no valid tariff, later
                // periods skip the tariff search. The other per-period checks still run for every
                // period.
                bool messageAdded = false;
                // Each period is checked on its own, so the same message code can appear once for
                // each failing period.
                foreach (var period in pu6.ActivityPeriods)
                {
                    //коды видов деятельности
                    var actCodes = ActivityTypeCodes.GetActivityTypeCodesSuchAsInReportRow(period.ActivityTypeCode, pu6.ProfessionCode, pu6.ProfessionSubCode);

                    // The activity code derived from the period, profession code and subcode must
                    // equal the form's code. The listed code pairs are accepted as matching in
                    // either direction.
                    if (!(actCodes == pu6.ActivityTypeCode
                        || (period.ActivityTypeCode == "БОРТОПЕР12" && pu6.ActivityTypeCode == "БОРТОПЕР20")
                        || (period.ActivityTypeCode == "БОРТОПЕР20" && pu6.ActivityTypeCode == "БОРТОПЕР12")
                        || ((period.ActivityTypeCode == "ЛЕТСОСТ144" || period.ActivityTypeCode == "ЛЕТСОСТ240") 
                                                && (pu6.ActivityTypeCode == "ЛЕТСОСТ240" || pu6.ActivityTypeCode == "ЛЕТСОСТ144"))))
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                     string.Format(ValidationMessages.Report_114002.Text, period.ActivityTypeCode, pu6.Year, pu6.Quarter, actCodes),
                                                     ValidationMessages.Report_114002.Code, pu6.Payer, pu6));

                    if (!messageAdded)
                    {
                        // проверяем код тарифа на период действия
                        bool hasTariff = false;
                        // A tariff row fits only when the whole period lies inside [BeginDate,
                        // RecExpireDate], bounds included. For example, a row valid for one
                        // calendar year fits a period inside that year, but a period that ends in
                        // the next year is skipped because DateTo is past RecExpireDate.
                        foreach (var actTypeCode in actTypeCodes.Where(atc => atc.Tariff == pu6.Tariff))
                        {
                            if (period.DateFrom < actTypeCode.BeginDate || period.DateTo < actTypeCode.BeginDate)
                                continue;
                            if (period.DateFrom > actTypeCode.RecExpireDate || period.DateTo > actTypeCode.RecExpireDate)
                                continue;
                            hasTariff = true; // нашли тариф
                            break;
                        }
                        // на проверяемую дату тариф не найден
                        if (!hasTariff)
                        {
                            // The tariff is written with one decimal place, e.g. 12 becomes
                            // "12.0", using the current culture's decimal separator.
                            Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PU6Dict_103003.Text, pu6.Year, pu6.Quarter, pu6.Tariff.ToString("f1"), pu6.ActivityTypeCode),
                                                         ValidationMessages.PU6Dict_103003.Code, pu6.Payer, pu6));
                            messageAdded = true;
                        }
                    }

                    // Только для ОКРБ проверяем код ОКРБ ( внутри периода заполнения ) проверка действия кодов ОКРБ
                    if (pu6.IsOKRB && profession != null)
                    {
                        // The period must start on or after the profession's BeginDate. The end
                        // limit applies only when RecExpireDate is set.
                        if (period.DateFrom < profession.BeginDate)
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                         string.Format(ValidationMessages.PU6Dict_103010.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter),
                                                         ValidationMessages.PU6Dict_103010.Code, pu6.Payer, pu6));

                        if (!profession.RecExpireDate.IsNullValue() && period.DateTo > profession.RecExpireDate)
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                         string.Format(ValidationMessages.PU6Dict_103011.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter),
                                                         ValidationMessages.PU6Dict_103011.Code, pu6.Payer, pu6));
                    }

                    // Same two date limits as the OKRB branch, reported under the non-OKRB codes
                    // 103012 and 103013.
                    if (!pu6.IsOKRB && profession != null)
                    {
                        if (period.DateFrom < profession.BeginDate)
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                         string.Format(ValidationMessages.PU6Dict_103012.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter),
                                                         ValidationMessages.PU6Dict_103012.Code, pu6.Payer, pu6));

                        if (!profession.RecExpireDate.IsNullValue() && period.DateTo > profession.RecExpireDate)
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                         string.Format(ValidationMessages.PU6Dict_103013.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter),
                                                         ValidationMessages.PU6Dict_103013.Code, pu6.Payer, pu6));
                    }

                    // The first mark's validity window works like the profession's: an unset
                    // RecExpireDate means there is no end limit.
                    if (specialMark1 != null)
                    {
                        if (period.DateFrom < specialMark1.BeginDate)
                        {
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                string.Format(ValidationMessages.PU6Dict_103014.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter),
                                ValidationMessages.PU6Dict_103014.Code, pu6.Payer, pu6)); 
                        }

                        if (!specialMark1.RecExpireDate.IsNullValue() && period.DateTo > specialMark1.RecExpireDate)
                        {
                            Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PU6Dict_103015.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter),
                                ValidationMessages.PU6Dict_103015.Code, pu6.Payer, pu6));    
                        }

                    }

                    // Same window check for the second mark, under its own codes 103016 and
                    // 103017.
                    if (specialMark2 != null)
                    {
                        if (period.DateFrom < specialMark2.BeginDate)
                        {
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                string.Format(ValidationMessages.PU6Dict_103016.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter),
                                ValidationMessages.PU6Dict_103016.Code, pu6.Payer, pu6));    
                        }

                        if (!specialMark2.RecExpireDate.IsNullValue() && period.DateTo > specialMark2.RecExpireDate)
                        {
                            Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PU6Dict_103017.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter),
                                ValidationMessages.PU6Dict_103017.Code, pu6.Payer, pu6));
                        
                        }
                    }

                    // Relation periods are looked up only in server-side validation, and only for
                    // non-OKRB forms where both the profession and the mark were found.
                    if (c.ValidationLocation == ValidationLocation.SERVER)
                    {
                        var periodForSpecialMark1 = (specialMark1 == null) || (profession == null) || pu6.IsOKRB
                                                        ? null
                                                        : c.SpecialMarkDB.GetProfessionToSpMarkRelationPeriod(
                                                            specialMark1.SpecialMarkId, profession.ProfessionID);

                        // A null result from GetProfessionToSpMarkRelationPeriod skips both
                        // relation checks for this mark.
                        if ((periodForSpecialMark1 != null) && (specialMark1 != null) && (profession != null))
                        {
                            // An end past the relation's DateTo gives 103019, but only when that
                            // DateTo is set. A start before the relation's DateFrom gives 103018.
                            // Both messages include the relation's boundary date.
                            if (period.DateTo > periodForSpecialMark1.DateTo &&
                                !periodForSpecialMark1.DateTo.IsNullValue())
                                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                             string.Format(ValidationMessages.PU6Dict_103019.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, periodForSpecialMark1.DateTo.ToShortDateString()),
                                                             ValidationMessages.PU6Dict_103019.Code, pu6.Payer, pu6));

                            if (period.DateFrom < periodForSpecialMark1.DateFrom)
                                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                             string.Format(ValidationMessages.PU6Dict_103018.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter, periodForSpecialMark1.DateFrom.ToShortDateString()),
                                                             ValidationMessages.PU6Dict_103018.Code, pu6.Payer, pu6));
                        }

                        // Same relation check for the second mark, reported as 103021 for the end
                        // and 103020 for the start.
                        var periodForSpecialMark2 = (specialMark2 == null) || (profession == null) || pu6.IsOKRB
                                                        ? null
                                                        : c.SpecialMarkDB.GetProfessionToSpMarkRelationPeriod(
                                                            specialMark2.SpecialMarkId, profession.ProfessionID);

                        if ((periodForSpecialMark2 != null) && (specialMark2 != null) && (profession != null))
                        {
                            if (period.DateTo > periodForSpecialMark2.DateTo &&
                                !periodForSpecialMark2.DateTo.IsNullValue())
                                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                             string.Format(ValidationMessages.PU6Dict_103021.Text, period.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, periodForSpecialMark2.DateTo.ToShortDateString()),
                                                             ValidationMessages.PU6Dict_103021.Code, pu6.Payer, pu6));

                            if (period.DateFrom < periodForSpecialMark2.DateFrom)
                                Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                             string.Format(ValidationMessages.PU6Dict_103020.Text, period.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter, periodForSpecialMark2.DateFrom.ToShortDateString()),
                                                             ValidationMessages.PU6Dict_103020.Code, pu6.Payer, pu6));
                        }
                    }
                }
            }

            // True only when none of the checks above added a message.
            return Messages.Count == 0;
        }
    }
}
