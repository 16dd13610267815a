using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    /// <summary>
    /// Интерфейс доступа к данным о специальных отметках
    /// </summary>
    public interface ISpecialMarkDB
    {
        /// <summary>
        /// Возвращает специальные отметки по значению кода профессии в базе данных
        /// </summary>
        /// <param name="professionCode"></param>
        /// <param name="quarter"></param>
        /// <param name="year"></param>
        /// <returns></returns>
        List<SpecialMarkDTO> GetSpecialMarks(int professionCode, int quarter, int year);

        /// <summary>
        /// Возвращает специальную отметку по коду
        /// </summary>
        /// <param name="specialMarkCode"></param>
        /// <returns></returns>
        SpecialMarkDTO GetSpecialMark(string specialMarkCode);

        /// <summary>
        /// Проверить доступен ли спец. код для применения с кодом ДПП и кодом проффессии ОКРБ
        /// Если код доступен то правим код в соотв. с CONCEPT-4240 пункт23:
        /// в случае использования совместно с кодом 25120 должен быть обязательно
        /// заполнен код 1 части ОКРБ и признак использования ОКРБ и 
        /// не заполнен код 2 части ОКРБ  или если признак ОКРБ ставим в значение «Нет»
        /// в случае с кодом 25110 или 25130 не заполнен код 2 части ОКРБ или признак ОКРБ «Да»
        /// </summary>
        /// <param name="specialMarkId"></param>
        /// <param name="okrbCode">первая часть кода по ОКРБ</param>
        /// <param name="subcode">вторая часть кода по ОКРБ</param>
        /// <param name="activityTypeCode">код ДПП</param>
        /// <returns></returns>
        bool IsSpecialMarkEnabledForVELLABEXProfession(int specialMarkId, int okrbCode, int subcode, string activityTypeCode);

        /// <summary>
        /// Получить период действия спец кода для ДПП
        /// </summary>
        /// <param name="specialMarkId">ИД спец кода</param>
        /// <param name="professionId">ИД ДПП</param>
        /// <returns></returns>
        Period GetProfessionToSpMarkRelationPeriod(int specialMarkId, int professionId);
    }
}
