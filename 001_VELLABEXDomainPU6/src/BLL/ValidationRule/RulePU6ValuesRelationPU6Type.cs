/*
 * Checks that a PU-6 record's type (rejection or other) agrees with its monthly rows, activity
 * periods and Contribution value, and adds a RuleMessage for each violation. Check creates a new
 * Messages list and passes records without IsVELLABEX unchecked. It then runs record-level checks
 * and walks every activity period, applying per-period checks directly and through IsRule6Valid
 * and IsRule7Valid. It returns true only when nothing was added. SplitActivityPeriods is a
 * separate static helper that Check does not call: it cuts each activity period into month-sized
 * Period pieces, all set in the year of the first period.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка значений, связанных с видом ПУ-6
    /// <remarks>Работает только для СПВ</remarks>
    /// </summary>
    public class RulePU6ValuesRelationPU6Type : IRulePU6, IRulePU6Base
    {
        #region Реализация IRulePU6

        /// <summary>
        /// Результат работы правила
        /// </summary>
        public List<RuleMessage> Messages { get; set; }

        /// <summary>
        /// Признак важного правила
        /// </summary>
        public bool Important { get; set; }

        /// <summary>
        /// Конструктор правила
        /// </summary>
        public RulePU6ValuesRelationPU6Type()
        {
            // Messages is left unset here, and each Check call creates it.
            this.Important = false;
        }

        /// <summary>
        /// Проверить правило на корректность
        /// </summary>
        /// <param name="context">Контекст проверки ПУ-6</param>
        /// <param name="pu6">ПУ-6, для которой производится проверка</param>
        /// <returns></returns>
        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            // Converts the full context to its base interface and delegates, so both overloads
            // share one body.
            return Check(context.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase context, PU6DTO pu6)
        {
            // A fresh list per call keeps earlier results out, and the early return below still
            // leaves an empty list.
            this.Messages = new List<RuleMessage>();

            if (!pu6.IsVELLABEX)
                return true;

            #region Для ПУ-6 аннулирования у нас нет начислений и сроков

            // A rejection may have a null or empty row list, and any rows at all are reported.
            if (pu6.PU6Type == PU6Type.Rejection &&
                (pu6.Contributions != null && pu6.Contributions.Count > 0))
            {
                var message = String.Format(ValidationMessages.VM_25_105001.Text, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105001.Code, pu6.Payer, pu6));
            }
            #endregion

            #region Для ПУ-6 остальных видов у нас есть минимум 1 срок работы

            // Non-rejection records need at least one activity period, and ActivityPeriods is read
            // directly, so it is expected to be non-null.
            if (pu6.PU6Type != PU6Type.Rejection && pu6.ActivityPeriods.Count < 1)
            {
                var message = String.Format(ValidationMessages.VM_25_105002.Text, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105002.Code, pu6.Payer, pu6));
            }
            #endregion

            #region Для ПУ-6 остальных видов страховые взносы больше или равно 0

            // Only a negative Contribution is reported, and zero passes.
            if (pu6.PU6Type != PU6Type.Rejection && (pu6.Contribution < 0))
            {
                var message = String.Format(ValidationMessages.VM_25_105003.Text, pu6.Year, pu6.Quarter);
                Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105003.Code, pu6.Payer, pu6));
            }
            #endregion

            #region Для ПУ-6 аннулирования срок только 1 (или 2 (ОХОТА+ЛОВЛЯ))

            // A rejection normally has exactly one period. Two periods are accepted only when they
            // carry the two specific codes tested below, in either order, and any other count,
            // zero included, is reported.
            if (pu6.PU6Type == PU6Type.Rejection && pu6.ActivityPeriods.Count != 1)
            {
                // The condition is true unless the two codes match one of the two orders. Equals
                // is called on the codes, so with two periods both codes are expected to be
                // non-null.
                if (pu6.ActivityPeriods.Count != 2 ||
                    ((!pu6.ActivityPeriods[0].ActivityTypeCode.Equals("БОРТОПЕР12") || !pu6.ActivityPeriods[1].ActivityTypeCode.Equals("БОРТОПЕР20")) &&
                    (!pu6.ActivityPeriods[0].ActivityTypeCode.Equals("БОРТОПЕР20") || !pu6.ActivityPeriods[1].ActivityTypeCode.Equals("БОРТОПЕР12"))))
                {
                    var message = String.Format(ValidationMessages.VM_25_105004.Text, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105004.Code, pu6.Payer, pu6));
                }
            }
            #endregion

            #region Проверяем срок деятельности

            // Each period is checked on its own, so one record can produce several messages with
            // the same code.
            foreach (var t in pu6.ActivityPeriods)
            {
                #region Для ПУ-6 аннулирования только код профессии, породы, вида деятельности (ГруппаТестируемыеПоля_ЗапрещёнПустой и ГруппаТестируемыеПоля_КодПрофессии)

                // For rejections, every period needs both a profession code and an activity type
                // code, and either one equal to its null marker is reported.
                if (pu6.PU6Type == PU6Type.Rejection &&
                    ((t.ProfessionCode == BaseDTO.Int_NullValue) ||
                    (t.ActivityTypeCode == BaseDTO.String_NullValue)))
                {
                    var message = String.Format(ValidationMessages.VM_25_105005.Text, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105005.Code, pu6.Payer, pu6));
                }

                #endregion

                #region Для ПУ-6 остальных видов проверяем, что срок может быть пустым только у охотоведов и охр.морзверя (ГруппаТестируемыеПоля_ПустойНеДопускается)

                if (pu6.PU6Type != PU6Type.Rejection && !IsRule6Valid(pu6, t))
                {
                    var message = String.Format(ValidationMessages.VM_25_105006.Text, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105006.Code, pu6.Payer, pu6));
                }

                #endregion

                #region Для ПУ-6 остальных видов проверяем, что вид работ может быть пустым только у вида деятельности, отличающегося от ВОДИТЕЛЬ (ГруппаТестируемыеПоля_ПослеПустойНеДопускается)

                if (pu6.PU6Type != PU6Type.Rejection && !IsRule7Valid(pu6, t))
                {
                    // The message names the activity type code of the period that fails.
                    var message = String.Format(ValidationMessages.VM_25_105007.Text, t.ActivityTypeCode, pu6.Year, pu6.Quarter);
                    Messages.Add(new RuleMessage(RuleMessageType.Other, message, ValidationMessages.VM_25_105007.Code, pu6.Payer, pu6));
                }
                #endregion
            }

            #endregion

            return (Messages.Count == 0);
        }
        #endregion

        #region Вспомогательные функции

        /// <summary>
        /// Проверка правила 6
        /// Для ПУ-6 остальных видов проверяем, что срок может быть пустым только у охотоведов и охр.морзверя (ГруппаТестируемыеПоля_ПустойНеДопускается)
        /// </summary>
        /// <returns>Признак корректности</returns>
        private static bool IsRule6Valid(PU6DTO pu6, ActivityPeriodDTO t)
        {
            // A period with both dates filled always passes, and one with exactly one date missing
            // always fails, because the expression below requires both to be missing.
            if (BaseDTO.IsNullValue(t.DateFrom) || BaseDTO.IsNullValue(t.DateTo))
            {
                // With both dates empty, the period passes only if all of these hold: the record
                // has no monthly rows, Contribution is positive, and there is one period or the
                // two-code pair in either order. The period must also have an activity type code,
                // and the record's profession must have an OKRB code. For example, one period, no
                // rows, Contribution 500 and filled codes pass, but the same record with one
                // monthly row fails.
                return BaseDTO.IsNullValue(t.DateFrom) && BaseDTO.IsNullValue(t.DateTo) && pu6.PU6Type != PU6Type.Rejection &&
                    (pu6.Contributions == null || pu6.Contributions.Count == 0) && pu6.Contribution > 0 &&
                    (
                    (pu6.ActivityPeriods.Count == 1) ||
                    ((pu6.ActivityPeriods.Count == 2) &&
                    ((pu6.ActivityPeriods[0].ActivityTypeCode == "БОРТОПЕР12" && pu6.ActivityPeriods[1].ActivityTypeCode == "БОРТОПЕР20") ||
                    (pu6.ActivityPeriods[0].ActivityTypeCode == "БОРТОПЕР20" && pu6.ActivityPeriods[1].ActivityTypeCode == "БОРТОПЕР12")))
                    ) && !BaseDTO.IsNullValue(t.ActivityTypeCode) && !BaseDTO.IsNullValue(pu6.ProfessionDTO.OKRBCode);
            }

            return true;
        }

        /// <summary>
        /// Проверка правила 7
        /// Для ПУ-6 остальных видов проверяем, что вид работ может быть пустым только у вида деятельности, отличающегося от ВОДИТЕЛЬ (ГруппаТестируемыеПоля_ПослеПустойНеДопускается)
        /// </summary>
        /// <returns>Признак корректности</returns>
        private static bool IsRule7Valid(PU6DTO pu6, ActivityPeriodDTO t)
        {
            // Only a missing Extra1 can fail. Rejection records then pass, and other records pass
            // only if the activity type code is not "ВОДИТЕЛЬ".
            if (BaseDTO.IsNullValue(t.Extra1))
            {
                return pu6.PU6Type == PU6Type.Rejection || (pu6.PU6Type != PU6Type.Rejection && t.ActivityTypeCode != "ВОДИТЕЛЬ");
            }

            return true;
        }

        /// <summary>
        /// Разбивает массив сроков деятельности ПУ-6
        /// </summary>
        /// <param name="activityPeriods">Сроки деятельности ПУ-6</param>
        /// <returns></returns>
        public static List<Period> SplitActivityPeriods(List<ActivityPeriodDTO> activityPeriods)
        {
            var retList = new List<Period>();

            // Null or empty input throws ArgumentException instead of returning an empty list.
            if (activityPeriods == null || activityPeriods.Count == 0)
                throw new ArgumentException();

            List<int> periods;
            // Every piece uses the year of the first period's start date, so periods from other
            // years are placed in that year.
            var year = activityPeriods[0].DateFrom.Year;
            foreach (var t in activityPeriods)
            {
                // The returned list is used as month numbers, with the first entry as the start
                // month and the last entry as the end month.
                periods = Period.MonthsListInPeriod(t.DateFrom, t.DateTo);
                // Длина только 1
                if (periods.Count == 1)
                {
                    // A period inside one month keeps its own start and end days, e.g. 5 to 20
                    // March gives one piece, 5–20 March.
                    retList.Add(new Period(new DateTime(year, periods[0], t.DateFrom.Day),
                                          new DateTime(year, periods[0], t.DateTo.Day)));

                }
                else
                {
                    // Начальный месяц не полон
                    retList.Add(new Period(new DateTime(year, periods[0], t.DateFrom.Day),
                                          new DateTime(year, periods[0], DateTime.DaysInMonth(year, periods[0]))));
                    // Проходим промежуточные полные месяца
                    for (var j = 1; j < periods.Count - 1; j++)
                    {
                        // Middle months are taken whole, from day 1 to the month's last day. For
                        // example, 10 January to 15 March gives 10–31 January, 1 February to its
                        // last day in that year, and 1–15 March.
                        retList.Add(new Period(new DateTime(year, periods[j], 1),
                                              new DateTime(year, periods[j], DateTime.DaysInMonth(year, periods[j]))));
                    }
                    // Конечный месяц не полон
                    retList.Add(new Period(new DateTime(year, periods[periods.Count - 1], 1),
                                          new DateTime(year, periods[periods.Count - 1], t.DateTo.Day)));
                }
            }

            return retList;
        }
        #endregion
    }
}
