/*
 * Validates one PU6 report against cross-field consistency rules and collects every failure as a
 * RuleMessage rather than stopping at the first one. Check replaces Messages and returns true at
 * once for Rejection forms. Otherwise it runs the per-period checks in a single loop over
 * ActivityPeriods, comparing each period after the first with values captured from the first.
 * After the loop it runs whole-form checks: month coverage by contributions, overlapping periods,
 * sex against the form activity code, profession detail lookup and debt-repayment extras. The
 * result is true only when no message was added, so callers read Messages afterwards for the
 * details.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;


namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
    /// <summary>
    /// Класс реализует проверку 03 ВзаимосвязиЗначений
    /// </summary>
    public class RulePU6ValuesRelation : IRulePU6, IRulePU6Base {
        /// <summary>
        /// Коды УП, для которых должен быть заполнен доп. параметр 1, а доп. параметр 2 должен быть из диапазона 0-60
        /// </summary>
        private readonly List<string> activityTypeCodesWithExtra2;

        /// <summary>
        /// Коды УП, для которых не должны заполняться доп. параметры
        /// </summary>
        private readonly List<string> activityTypeCodesNoExtra;

        /// <summary>
        /// Коды УП, для которых не требуется заполнение особой отметки 1
        /// </summary>
        private readonly List<string> activityTypeCodesNoSpecialMark;

        /// <summary>
        /// Коды професий среднего медперсонала и воспитателей детских учреждений
        /// </summary>
        private readonly List<int> professionsMedrabs;

        public RulePU6ValuesRelation() {
            Important = false;

            // Codes are matched with List.Contains, which compares strings exactly and
            // case-sensitively, so a code in another case or with surrounding spaces counts as not
            // listed.
            activityTypeCodesWithExtra2 = new List<string>();
            activityTypeCodesWithExtra2.Add("ВОДОЛАЗ");
            activityTypeCodesWithExtra2.Add("ЛЕТСОСТ240");
            activityTypeCodesWithExtra2.Add("ЛЕТСОСТ144");
            activityTypeCodesWithExtra2.Add("ИТСИСП120");
            activityTypeCodesWithExtra2.Add("ИТСВЕР60");
            activityTypeCodesWithExtra2.Add("ИТСИСП50");
            activityTypeCodesWithExtra2.Add("ИТСВЕР25");
            activityTypeCodesWithExtra2.Add("ИТСИСП");
            activityTypeCodesWithExtra2.Add("ИТСВЕР");
            activityTypeCodesWithExtra2.Add("ИНСПЕКТИР");
            activityTypeCodesWithExtra2.Add("БОРТОПЕР20");
            activityTypeCodesWithExtra2.Add("БОРТОПЕР12");
            activityTypeCodesWithExtra2.Add("БОРТПРОВ");

            // A code in this list makes Check report VM_24_104015 when either extra parameter is
            // filled, and only on forms where IsVELLABEX is true.
            activityTypeCodesNoExtra = new List<string>();
            activityTypeCodesNoExtra.Add("СП1");
            activityTypeCodesNoExtra.Add("СП2");
            activityTypeCodesNoExtra.Add("ГОРНОСПАС");
            activityTypeCodesNoExtra.Add("ПОДЗЕМРАБ");
            activityTypeCodesNoExtra.Add("ВЕДПРОФ");
            activityTypeCodesNoExtra.Add("ТЕКСТИЛЬ");
            activityTypeCodesNoExtra.Add("ЛЕТИСПЫТ");
            activityTypeCodesNoExtra.Add("УВД");
            activityTypeCodesNoExtra.Add("ИТС");
            activityTypeCodesNoExtra.Add("ТРАКТОРЖЕН");
            activityTypeCodesNoExtra.Add("ТРАКТОРМУЖ");
            activityTypeCodesNoExtra.Add("ОПЕРАТОР");
            activityTypeCodesNoExtra.Add("АРТИСТ5");
            activityTypeCodesNoExtra.Add("АРТИСТ10");
            activityTypeCodesNoExtra.Add("АРТИСТ15");
            activityTypeCodesNoExtra.Add("ПРОФСПОРТ");
            activityTypeCodesNoExtra.Add("НАЦСБОРН");
            activityTypeCodesNoExtra.Add("МЕДРАБ");
            activityTypeCodesNoExtra.Add("ПЕДРАБ");

            // Codes here are exempt from the VM_24_104019 check; ОПЕРАТОР is not listed but is
            // exempted inside Check for two specific profession codes.
            activityTypeCodesNoSpecialMark = new List<string>();
            activityTypeCodesNoSpecialMark.Add("БОРТОПЕР20");
            activityTypeCodesNoSpecialMark.Add("БОРТОПЕР12");
            activityTypeCodesNoSpecialMark.Add("БОРТПРОВ");
            activityTypeCodesNoSpecialMark.Add("ТРАКТОРЖЕН");
            activityTypeCodesNoSpecialMark.Add("ТРАКТОРМУЖ");
            activityTypeCodesNoSpecialMark.Add("ВОДИТЕЛЬ");
            activityTypeCodesNoSpecialMark.Add("ПОЛЕФАКТ");

            // Only these profession codes, together with IsOKRB false and activity code МЕДРАБ,
            // avoid VM_24_104007 when a complex doctor code is filled.
            professionsMedrabs = new List<int>();
            professionsMedrabs.Add(20425);
            professionsMedrabs.Add(21127);
        }

        public List<RuleMessage> Messages { get; set; }

        public bool Important { get; set; }

        /// <summary>
        /// Метод проверки 03 ВзаимосвязиЗначений
        /// </summary>
        /// <param name="context"></param>
        /// <param name="pu6"></param>
        /// <returns></returns>
        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            // Converts the full context with ToBase and delegates, so both overloads run the same
            // checks and fill the same Messages.
            return Check(context.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase context, PU6DTO pu6) {
            // A new list is assigned on every call, so messages from a previous form are dropped,
            // while a list a caller kept from an earlier call keeps its old contents.
            Messages = new List<RuleMessage>();

            var yearStart = new System.DateTime(pu6.Year, 1, 1);
            // The range ends on the last day of the quarter's final month: Year 2020 and Quarter 2
            // give month 2*3 = 6, so yearEnd is 30 June 2020. A Quarter outside 1..4 gives an
            // invalid month, and DaysInMonth throws ArgumentOutOfRangeException.
            var yearEnd = new System.DateTime(pu6.Year, pu6.Quarter * 3, System.DateTime.DaysInMonth(pu6.Year, pu6.Quarter * 3));

            // These locals hold the first period's values once isFirstUnit is set, and later
            // periods are compared with them. They start as null markers, and no comparison runs
            // before the first period is stored.
            var professionCode = BaseDTO.Int_NullValue;
            var professionSubCode = BaseDTO.Int_NullValue;
            var professionDetailCode = BaseDTO.Int_NullValue;
            var complexDoctorCode = BaseDTO.Int_NullValue;
            var activityType = BaseDTO.String_NullValue;
            var specialMark1 = BaseDTO.String_NullValue;
            var specialMark2 = BaseDTO.String_NullValue;
            var isOKRB = false;


            var isFirstUnit = false;

            // Rejection forms pass without any checks and leave Messages empty.
            if (pu6.PU6Type == PU6Type.Rejection) {
                return true;
            }

            string missingMonths;

            // Every check below runs for every period, and each may add its own message. One
            // period can therefore produce several messages, and the same code can repeat across
            // periods.
            foreach (var unit in pu6.ActivityPeriods) {
                if (BaseDTO.IsNullValue(unit.DateFrom) || BaseDTO.IsNullValue(unit.DateTo)) {
                    // Only a half-filled pair is reported. If both dates are null markers nothing
                    // is added, and if both are set they go on to the ordering and range checks
                    // below.
                    if ((!BaseDTO.IsNullValue(unit.DateFrom)) || (!BaseDTO.IsNullValue(unit.DateTo)))
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104001.Text, pu6.Year, pu6.Quarter),
                            ValidationMessages.VM_24_104001.Code,
                            pu6.Payer,
                            pu6));
                }

                // Date checks are skipped for forms that PU6Helper.IsPU6FormWithEmptyPeriod
                // accepts; otherwise an end date before the start date is reported.
                if (((!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) && (unit.DateTo < unit.DateFrom))) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104002.Text, unit.DateTo.ToShortDateString(),
                            unit.DateFrom.ToShortDateString(), pu6.Year, pu6.Quarter),
                        ValidationMessages.VM_24_104002.Code,
                        pu6.Payer,
                        pu6));
                }

                // A start date before 1 January of the report year is reported.
                if (((!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) && (unit.DateFrom < yearStart))) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104003.Text,
                            Helpers.Formatters.FormatDateToString(unit.DateFrom), pu6.Year, pu6.Quarter),
                        ValidationMessages.VM_24_104003.Code,
                        pu6.Payer,
                        pu6));
                }

                // An end date after the quarter end computed above is reported; for example, 15
                // July fails on a second-quarter report.
                if (((!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) && (unit.DateTo > yearEnd))) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104004.Text, unit.DateTo.ToShortDateString(), pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104004.Code,
                        pu6.Payer,
                        pu6));
                }

                // A profession detail code is accepted only when the period is marked IsOKRB.
                if ((!unit.IsOKRB) && (!BaseDTO.IsNullValue(unit.ProfessionDetailCode))) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104006.Text, unit.ProfessionDetailCode, pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104006.Code,
                        pu6.Payer,
                        pu6));
                }

                // The empty branch allows a complex doctor code only for a listed profession with
                // IsOKRB false and activity МЕДРАБ. In every other case a filled code adds
                // VM_24_104007.
                if (professionsMedrabs.Contains(unit.ProfessionCode) && (!unit.IsOKRB) &&
                    (unit.ActivityTypeCode == "МЕДРАБ")) { }
                else {
                    if (unit.ComplexDoctorCode != BaseDTO.Int_NullValue) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104007.Text, unit.ComplexDoctorCode, pu6.Year,
                                pu6.Quarter),
                            ValidationMessages.VM_24_104007.Code,
                            pu6.Payer,
                            pu6));
                    }
                }


                // A filled complex doctor code with an unlisted profession, or with IsOKRB true,
                // adds VM_24_104008 in addition to the VM_24_104007 from the check above.
                if ((!professionsMedrabs.Contains(unit.ProfessionCode)) || (unit.IsOKRB)) {
                    if (unit.ComplexDoctorCode != BaseDTO.Int_NullValue) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104008.Text, unit.ComplexDoctorCode, pu6.Year,
                                pu6.Quarter),
                            ValidationMessages.VM_24_104008.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

                // With IsOKRB true, a filled complex doctor code also adds VM_24_104009, so such a
                // period collects 104007, 104008 and 104009.
                if ((unit.IsOKRB) && (unit.ComplexDoctorCode != BaseDTO.Int_NullValue)) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104009.Text, unit.ComplexDoctorCode, pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104009.Code,
                        pu6.Payer,
                        pu6));
                }

                // МЕДРАБ and ПЕДРАБ share message VM_24_104011, with the code passed as its first
                // format argument.
                if ((unit.IsOKRB) && (unit.ActivityTypeCode == "МЕДРАБ")) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104011.Text, "МЕДРАБ", pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104011.Code,
                        pu6.Payer,
                        pu6));
                }

                if ((unit.IsOKRB) && (unit.ActivityTypeCode == "ПЕДРАБ")) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104011.Text, "ПЕДРАБ", pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104011.Code,
                        pu6.Payer,
                        pu6));
                }

                // For codes in activityTypeCodesWithExtra2, extra parameter 1 must be filled; the
                // check is skipped for forms with an empty period.
                if (!PU6Helper.IsPU6FormWithEmptyPeriod(pu6) && activityTypeCodesWithExtra2.Contains(unit.ActivityTypeCode) &&
                    (unit.Extra1 == BaseDTO.Int_NullValue)) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104012.Text, unit.ActivityTypeCode, pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104012.Code,
                        pu6.Payer,
                        pu6));
                }

                if (!PU6Helper.IsPU6FormWithEmptyPeriod(pu6) && activityTypeCodesWithExtra2.Contains(unit.ActivityTypeCode)) {
                    // Extra2 must lie in 0..60 inclusive, so 0 and 60 pass while -1 and 61 fail.
                    // The stored value is compared directly, with no null-marker test before it.
                    if ((unit.Extra2 < 0) || (unit.Extra2 > 60)) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104013.Text, unit.ActivityTypeCode, pu6.Year,
                                pu6.Quarter),
                            ValidationMessages.VM_24_104013.Code,
                            pu6.Payer,
                            pu6));
                    }
                }


                // On IsVELLABEX forms, codes that take no extras are reported when either extra is
                // filled.
                if (pu6.IsVELLABEX && activityTypeCodesNoExtra.Contains(unit.ActivityTypeCode)) {
                    if ((!BaseDTO.IsNullValue(unit.Extra1)) || (!BaseDTO.IsNullValue(unit.Extra2))) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104015.Text, unit.ActivityTypeCode, pu6.Year,
                                pu6.Quarter),
                            ValidationMessages.VM_24_104015.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

                if (pu6.IsVELLABEX && (!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) &&
                    (unit.ActivityTypeCode == "ВОДИТЕЛЬ")) {
                    // For ВОДИТЕЛЬ, extra 1 must be exactly 1 or 2, and any other value is
                    // reported.
                    if ((unit.Extra1 != 1) && (unit.Extra1 != 2)) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104016.Text, pu6.Year, pu6.Quarter),
                            ValidationMessages.VM_24_104016.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

                // This check has no IsVELLABEX condition, so a filled extra 2 on ВОДИТЕЛЬ is
                // reported on every form that reaches the loop.
                if ((unit.ActivityTypeCode == "ВОДИТЕЛЬ") &&
                    (unit.Extra2 != BaseDTO.Int_NullValue)) { //  добавление условия про код 'Водитель'
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104017.Text, "ВОДИТЕЛЬ", pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104017.Code,
                        pu6.Payer,
                        pu6));
                }

                // ПОЛЕФАКТ uses the same message VM_24_104017, but only on IsVELLABEX forms.
                if (pu6.IsVELLABEX && (unit.ActivityTypeCode == "ПОЛЕФАКТ") &&
                    (unit.Extra2 != BaseDTO.Int_NullValue)) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104017.Text, "ПОЛЕФАКТ", pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104017.Code,
                        pu6.Payer,
                        pu6));
                }

                // isFirstUnit becomes true only at the end of the first iteration, so comparison
                // starts with the second period. Each later period that differs in any stored
                // field adds its own VM_24_104018.
                if (pu6.IsVELLABEX && isFirstUnit) {
                    if ((professionCode != unit.ProfessionCode) || (professionSubCode != unit.ProfessionSubCode) ||
                        (professionDetailCode != unit.ProfessionDetailCode) ||
                        (complexDoctorCode != unit.ComplexDoctorCode) || (activityType != unit.ActivityTypeCode) ||
                        (specialMark1 != unit.SpecialMark1) || (specialMark2 != unit.SpecialMark2) ||
                        (isOKRB != unit.IsOKRB)) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104018.Text, pu6.Year, pu6.Quarter),
                            ValidationMessages.VM_24_104018.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

                // Special mark 1 must be filled on IsVELLABEX forms unless the activity code is in
                // activityTypeCodesNoSpecialMark.
                if (pu6.IsVELLABEX && BaseDTO.IsNullValue(unit.SpecialMark1) &&
                    (!activityTypeCodesNoSpecialMark.Contains(unit.ActivityTypeCode))) {
                    // ОПЕРАТОР is exempt only with profession code 11895 or 15699. ОПЕРАТОР with
                    // any other profession, and every other unlisted code, still needs special
                    // mark 1.
                    if (((unit.ActivityTypeCode != "ОПЕРАТОР") ||
                         ((unit.ProfessionCode != 11895) && (unit.ProfessionCode != 15699)))) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104019.Text, pu6.Year, pu6.Quarter),
                            ValidationMessages.VM_24_104019.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

                if (pu6.IsVELLABEX) {
                    if ((unit.ActivityTypeCode == "ТЕКСТИЛЬ") ||
                        (unit.ActivityTypeCode == "НАЦСБОРН")) {
                        // Special mark 2 counts as missing only when it equals String_NullValue
                        // exactly.
                        if (unit.SpecialMark2 == BaseDTO.String_NullValue) {
                            Messages.Add(new RuleMessage(RuleMessageType.Other,
                                string.Format(ValidationMessages.VM_24_104020.Text, unit.ActivityTypeCode, pu6.Year,
                                    pu6.Quarter),
                                ValidationMessages.VM_24_104020.Code,
                                pu6.Payer,
                                pu6));
                        }
                    }
                }

                // The first period's values are stored only after all its checks have run, which
                // is why the comparison above skips it.
                if (!isFirstUnit) {
                    isFirstUnit = true;
                    professionCode = unit.ProfessionCode;
                    professionSubCode = unit.ProfessionSubCode;
                    professionDetailCode = unit.ProfessionDetailCode;
                    complexDoctorCode = unit.ComplexDoctorCode;
                    activityType = unit.ActivityTypeCode;
                    specialMark1 = unit.SpecialMark1;
                    specialMark2 = unit.SpecialMark2;
                    isOKRB = unit.IsOKRB;
                }

                // This test reads the form's ActivityTypeCode, not the period's, and adds a
                // message for each period whose extra 1 equals 2. The Rejection condition always
                // holds here because Rejection forms returned before the loop.
                if (pu6.PU6Type != PU6Type.Rejection && pu6.ActivityTypeCode == "ВОДИТЕЛЬ" &&
                    unit.Extra1 == 2) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_118003.Text, pu6.Year, pu6.Quarter),
                        ValidationMessages.VM_118003.Code,
                        pu6.Payer,
                        pu6));
                }

                // ПОЛЕФАКТ must leave extra 1 unfilled, on every form type.
                if ((unit.ActivityTypeCode == "ПОЛЕФАКТ") &&
                    (unit.Extra1 != BaseDTO.Int_NullValue)) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104024.Text, "ПОЛЕФАКТ", pu6.Year,
                            pu6.Quarter),
                        ValidationMessages.VM_24_104024.Code,
                        pu6.Payer,
                        pu6));
                }
            }

            // Month coverage is checked once per form after the loop. missingMonths can still be
            // null when the rule fails, and string.Format then renders it as empty text.
            if (pu6.IsVELLABEX && (!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) && (!IsRule5Valid(pu6, out missingMonths))) {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_24_104005.Text, missingMonths, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_24_104005.Code,
                    pu6.Payer,
                    pu6));
            }

            // Overlapping periods produce one message per form, not one per crossing pair.
            if ((!PU6Helper.IsPU6FormWithEmptyPeriod(pu6)) && (!IsRule15Valid(pu6))) {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    string.Format(ValidationMessages.VM_24_104014.Text, pu6.Year, pu6.Quarter),
                    ValidationMessages.VM_24_104014.Code,
                    pu6.Payer,
                    pu6));
            }

            // The sex check runs only on the server and only when person data is loaded, and it
            // uses the form-level activity code.
            if ((pu6.PU6Type != PU6Type.Rejection))
                if (context.ValidationLocation == ValidationLocation.SERVER && pu6.Person != null) {
                    var personSex = pu6.Person.Sex;
                    // && binds tighter than ||, so each code pairs with its own sex test:
                    // ТЕКСТИЛЬ, ТРАКТОРЖЕН and ОПЕРАТОР require Female, and ТРАКТОРМУЖ requires
                    // Male.
                    if (pu6.ActivityTypeCode == "ТЕКСТИЛЬ" &&
                        personSex != PersonSex.Female
                        || pu6.ActivityTypeCode == "ТРАКТОРЖЕН" &&
                        personSex != PersonSex.Female
                        || pu6.ActivityTypeCode == "ОПЕРАТОР" &&
                        personSex != PersonSex.Female
                        || pu6.ActivityTypeCode == "ТРАКТОРМУЖ" && personSex != PersonSex.Male) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.VM_24_104022.Text, pu6.Year, pu6.Quarter),
                            ValidationMessages.VM_24_104022.Code,
                            pu6.Payer,
                            pu6));
                    }
                }

            if (pu6.ProfessionDTO != null && pu6.ProfessionDTO.ProfessionDetail != null) {
                var profDetail = pu6.ProfessionDTO.ProfessionDetail;
                // The detail type code must equal OKRBCode divided by 10000 in integer division;
                // for example, 123456 gives 12. Because of ||, the ProfessionDetailDB lookup runs
                // only when the type codes already match.
                if (profDetail.ProfessionDetailTypeCode != pu6.ProfessionDTO.OKRBCode / 10000 ||
                    context.ProfessionDetailDB.GetProfessionDetail(profDetail.ProfessionDetailCode,
                        profDetail.ProfessionDetailTypeCode) == null) {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                        string.Format(ValidationMessages.VM_24_104023.Text, pu6.Year, pu6.Quarter),
                        ValidationMessages.VM_24_104023.Code,
                        pu6.Payer,
                        pu6));
                }
            }
            // Runs for every form that reaches this point, regardless of IsVELLABEX.
            if (!IsExtraValidForDebtPU6(pu6)) {
                Messages.Add(new RuleMessage(RuleMessageType.Other,
                    ValidationMessages.VM_24_104021.Text,
                    ValidationMessages.VM_24_104021.Code,
                    pu6.Payer,
                    pu6));
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// Проверка отчета ПУ-6 на соответствие правилу 5
        /// </summary>
        /// <param name="pu6"></param>
        /// <param name="outMonth">Месяцы периодов стажа, по которым нет взносов, через запятую</param>
        /// <returns></returns>
        private static bool IsRule5Valid(PU6DTO pu6, out string outMonth) {
            // outMonth is assigned first because an out parameter must be set on every return
            // path, including the early ones.
            outMonth = null;
            var ruleValid = true;

            if (pu6.PU6Type == PU6Type.Rejection) {
                return true;
            }

            // With no periods there is nothing to compare, so the rule holds even when
            // contributions exist.
            if (pu6.ActivityPeriods == null || pu6.ActivityPeriods.Count == 0) {
                return true;
            }

            var unitMonths = new List<int>();

            foreach (var unit in pu6.ActivityPeriods) {
                // Months from all periods are concatenated, so a month covered by two periods
                // appears twice; duplicates are removed only in the count and the report below.
                unitMonths = unitMonths.Concat(Period.MonthsListInPeriod(unit.DateFrom, unit.DateTo)).ToList();
            }

            // Every contribution must fall in some period month. Contributions is read without a
            // null test, unlike ActivityPeriods.
            foreach (var contribution in pu6.Contributions) {
                if (!unitMonths.Contains(contribution.Month)) {
                    ruleValid = false;
                }
            }

            // The number of contributions must equal the number of distinct period months. Periods
            // covering months 1-3 with contributions for 1 and 2 fail, since 2 differs from 3.
            if (pu6.Contributions.Count != unitMonths.Distinct().Count()) {
                ruleValid = false;
            }

            if (!ruleValid) {
                var missingMonths = new StringBuilder();
                // Only period months without a contribution are listed; with months 1-3 and
                // contributions for 1 and 2, the list is 3. A contribution outside the periods
                // fails the rule but adds nothing here, so outMonth can stay null.
                foreach (var activityMonth in unitMonths.Distinct()) {
                    var month = activityMonth;
                    if (pu6.Contributions.Find(c => c.Month == month) == null) {
                        missingMonths.Append(string.Format("{0},", month));
                    }
                }

                // Drops the trailing comma, turning "1,3," into "1,3".
                if (missingMonths.Length > 1) {
                    missingMonths = missingMonths.Remove(missingMonths.Length - 1, 1);
                    outMonth = missingMonths.ToString();
                }
            }

            return ruleValid;
        }

        /// <summary>
        /// Проверка отчета ПУ-6 на соответствие правилу 15
        /// </summary>
        /// <param name="pu6"></param>
        /// <returns></returns>
        private static bool IsRule15Valid(PU6DTO pu6) {
            // Only the yes/no result of the helper is used; the two crossing periods it returns
            // are discarded.
            ActivityPeriodDTO ap1, ap2;
            return !ActivityPeriodsHelper.IsActivityPeriodsCrossing(pu6.ActivityPeriods, out ap1, out ap2);
        }

        /// <summary>
        /// Проверяет, верно ли проставлены первый и второй доп. параметры у ПУ в формах корректировок погашения задолженности
        /// </summary>
        /// <param name="pu6">Форма ПУ6 для проверки</param>
        /// <returns></returns>
        private static bool IsExtraValidForDebtPU6(PU6DTO pu6) {
            if (pu6.IsDebtRepayments && pu6.PU6Type != PU6Type.Rejection) { //проверка только на корректирующих и не отменяющих
                foreach (var unit in pu6.ActivityPeriods) {
                    // Codes mapped in DictionaryRuleForExtra2 to any value other than 2 must have
                    // both extras unfilled. Codes missing from the dictionary or mapped to 2 are
                    // not checked, and the first offending period ends the scan with false.
                    if (ActivityTypeCodes.DictionaryRuleForExtra2.ContainsKey(unit.ActivityTypeCode) && ActivityTypeCodes.DictionaryRuleForExtra2[unit.ActivityTypeCode] != 2) {
                            if ((!BaseDTO.IsNullValue(unit.Extra1)) || (!BaseDTO.IsNullValue(unit.Extra2))) {
                                return false;
                            }
                    }
                }
            }
            return true;
        }
    }
}
