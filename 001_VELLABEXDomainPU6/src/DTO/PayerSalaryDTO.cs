/*
 * Holds one payer salary record: a start date, a settlement day number and a payment type, set
 * together by the only constructor; the fields are public and can change afterwards.
 */
using System;
using System.Diagnostics;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// The debugger shows these three values in place of the type name.
    /// </summary>
    [DebuggerDisplay("BeginDate = {BeginDate}, ResSalaryDay = {ResSalaryDay}, Type = {SalaryType}")]
    public class PayerSalaryDTO
    {
        /// <summary>
        /// Дата назначения
        /// </summary>
        public DateTime BeginDate;

        /// <summary>
        /// Расчетное число
        /// </summary>
        public int ResSalaryDay;

        /// <summary>
        /// Тип выплаты
        /// </summary>
        public SalaryRecordType SalaryType;

        public PayerSalaryDTO(DateTime beginDate, int resSalaryDay, SalaryRecordType salaryType)
        {
            BeginDate = beginDate;
            SalaryType = salaryType;
            ResSalaryDay = resSalaryDay;
        }
    }
}
