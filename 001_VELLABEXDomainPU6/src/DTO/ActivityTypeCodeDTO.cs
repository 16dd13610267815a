/*
 * Describes one work-type code with its tariff and the dates between which the code can be used.
 */
using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// вид работ, который ведется в рамках данного вида страховой активности
    /// </summary>
    public class ActivityTypeCodeDTO : BaseDTO
    {
        /// <summary>
        /// id строки
        /// </summary>
        public int ActivityTypeCodeId { get; set; }

        /// <summary>
        /// краткое имя кода вида страховой активности
        /// </summary>
        public string ActivityTypeCodeShortName { get; set; }

        /// <summary>
        /// тариф для данного вида работ
        /// </summary>
        public decimal Tariff { get; set; }

        /// <summary>
        /// с какой даты стал доступен данный код вида работ
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// по какую дату код вида работ был доступен (2500 - по сию)
        /// </summary>
        public DateTime RecExpireDate { get; set; }

        /// <summary>
        /// Each property starts at BaseDTO's null marker for its type rather than the CLR default,
        /// so an unset value reads as that marker, which code here tests with BaseDTO.IsNullValue.
        /// </summary>
        public ActivityTypeCodeDTO()
            : base()
        {
            ActivityTypeCodeId = Int_NullValue;
            ActivityTypeCodeShortName = String_NullValue;
            Tariff = Decimal_NullValue;
            BeginDate = DateTime_NullValue;
            RecExpireDate = DateTime_NullValue;
        }
    }
}
