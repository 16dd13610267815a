using System.ComponentModel;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Типы справок ПУ6, ПУ5, ПУ6Д
    /// </summary>
    public enum PU6Type
    {
        [Description("Значение не задано")]
        None = 0, 
        [Description("Исходная")]
        Initial = 1,
        [Description("Корректирующая")]
        Correction = 2,
        [Description("Отменяющая")]
        Rejection = 3,
        [Description("Назначение пенсии")]
        PensionAssignment = 4,
        [Description("Исходная (задолженность)")]
        InitialDebt = 5,
        [Description("Назначение пенсии (задолженность)")]
        PensionAssignmentDebt = 6,
        [Description("Корректирующая (задолженность)")]
        CorrectionDebt = 7
    }
    /// <summary>
    /// Типы документов работодателя, определяющих документами 
    /// С4 Признак документа, определяющего характер работы
    /// </summary>
    public enum PayerDocTypeEnum
    {
        UNDEFINED = 0,
        ORDER = 1,
        DISPOSAL = 2,
        PROTOCOL = 3
    }

    /// <summary>
    /// Тип ребенка (филиал, обособленное представительство и т.п.по новому справочнику)
    /// </summary>
    public enum ChildPayerType
    {
        не_установлено = 0,
        филиал = 1,
        представительство = 2,
        обособленное = 3,
        филиал_правопреемник = 4,
        представительство_правопреемник = 5,
        правопреемник = 6
    }

    /// <summary>
    /// Тип дополнительного поля периода 2
    /// </summary>
    public enum Extra2Type
    {
        Nothing = 0,
        HourMinute = 1,
        Route = 2,
        Day = 3
    }

    /// <summary>
    /// Тип кейса Документов (Перечень 16-12-12/04-4596) 
    /// </summary>
    public enum CaseType
    {
        None = 0,
        DpPP = 1,
        DPP = 2
    }

    /// <summary>
    /// Возможные события для заболевания и производского случая
    /// </summary>
    public enum IncidentType
    {
        NoValue = 0,
        IsIncomeDevided = 1
    }

    public enum SalaryRecordType
    {
        МесяцЗаМесяц = 1,
        МесяцЗаПредыдущий = 2
    }
}
