/*
 * Reports PU6 forms filed for a payer marked as liquidated. It flags a form whose year is later
 * than the liquidation decision year, and each activity period that ends on or after the
 * liquidation decision date. Two exemptions let such a form pass before these checks, and both
 * need a liquidated payer that has a child payer of one of the three listed ChildPayerType values.
 * The first is a rejection whose previous saved form is a debt-repayment form. The second is a
 * payer without the registration and liquidation date check flag, when the context marks the check
 * as coming from recontrol. Messages is rebuilt on each call, and the rule passes when none were
 * added.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка плательщика на наличие признака ликвидации
    /// </summary>
    public class RulePU6LiquidatedPayer : IRulePU6, IRulePU6Base
    {
        public bool Important { get; set; }

        public RulePU6LiquidatedPayer()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }
        #region IRulePU6 Members

        public List<RuleMessage> Messages { get; set; }

        #endregion
        #region IRule Members

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            return Check(validationContext.ToBase(), pu6);
        }

        public bool Check(IPU6ValidationContextBase validationContext, PU6DTO pu6)
        {
            Messages = new List<RuleMessage>();
            // A form without a payer, or whose payer is not marked liquidated, passes with an
            // empty message list.
            if (pu6.Payer == null)
                return true;

            if (!pu6.Payer.IsLiquidated)
                return true;

            if (pu6.Payer.IsLiquidated && pu6.Payer.HasChildPayer)
            {
                if (pu6.Payer.ChildPayerType == ChildPayerType.филиал_правопреемник || 
                    pu6.Payer.ChildPayerType == ChildPayerType.представительство_правопреемник ||
                    pu6.Payer.ChildPayerType == ChildPayerType.правопреемник)
                {
                    if (pu6.PU6Type == PU6Type.Rejection)
                    {
                        // Uses the PU6 store from the base context. If there is no previous form,
                        // or it is not a debt-repayment form, the later checks still run.
                        var prevPu6 = validationContext.PU6DBBase.GetPrevPU6(pu6);
                        if (prevPu6 != null && prevPu6.IsDebtRepayments)
                        {
                            return true;
                        }
                    }
                }
            }

            //Если плательщик ликвидирован И унаследован от другого ликвидированный плательщика
            //И тип плательщика - органзиация предоставляющая аудиторские услуги (филиал, представительство),
            //И не стоит признак проверять даты регистрации и ликвидации плательщика - ИСК
            //Тогда разрешить обработку нашего документа из ИСК
            if (pu6.Payer.IsLiquidated && pu6.Payer.HasChildPayer)
            {
                if (pu6.Payer.ChildPayerType == ChildPayerType.филиал_правопреемник ||
                    pu6.Payer.ChildPayerType == ChildPayerType.представительство_правопреемник ||
                    pu6.Payer.ChildPayerType == ChildPayerType.правопреемник)
                {
                    if (!pu6.Payer.IsCheckRegAndLiqDates)
                    {
                        if (validationContext.IsCheckFromRecontrol == true)
                        return true;
                    }
                }
            }

            // The year check applies only to forms with IsVELLABEX set that are not debt
            // repayments. It compares years alone, so a liquidation in year N flags a form for
            // year N+1 but not one for year N.
            if (pu6.IsVELLABEX && !pu6.IsDebtRepayments)
            {
                if (pu6.Year > pu6.Payer.LiqSolutionDate.Year)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                string.Format(ValidationMessages.LiquidatedPayer_113001.Text, pu6.Year, pu6.Quarter, pu6.Payer.LiqSolutionDate.ToShortDateString()),
                                                ValidationMessages.LiquidatedPayer_113001.Code, pu6.Payer, pu6));
                }
            }
            // The period check runs for every form, whatever its IsVELLABEX or debt-repayment
            // flags. A period ending exactly on the liquidation decision date is already flagged,
            // and each such period gets its own message.
            foreach (var ap in pu6.ActivityPeriods)
            {
                if (ap.DateTo >= pu6.Payer.LiqSolutionDate)
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other,
                                                 string.Format(ValidationMessages.LiquidatedPayer_113002.Text, ap.DateFrom.ToShortDateString(), ap.DateTo.ToShortDateString(),
                                                 pu6.Year, pu6.Quarter, pu6.Payer.LiqSolutionDate.ToShortDateString()),
                                                 ValidationMessages.LiquidatedPayer_113002.Code, pu6.Payer, pu6));
                }
            }
            return Messages.Count == 0;
        }

        #endregion
    }

}
