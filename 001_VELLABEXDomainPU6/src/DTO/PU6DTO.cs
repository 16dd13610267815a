/*
 * Holds one PU-6 form as data: identifiers, payer and person, year and quarter, sums and counts,
 * profession codes, and the lists of activity periods and contributions. The constructor marks
 * each numeric and date field as unset through the base class's GetNullValue, and the derived
 * members test that marker with IsNullValue rather than comparing with zero. OkrbCodeAndSubcode
 * feeds both GetFullProfessionCode and GeneratePU6Key, so the key reflects PU6Type and the
 * profession codes as they are when it is built. The file also declares the enums for form type
 * and related codes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Форма ПУ-6
    /// </summary>
    public class PU6DTO : BaseDTO
    {
        public long PU6Id { get; set; }
        /// <summary>
        /// Пачка формы; пустое значение у оперативной формы
        /// </summary>
        public long PU6PackId { get; set; }
        public long PUPId { get; set; }
        public PU6Type PU6Type { get; set; }
        public int PayerId { get; set; }
        public VELLABEXPayerDTO Payer { get; set; }

        public string EnsuranceNum { get; set; }
        public string LName { get; set; }
        public string FName { get; set; }
        public string MName { get; set; }
        public PersonDTO Person { get; set; }

        public int Year { get; set; }
        public int Quarter { get; set; }
        public decimal Tariff { get; set; }
        public decimal PaymentSum { get; set; }
        public decimal ContributionSum { get; set; }
        public decimal Contribution { get; set; }
        public int ActivityPeriodCount { get; set; }
        public int ContributionCount { get; set; }
        public DateTime FillDate { get; set; }
        public string Phone { get; set; }

        public string ActivityTypeCode { get; set; }
        public string SpecialMark1 { get; set; }
        public string SpecialMark2 { get; set; }
        public int VELLABEXProfessionId { get; set; }
        public int ProfessionId { get; set; }
        public int ProfessionDetailId { get; set; }
        public int ComplexDoctorCode { get; set; }
        public int ProfessionCode { get; set; }
        public int ProfessionSubCode { get; set; }
        public int ProfessionDetailCode { get; set; }
        public bool IsOKRB { get; set; }
        public bool ByConclusion { get; set; }
        public ProfessionDTO ProfessionDTO { get; set; }

        public List<ActivityPeriodDTO> ActivityPeriods { get; set; }
        public List<ContributionDTO> Contributions { get; set; }

        /// <summary>
        /// Форма загружена в текущем пакете данных
        /// </summary>
        public bool IsNew { get; set; }
        public string PU6Key { get; set; }

        /// <summary>
        /// Форма с профессией на уровне формы (по перечню), а не в периодах
        /// </summary>
        public bool IsVELLABEX
        {
            // True when at least one of the two profession ids has been set; with both left at the
            // constructor's unset value the form is not treated as carrying a form-level
            // profession.
            get { return !IsNullValue(VELLABEXProfessionId) || !IsNullValue(ProfessionId); }
        }

        /// <summary>
        /// Форма погашения задолженности
        /// </summary>
        public bool IsDebtRepayments
        {
            get
            {
                // Only the three debt variants return true; None, Initial, Correction, Rejection
                // and PensionAssignment all return false.
                return PU6Type == PU6Type.InitialDebt || PU6Type == PU6Type.PensionAssignmentDebt ||
                       PU6Type == PU6Type.CorrectionDebt;
            }
        }

        public string OkrbCodeAndSubcode
        {
            // The subcode is appended only when it is set: ProfessionCode 1234 with no subcode
            // gives "1234", and with subcode 5 gives "1234.5".
            get { return IsNullValue(ProfessionSubCode) ? String.Format("{0}", ProfessionCode) : String.Format("{0}.{1}", ProfessionCode, ProfessionSubCode); }
        }

        public string SpecialMark
        {
            // Returns SpecialMark1 only; SpecialMark2 is not consulted.
            get { return SpecialMark1; }
        }

        /// <summary>
        /// Strings and object references (EnsuranceNum, names, Payer, Person, ProfessionDTO,
        /// PU6Key) stay null and the bool flags stay false; only numeric and date fields get the
        /// unset marker.
        /// </summary>
        public PU6DTO()
        {
            PU6Id = GetNullValue(PU6Id);
            PU6PackId = GetNullValue(PU6PackId);
            PUPId = GetNullValue(PUPId);
            PU6Type = PU6Type.None;
            PayerId = GetNullValue(PayerId);
            Year = GetNullValue(Year);
            Quarter = GetNullValue(Quarter);
            Tariff = GetNullValue(Tariff);
            PaymentSum = GetNullValue(PaymentSum);
            ContributionSum = GetNullValue(ContributionSum);
            Contribution = GetNullValue(Contribution);
            ActivityPeriodCount = GetNullValue(ActivityPeriodCount);
            ContributionCount = GetNullValue(ContributionCount);
            FillDate = GetNullValue(FillDate);
            VELLABEXProfessionId = GetNullValue(VELLABEXProfessionId);
            ProfessionId = GetNullValue(ProfessionId);
            ProfessionDetailId = GetNullValue(ProfessionDetailId);
            ComplexDoctorCode = GetNullValue(ComplexDoctorCode);
            ProfessionCode = GetNullValue(ProfessionCode);
            ProfessionSubCode = GetNullValue(ProfessionSubCode);
            ProfessionDetailCode = GetNullValue(ProfessionDetailCode);
            // The lists start empty so callers can add items without a null check.
            ActivityPeriods = new List<ActivityPeriodDTO>();
            Contributions = new List<ContributionDTO>();
        }

        public string GetFullProfessionCode()
        {
            return OkrbCodeAndSubcode;
        }

        public string GeneratePU6Key()
        {
            // Joins insurance number, year, quarter, the client text of the type and the
            // profession code with underscores, for example "<num>_<year>_3_<type>_1234.5". The
            // result is not stored in PU6Key; a caller must assign it.
            return String.Format("{0}_{1}_{2}_{3}_{4}", EnsuranceNum, Year, Quarter, PU6TypeConverter.ToClientStr(PU6Type), OkrbCodeAndSubcode);
        }

        /// <summary>
        /// Тип формы, как его принимает сервер: формы задолженности становятся основными
        /// </summary>
        public void ChangePU6TypeAccordingServer()
        {
            // Overwrites PU6Type in place, so a key generated after this call carries the
            // converted type rather than the debt type.
            PU6Type = PU6TypeConverter.ToServerPU6Type(PU6Type);
        }
    }

    /// <summary>
    /// Типы справок ПУ6, ПУ5, ПУ6Д
    /// </summary>
    public enum PU6Type
    {
        /// <summary>
        /// Each Description attribute supplies display text readable through System.ComponentModel;
        /// None is 0, the default of an unassigned field.
        /// </summary>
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

    /// <summary>
    /// No member is 0, so default(SalaryRecordType) is not a named value.
    /// </summary>
    public enum SalaryRecordType
    {
        МесяцЗаМесяц = 1,
        МесяцЗаПредыдущий = 2
    }
}
