using System;
using System.Linq;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DAL.DBLocator;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// Проверка лицевого счёта (ЛС) страхователя на отсутствие пересечение периода сотрудника с периодами в других версиях ПУ-6 и ЛС
    /// </summary>
    public class RulePU6PeriodsCrossingWithLSZL : IRuleLS
    {
        public List<RuleMessage> Messages { get; set; }
        public Boolean Important { get; set; }
        public RulePU6PeriodsCrossingWithLSZL()
        {
            Important = false;
        }
        /// <summary>1.13.11  Проверка на отсутствие пересечение периода сотрудника с периодами в других версиях ПУ-6</summary>
        public Boolean Check(PU6ValidationContext context, LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            Messages = new List<RuleMessage>();
            CheckPeriodsCrossing(context, lszl, year);
            return Messages.Count == 0;
        }
        /// <summary>
        /// Проверяет на пересечение периодов деятельности по индивидуальному лицевому счету
        /// Cравнивает информацию в каждом ПУ-6 
        /// Cравнивает период пу-6 для типов операций 1-6,11 и информацию в лицевых счетах 2000-2004
        /// При передаче сведений ПУ-6 необходимо проверить на пересечения периодов деятельности по ИЛС из
        /// - ПУ-6 (для типов операций 1-6,11)
        /// - Лицевых счетов из 00-2004 (данные 2000-2004) (если признак обработки учтённых сведений = ложь)
        /// </summary>
        private void CheckPeriodsCrossing(PU6ValidationContext context, LSZL lszl, int curFormYear)
        {
            //Получение набора ПУ-6 и ЛС из БД
            List<PU6DTO> pu6Forms = context.PU6DB.GetPU6Forms(lszl[0].EnsuranceNum);
            if (!PU6Validator.IsCheckFromRecontrol)
            {
                //в лс могут быть записи за предыдущие и последующие годы - оставим только за годы,
                //относящиеся к форме. Это делается только в случае проверке нового документа,
                //в случае перепроверки - проверяем все записи по лс - вдруг где-то было пересечение
                if (lszl.Payer != null)
                {
                    pu6Forms = pu6Forms.Where(f => f.Payer.PayerId != lszl.Payer.PayerId).ToList();
                }
                pu6Forms.AddRange(lszl);
                pu6Forms = pu6Forms.Where(f => f.Year == curFormYear).ToList();
            }

            //Исключаем КРС, так как они не участвуют в контроле
            pu6Forms = pu6Forms.Where(f => !f.IsDebtRepayments).ToList();

            foreach (PU6DTO pu6Form1 in pu6Forms)
            {
                foreach (ActivityPeriodDTO activityPeriod1 in pu6Form1.ActivityPeriods)
                {
                    foreach (PU6DTO pu6Form2 in pu6Forms)
                    {
                        if (pu6Form1.PU6Id != pu6Form2.PU6Id)
                        {
                            if (PU6Validator.IsCheckFromRecontrol && lszl.Payer != null && pu6Form2.Payer.PayerId != lszl.Payer.PayerId)
                                continue;

                            foreach (ActivityPeriodDTO activityPeriod2 in pu6Form2.ActivityPeriods)
                            {
                                if (ActivityPeriodsHelper.IsActivityPeriodsCrossing(activityPeriod1, activityPeriod2))
                                {
                                    PU6DTO firstForm = pu6Form1;
                                    PU6DTO secondForm = pu6Form2;
                                    ActivityPeriodDTO firstActivityPeriod = activityPeriod1;
                                    ActivityPeriodDTO secondActivityPeriod = activityPeriod2;
                                    if (lszl.Payer != null && pu6Form1.Payer.PayerId != lszl.Payer.PayerId)
                                    {
                                        firstForm = pu6Form2;
                                        firstActivityPeriod = activityPeriod2;
                                        secondForm = pu6Form1;
                                        secondActivityPeriod = activityPeriod1;
                                    }
                                    System.Diagnostics.Trace.WriteLine(
                                        string.Format("form1={0}, form2={1}", pu6Form1.PU6Id, pu6Form2.PU6Id));
                                    Messages.Add(new RuleMessage(RuleMessageType.LS,
                                        string.Format(ValidationMessages.LSZL_117003.Text, firstForm.ActivityTypeCode,
                                            firstActivityPeriod.DateFrom.ToShortDateString(), firstActivityPeriod.DateTo.ToShortDateString(),
                                            firstForm.IsVELLABEX ? firstForm.GetFullProfessionCode() : firstActivityPeriod.ProfessionCodeText,
                                            firstForm.Year, firstForm.Quarter,
                                            secondActivityPeriod.DateFrom.ToShortDateString(), secondActivityPeriod.DateTo.ToShortDateString(),
                                            secondForm.IsVELLABEX ? secondForm.GetFullProfessionCode() : secondActivityPeriod.ProfessionCodeText,
                                            secondForm.Year, secondForm.Quarter),
                                            ValidationMessages.LSZL_117003.Code, firstForm.Payer, firstForm));
                                }
                            }
                        }
                    }
                }
            }


            //чтобы убрать избыточность сообщений, вызванных большим количеством дат в периоде
            //например, период 1/1/09 - 31/3/09, и еще 20 дат в течение этого квартала - будет 20*20 сообщений
            //убираем одинаковые сообщения
            if (!PU6Validator.IsCheckFromRecontrol)
            {
                var checkedMessages = new List<RuleMessage>();
                foreach (var message in Messages)
                {
                    if (checkedMessages.Count(a => a.Text == message.Text) == 0)
                        checkedMessages.Add(message);
                }
                Messages = checkedMessages;
            }
        }
    }
}
