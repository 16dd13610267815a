using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    public interface ISchoolYearDB
    {
        /// <summary>
        /// Получает периоды учебы по дате факт. конца учебы для особых ДПП 2582, 2584
        /// </summary>
        /// <param name="pu6"></param>
        /// <returns></returns>
        List<Period> GetStudiesPeriodsWithFactEndDate(PU6DTO pu6);
        /// <summary>
        /// Получает периоды учебы по дате конца учебы для 25815(среднее специальное п.1ст30-1), 25891(н/высшее образование п.20ст27)
	    /// </summary>
        /// <param name="pu6"></param>
        /// <returns></returns>
        List<Period> GetStudiesPeriodsWithEndDate(PU6DTO pu6);
        /// <summary>
        /// Получает периоды учебы для особого ДПП 2587 (обучение в училище им. Суворова)
        /// Первые 5 лет - учебы - зачитываются 2-х кратно
        /// Следующие 5 лет - иная деятельность(служба) - 1 к 1 от справки
        /// </summary>
        /// <param name="pu6"></param>
        /// <returns></returns>
        List<Period> GetStudiesPeriodsForSuvorov(PU6DTO pu6);
    }
}
