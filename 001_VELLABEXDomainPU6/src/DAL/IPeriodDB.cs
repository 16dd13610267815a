using System.Collections.Generic;
using VELLABEX.Domain.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.DAL;

namespace VELLABEX.Domain.PU6.DAL
{
    public interface IPeriodDB
    {
        /// <summary>
        /// Вычисляет периоды справок с учетом особых балльных отметок и типа ДПП
        /// </summary>
        /// <param name="activityTypeCode">Код вида ДПП</param>
        /// <param name="tariff">Тариф</param>
        /// <param name="professionCode">Код профессии 1 части кода по ОКРб</param>
        /// <param name="isOkrb">Признак кода профессии по ОКРб</param>
        /// <param name="professionSubCode">Код профессии 2 части кода по ОКРб</param>
        /// <param name="specialMark1"> Неустранимые вредные условия труда </param>
        /// <param name="specialMark2">Особые условия труда/Вредные условия труда/Занятость в работах с особо вредной производственной средой или опасными работами</param>
        /// <param name="complexDoctorCode">Код комплексного нормативного документа. не 0 если код вида ДПП2584 - "Работа на судне, ходящем под государственным флагом другого государства"</param>
        /// <param name="professionDetailCode">Код детализации кода профессии</param>
        /// <param name="professionDetailTypeCode">"Тип детализации кода профессии:
        /// 1 - Номер разряда оплаты труда;
        /// 2 - Номер зоны радиационного загрязнения;
        /// 3 - Группа по оплате труда руководителей; </param>
        /// <returns></returns>
        List<Period> GetPeriods(string activityTypeCode, decimal tariff, int professionCode, bool isOkrb, int professionSubCode,
            string specialMark1, string specialMark2, int complexDoctorCode, int professionDetailCode, int professionDetailTypeCode);
    }
}
