using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Класс реализует DataTransferObject для PU6_LOCK.
    /// Используется для сбора данных из базы и дальшейшей передаче их в распоряжение PU6Service
    /// для формирования ПУ-6
    /// </summary>
    public class PU6Lock : BaseDTO
    {

        #region Параметры

        public Int64 LockId { get; set; }

        /// <summary>
        /// Код плательщика: id_qx
        /// </summary>
        public Int32 PayerId { get; set; }

        /// <summary>
        /// Дата начала действия в формате yymmdd
        /// </summary>
        public DateTime DateFrom { get; set; }

        /// <summary>
        /// Дата окончания действия в формате yymmdd
        /// </summary>
        public DateTime DateTo { get; set; }

        /// <summary>
        /// Первая цифра из кода профессии и должности
        /// </summary>
        public Int32 ProfessionCode { get; set; }

        /// <summary>
        /// Вторая цифра из кода профессии и должности
        /// </summary>
        public Int32 ProfessionSubCode { get; set; }

        /// <summary>
        /// Третья цифра из кода профессии и должности
        /// </summary>
        public Int32 ProfessionDetailCode { get; set; }

        /// <summary>
        /// Код сложности врачебной деятельности
        /// </summary>
        public Int32 ComplexDoctorCode { get; set; }

        /// <summary>
        /// Признак работы в ОКРБ
        /// </summary>
        public Boolean IsOKRBProfession { get; set; }

        /// <summary>
        /// Код профессии и должности в целом, формируется из ProfessionCode, ProfessionSubCode, ProfessionDetailCode
        /// </summary>
        public String FullProfessionCode { get; set; }

        /// <summary>
        /// Код расчетного периода
        /// </summary>
        public String ActivityTypeCode { get; set; }

        public Int32 Extra { get; set; }

        /// <summary>
        /// Символьный признак взносов по ПУ-5
        /// </summary>
        public String SpecialMarkCode { get; set; }

        /// <summary>
        /// Причина блокировки
        /// </summary>
        public String LockReason { get; set; }

        #endregion

        #region Конструторы

        /// <summary>
        /// Конструктор. Присвоение пустых значений
        /// </summary>
        public PU6Lock()
        {
            LockId               = (Int64)GetNullValue(LockId);
            PayerId              = (Int32)GetNullValue(PayerId);
            DateFrom             = (DateTime)GetNullValue(DateFrom);
            DateTo               = (DateTime)GetNullValue(DateTo);
            ProfessionCode       = (Int32)GetNullValue(ProfessionCode);
            ProfessionSubCode    = (Int32)GetNullValue(ProfessionSubCode);
            ProfessionDetailCode = (Int32)GetNullValue(ProfessionDetailCode);
            ComplexDoctorCode    = (Int32)GetNullValue(ComplexDoctorCode);
            IsOKRBProfession     = false;
            ActivityTypeCode     = (String)GetNullValue(ActivityTypeCode);
            Extra                = (Int32)GetNullValue(Extra);
            SpecialMarkCode      = (String)GetNullValue(SpecialMarkCode);
            LockReason           = (String)GetNullValue(LockReason);

            FullProfessionCode   = (String)GetNullValue(FullProfessionCode);
        }

        #endregion

    }
}
