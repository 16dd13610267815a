namespace VELLABEX.Domain.PU6.DTO.PU3Form
{
    /// <summary>
    /// Виды ДПП по приказу 1281, пункты 37 и 38
    /// </summary>
    public enum PU3ActivityTypeCodes
    {
        /// <summary>
        /// Рождение детей
        /// </summary>
        ДЕТИ = 0,
        /// <summary>
        /// Уход за нетрудоспособными лицами
        /// </summary>
        ПОСОБИЕ = 1,  
        /// <summary>
        /// Все другие виды ДПП
        /// </summary>
        ДРУГИЕ = 2
    }

    /// <summary>
    /// Коды Категорий Корректировки Заработной Платы
    /// </summary>
    public enum PU3FormKKZL
    {
        /// <summary>
        /// Не оплачиваемые часы при 6 ти часовом рабочем дне 
        /// </summary>
        KKZL_01 = 1,
        /// <summary>
        /// Оплачиваемые часы, нерабочие по уходу за ребенком и др.случаям
        /// </summary>
        KKZL_02 =2,
        /// <summary>
        /// Оплачиваемые часы работы по 5 ти дневной рабочей неделе
        /// </summary>
        KKZL_03 = 3
    }
}
