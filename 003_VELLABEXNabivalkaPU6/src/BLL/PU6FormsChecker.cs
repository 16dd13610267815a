using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Printing;
using VELLABEX.Nabivalka.PU6.Utils;

namespace VELLABEX.Nabivalka.PU6.BLL
{
    /// <summary>
    /// Проверка форм ПУ-6 правилами контроля программы, как при вводе формы в мастере
    /// </summary>
    public class PU6FormsChecker
    {
        /// <summary>
        /// Всего форм для проверки
        /// </summary>
        public int TotalCount { get; private set; }

        /// <summary>
        /// Форм с ошибками
        /// </summary>
        public int ErrorFormsCount { get; private set; }

        /// <summary>
        /// Формы с ошибками и тексты ошибок
        /// </summary>
        public List<ValidationResultPrintRow> Rows { get; private set; }

        public PU6FormsChecker()
        {
            Rows = new List<ValidationResultPrintRow>();
        }

        /// <summary>
        /// Формы целиком (периоды, начисления, профессия, ЗЛ) из базы, со страхователем
        /// </summary>
        public static List<PU6DTO> LoadFullForms(IEnumerable<PU6DTO> forms)
        {
            VELLABEXPayerDTO payer = new PayerDB().GetPayer(int.MinValue);
            var pu6DB = new PU6DB();
            return forms.Select(f =>
            {
                PU6DTO pu6 = pu6DB.GetPU6Form(f.PU6Id);
                pu6.Payer = payer;
                return pu6;
            }).ToList();
        }

        public void Check(List<PU6DTO> forms)
        {
            TotalCount = forms.Count;
            List<PU6DTO> fullForms = LoadFullForms(forms);
            PU6ValidationContextBase pu6ValidationContext = new PU6ValidationContextBase(new PU6DB(), new SpecialMarkDB(),
                new ActivityTypeCodeDB(), new ProfessionDB(), new ProfessionDetailDB(), new VELLABEXRowDB(),
                new AverageSalaryDB(), new DAL.Client.PersonDB(), new Version(3, 0), new RecontrolExclusionsDb());
            // у всех форм один страхователь
            VELLABEXPayerDTO payer = fullForms.Count > 0 ? fullForms[0].Payer : null;
            var ruleSet = new RuleSetNabivalka(payer != null && payer.IsCheckRegAndLiqDates);
            foreach (PU6DTO dto in fullForms)
            {
                // сообщения копятся в проверяющем: для каждой формы - свой
                var validator = new PU6ValidatorNabivalka(pu6ValidationContext, ruleSet);

                if (!validator.Check(dto))
                {
                    ErrorFormsCount++;
                    Rows.Add(new ValidationResultPrintRow(dto.EnsuranceNum, dto.LName, dto.FName ?? "", dto.MName ?? "",
                        NabivalkaValidationLogFormatter.GetErrorTextForOnePU6(validator)));
                }
            }
        }
    }
}
