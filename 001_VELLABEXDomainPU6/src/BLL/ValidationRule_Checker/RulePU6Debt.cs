using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule_Checker
{
    /// <summary>
    /// Выявляет задолженность работодателя перед ЗЛ по уплате сумм за все периоды активности
    /// </summary>
    public class RulePU6Debt: IRuleLS
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }
        private IReportingPeriodsManager _reportingPeriodsManager;

        public RulePU6Debt()
        {
            Important = false;
        }

        /// <summary>
        /// Проверяет для каждого ЗЛ:
        /// Если по одной деятельности есть указания на задолжность, создается сообщение на ЛС
        /// </summary>
        public bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            Messages = new List<RuleMessage>();
            _reportingPeriodsManager = validationContext.ReportingPeriods;
            if (lszl.Count == 0)
            {
                return true;
            }
            var person = lszl.Person ?? lszl[0].Person;
            if (person == null)
            {
                return true;
            }
            var fullCheck = person.IsDead || person.ЕстьЗаявлениеНоНеВынесеноРешение;
            var pu6FormsByActivity = lszl.GroupBy(f => f.PayerId, f => f);
            foreach (var pu6Forms in pu6FormsByActivity)
            {
                CheckInsideOnePayer(pu6Forms.ToList(), fullCheck);
            }
            return (Messages.Count == 0);
        }

        /// <summary>
        /// Проверяем все формы одного вида деятельности
        /// </summary>
        private void CheckInsideOnePayer(List<PU6DTO> pu6Forms, bool fullCheck)
        {
            var pu6FormsByActivity = pu6Forms.GroupBy(f => f.ActivityTypeCode, f => f);
            foreach (var activityPu6Forms in pu6FormsByActivity)
            {
                var allContributionSum = activityPu6Forms.Aggregate(0m, (acc, next) => acc + next.ContributionSum.Nvl());
                var allContribution = activityPu6Forms.Aggregate(0m, (acc, next) => acc + next.Contribution.Nvl());
                int minYear = activityPu6Forms.Min(pu6 =>  pu6.Year);
                int maxYear = activityPu6Forms.Max(pu6 => pu6.Year);

                // берем самую последнюю форму, выбираем взносы за год этой формы, и ищем задолжность
                var maxForm = activityPu6Forms.OrderByDescending(f => f.Year * 4 + f.Quarter).First();
                var formResult = new PU6DTO()
                {
                    PayerId = maxForm.PayerId, ActivityTypeCode = maxForm.ActivityTypeCode,
                    Year = maxForm.Year, Quarter = maxForm.Quarter, EnsuranceNum = maxForm.EnsuranceNum, PUPId = maxForm.PUPId,
                    PU6Id = maxForm.PU6Id, Payer = maxForm.Payer, LName = maxForm.LName, FName = maxForm.FName, MName = maxForm.MName
                };
                foreach (var form in activityPu6Forms.Where(f => f.Year == maxForm.Year))
                {
                    formResult.Contributions = PU6Helper.CombineContributions(formResult.Contributions, form.Contributions);
                }

                decimal sumForErrorMessage;
                if (IsHasDebt(formResult, _reportingPeriodsManager.NowDate, allContributionSum, allContribution, fullCheck,
                                                              out sumForErrorMessage))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.LS,
                        string.Format(ValidationMessages.PU6Debt_121001.Text,
                            new object[] {formResult.ActivityTypeCode, formResult.PayerId, minYear, maxYear, sumForErrorMessage}),
                            ValidationMessages.PU6Debt_121001.Code,
                            new VELLABEXPayerDTO { PayerId = formResult.PayerId },
                            formResult));
                }
            }
        }

        private static bool IsHasDebt(PU6DTO pu6, DateTime now, decimal allContributionSum, decimal allContribution, bool fullCheck,
            out decimal sumForErrorMessage)
        {
            var nowMonth = now.Month;
            var nowQuarter = Period.GetQuarter(nowMonth);
            var nowYear = now.Year;
            // сумма страх взносов на ОПС начисленных к уплате за текущий либо предыдущий месяц относящихся к текущему либо предыдущему кварталу 
            sumForErrorMessage = 0;
            var result = false;
            decimal utilSum = 0;
            var periodQuartEqNowQuart = (((pu6.Year * 4) + pu6.Quarter) == ((nowYear * 4) + nowQuarter));
            var periodQuartEqPrevQuart = (((pu6.Year * 4) + pu6.Quarter) == (((nowYear * 4) + nowQuarter) - 1));
            // если начисленные суммы равны уплаченным - долгов нет
            if (allContribution == allContributionSum)
            {
                return false;
            }
            // что проверяем?
            // если текущий месяц в текущем квартале и это не микроорганизация - проверяем что в этом месяце оплат нет
            // если текущий месяц в текущем квартале и это микроорганизация - проверяем что нет оплат за текущий квартал
            // если текущий месяц в прошлом квартале и это не микроорганизация - проверяем что за последний месяц прошлого квартала нет оплат
            // если текущий месяц в прошлом квартале и это микроорганизация - проверяем что нет оплат за прошлый квартал
            List<ContributionDTO> nowContributions = null;
            if (!pu6.Payer.IsMicroOrg)
            {
                if (periodQuartEqNowQuart)
                {
                    nowContributions = pu6.Contributions.Where(p => p.Month == nowMonth).ToList();
                }

                if (periodQuartEqPrevQuart)
                {
                    nowContributions = pu6.Contributions.Where(p => p.Month == (pu6.Quarter * 3)).ToList();
                }
            }
            if (pu6.Payer.IsMicroOrg && (periodQuartEqPrevQuart || periodQuartEqNowQuart))
            {
                nowContributions = pu6.Contributions.Where(p => Period.GetQuarter(p.Month) == pu6.Quarter).ToList();
            }
            if (nowContributions != null && nowContributions.Count > 0)
            {
                utilSum += nowContributions.Sum(contributionDTO => contributionDTO.ContributionSum.Nvl());
            }
            if (fullCheck)
            {
                // Для умерших и тех, у которых нет решения по заявлению,
                // текущие взносы не учитываем
                utilSum = 0;
            }

            if (allContributionSum - utilSum > allContribution)
            {
                sumForErrorMessage = allContributionSum - allContribution - utilSum;
                result = true;
            }
            return result;
        }
    }
}
