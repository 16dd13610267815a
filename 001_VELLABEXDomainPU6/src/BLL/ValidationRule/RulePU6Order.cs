/*
 * Validates the order in which a payer's PU-6 forms are submitted in a pack. Check(context, pack)
 * first rejects a pack whose number already exists for the payer. It then runs per-form checks
 * that compare each form with the previous one from PU6DB and with the current reporting period.
 * Check(context, pack) stores the pack, context and current reporting period in fields that
 * CheckOrder and IsError_NottExistsFormBeforePensionForm read, so those must run after it. Periods
 * are compared as Year * 4 + Quarter, so consecutive quarters differ by one: 2010 Q4 = 8044 and
 * 2011 Q1 = 8045.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.PU6;
using VELLABEX.Domain.PU6.BLL.PU6.Interfaces;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DAL.DAS;
using VELLABEX.Domain.PU6.DAL.DBLocator;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Правило по порядковой проверке для пачки ПУ-6
    /// </summary>
    public class RulePU6Order : IRulePack
    {
        public List<RuleMessage> Messages { get; set; }
        public Boolean Important { get; set; }
        private PackDTO Pack { get; set; }

        private IReportingPeriod2 _curReportingPeriod;
        private PU6ValidationContext _context;
        public RulePU6Order()
        {
            Important = false;
            Pack = null;
            Messages = new List<RuleMessage>();
        }

        public Boolean Check(PU6ValidationContext context, PackDTO pack)
        {
            Messages.Clear();
            Pack = pack;
            _context = context;
            _curReportingPeriod = context.ReportingPeriods.CurrentRepotingPeriod;
            // A duplicate pack number gives a single message and returns at once, so none of the
            // forms is checked.
            if (IsPackNumberExists(context.PackDB, pack))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6Order_116002.Text, ValidationMessages.PU6Order_116002.Code, pack.Payer) { Pack = pack });
                return false;
            }
            else
            {
                foreach (PU6DTO pu6 in pack.PU6Forms)
                {
                    // Messages from all forms accumulate, and the pack passes only if no form
                    // added one.
                    Check(context, pu6);
                }
            }
            return Messages.Count == 0;
        }

        private void Check(PU6ValidationContext context, PU6DTO pu6)
        {
            PU6DTO prevPU6;
            // If the person is missing, the form gets one message and skips both order checks,
            // because there is no previous form to compare with.
            try
            {
                prevPU6 = context.PU6DB.GetPrevPU6(pu6);
            }
            catch (PersonMissingException ex)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.pu1_110001.Text, ex.Message), ValidationMessages.pu1_110001.Code, pu6.Payer, pu6));
                return;
            }
            //3.1.4.2.1.1 Проверка 84: Нарушение последовательности представления отчётности
            if (!CheckOrder(pu6, prevPU6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6Order_116001.Text, ValidationMessages.PU6Order_116001.Code, null, pu6) { Pack = Pack });
            }
            //3.1.4.2.1.2 Проверка 85: Не представлены формы с периодом деятельности, предшествующим форме пенсионного назначения
            if (IsError_NottExistsFormBeforePensionForm(pu6, prevPU6))
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, string.Format(ValidationMessages.PU6Order_116003.Text, (pu6.Year), (pu6.Quarter)
                                            , context.ReportingPeriods.CurrentRepotingPeriod.ReportYear, context.ReportingPeriods.CurrentRepotingPeriod.ReportQuarter)
                                            , ValidationMessages.PU6Order_116003.Code, null, pu6) { Pack = Pack });
            }

        }

        private Boolean CheckOrder(PU6DTO pu6, PU6DTO prevPU6)
        {
            // For a pension assignment, the form is never allowed to be earlier than the previous
            // form. While IsNowReportingPeriodForIForms is true, it must be exactly one quarter
            // after the current reporting period; the exception is Q4 of the previous calendar
            // year, which is accepted from 1 to 22 January. Otherwise it must equal the current
            // reporting period.
            if (pu6.PU6Type == PU6Type.PensionAssignment)
            {
                //нельзя отдавать пенсионное назначение задним числом
                if (prevPU6 != null && (pu6.Year * 4 + pu6.Quarter) < (prevPU6.Year * 4 + prevPU6.Quarter))
                    return false;

                if (_context.ReportingPeriods.IsNowReportingPeriodForIForms() && (pu6.Year * 4 + pu6.Quarter) <= (_curReportingPeriod.ReportYear * 4 + _curReportingPeriod.ReportQuarter))
                {
                    if (!(
                        ((pu6.PU6Type == PU6Type.PensionAssignment) ||
                        (pu6.PU6Type == PU6Type.PensionAssignmentDebt)) &&
                        pu6.Quarter == 4 && pu6.Year == DateTime.Today.Year - 1 &&
                        DateTime.Today.Month == 1 && DateTime.Today.Day <= 22))
                        return false;
                }

                //если отчетный период = 123, и пу-6 = 234 года, проверка не пройдена (это может позволить
                //не сдать корректировки за 234 год, т.к. компонентный документ уже не будет кореектироваться)
                if (_context.ReportingPeriods.IsNowReportingPeriodForIForms() && (pu6.Year * 4 + pu6.Quarter) > (_curReportingPeriod.ReportYear * 4 + _curReportingPeriod.ReportQuarter) + 1)
                    return false;

                if (!_context.ReportingPeriods.IsNowReportingPeriodForIForms())
                    if ((pu6.Year != _curReportingPeriod.ReportYear) || (pu6.Quarter != _curReportingPeriod.ReportQuarter))
                        return false;
            }

            // A correction must be a Q4 form for a year before the current calendar year. It must
            // follow a previous Q4 form that has IsVELLABEX set and is neither kind of pension
            // assignment.
            if (pu6.PU6Type == PU6Type.Correction)
            {
                if (pu6.Year >= DateTime.Today.Year)
                    return false;
                if (pu6.Quarter != 4)
                    return false;
                if (prevPU6 == null)
                    return false;
                if (prevPU6.Quarter != 4)
                    return false;
                if (!prevPU6.IsVELLABEX)
                    return false;
                if ((prevPU6.PU6Type == PU6Type.PensionAssignment) || (prevPU6.PU6Type == PU6Type.PensionAssignmentDebt))
                    return false;
            }
            // A rejection needs a previous form with the same quarter number; the year is not
            // compared.
            if (pu6.PU6Type == PU6Type.Rejection)
            {
                if (prevPU6 == null)
                    return false;
                if (pu6.Quarter != prevPU6.Quarter)
                    return false;
            }
            // For an initial form, each step below can fail the form. A previous form of the same
            // year and quarter is allowed only if it is a rejection, a pension assignment or an
            // initial form.
            if (pu6.PU6Type == PU6Type.Initial)
            {
                if (prevPU6 != null && !(new PU6Type[] { PU6Type.Rejection, PU6Type.PensionAssignment, PU6Type.Initial }.Contains(prevPU6.PU6Type)))
                    if (prevPU6.Year == pu6.Year && prevPU6.Quarter == pu6.Quarter)
                        return false;

                // When IsNowReportingPeriodForIForms is false, forms for the current report year
                // or later are refused. This applies to debt repayments of payers without
                // IsLiquidatedState and to other forms of payers with neither IsLiquidatedState
                // nor IsLiquidated.
                if ((!_context.ReportingPeriods.IsNowReportingPeriodForIForms()) && pu6.IsDebtRepayments && !pu6.Payer.IsLiquidatedState && pu6.Year >= _curReportingPeriod.ReportYear)
                    return false;
                if ((_context.ReportingPeriods.IsNowReportingPeriodForIForms()) && (pu6.Year * 4 + pu6.Quarter) > (_curReportingPeriod.ReportYear * 4 + _curReportingPeriod.ReportQuarter))
                    return false;
                if ((!pu6.Payer.IsLiquidatedState) && (!pu6.Payer.IsLiquidated) && !_context.ReportingPeriods.IsNowReportingPeriodForIForms() && !pu6.IsDebtRepayments && pu6.Year >= _curReportingPeriod.ReportYear)
                    return false;

                // A form for an earlier year must be for Q4. A form that is not a debt repayment
                // is also refused if the previous form is a Q4 form other than a pension
                // assignment.
                if (pu6.Year < _curReportingPeriod.ReportYear && (pu6.Quarter != 4))
                    return false;

                if (!pu6.IsDebtRepayments)
                {
                    if (pu6.Year < _curReportingPeriod.ReportYear && prevPU6 != null
                        && prevPU6.Quarter == 4 && prevPU6.PU6Type != PU6Type.PensionAssignment)
                        return false;
                }
                if (prevPU6 != null)
                {
                    if ((pu6.Year * 4 + pu6.Quarter) < (prevPU6.Year * 4 + prevPU6.Quarter))
                        return false;
                }

                // Only quarter numbers are compared here. With a current quarter of 3, a form for
                // quarter 1 or 2 of a non-liquidated payer fails whatever its year.
                if (!pu6.Payer.IsLiquidated && (pu6.Quarter < _curReportingPeriod.ReportQuarter))
                    return false;

                if (pu6.IsDebtRepayments && prevPU6 == null)
                    return false;
            }

            //3.1.4.2.5.	Правила двухфакторной валидации 
            // проверка на дату ликвидации
            if (pu6.Payer.IsLiquidated)
            {
                // This step applies to every form type. For a liquidated payer without a
                // successor-type child payer, the form fails once the current reporting period is
                // later than the quarter of the liquidation decision. For example, if
                // Period.GetQuarter gives Q2 for a 2011 decision (8046), a reporting period of
                // 2011 Q3 (8047) fails.
                if (!pu6.Payer.HasChildPayer ||
                     (pu6.Payer.HasChildPayer &&
                       ((pu6.Payer.ChildPayerType != ChildPayerType.филиал_правопреемник) && (pu6.Payer.ChildPayerType != ChildPayerType.представительство_правопреемник) && (pu6.Payer.ChildPayerType != ChildPayerType.правопреемник))
                     )
                   )
                {
                    int currQuarter = Period.GetQuarter(pu6.Payer.LiqSolutionDate.Month);
                    Int32 currYear = pu6.Payer.LiqSolutionDate.Year;
                    if ((_curReportingPeriod.ReportQuarter + _curReportingPeriod.ReportYear * 4) > (currQuarter + currYear * 4))
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reports an error for a pension-assignment form while IsNowReportingPeriodForIForms is
        /// true when the form does not directly follow earlier forms. It reads _context, so it must
        /// run after Check(context, pack).
        /// </summary>
        public Boolean IsError_NottExistsFormBeforePensionForm(PU6DTO pu6, PU6DTO prevPU6)
        {
            if (pu6.PU6Type != PU6Type.PensionAssignment && pu6.PU6Type != PU6Type.PensionAssignmentDebt)
                return false;

            if (!_context.ReportingPeriods.IsNowReportingPeriodForIForms())
                return false;

            // A form at or before the current reporting period is always an error. A form after it
            // with no previous form is never one.
            if ((pu6.Year * 4 + pu6.Quarter) <= _context.ReportingPeriods.CurrentRepotingPeriod.ReportYQ)
                return true;

            if (prevPU6 == null)
                if ((pu6.Year * 4 + pu6.Quarter) > _context.ReportingPeriods.CurrentRepotingPeriod.ReportYQ)
                    return false;

            // koef is 0 when the previous form is itself a pension assignment, which allows the
            // same quarter, and 1 otherwise, which requires the quarter just before. For example,
            // a form for 2012 Q2 (8050) passes after an initial form for 2012 Q1 (8049) but not
            // after one for 2011 Q4 (8048).
            int koef = 1;
            if (prevPU6.PU6Type == PU6Type.PensionAssignment || prevPU6.PU6Type == PU6Type.PensionAssignmentDebt)
                koef = 0;

            if ((prevPU6.Year * 4 + prevPU6.Quarter) == (pu6.Year * 4 + pu6.Quarter) - koef)
                return false;

            return true;
        }

        private static Boolean IsPackNumberExists(IPackDB packDB, PackDTO pack)
        {
            // Without a pack database, the pack number is treated as unused.
            if (packDB == null)
                return false;
            return packDB.IsPackNumExists(pack.PayerId, pack.PackNum);

        }
    }
}
