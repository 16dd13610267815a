using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class ASURInspectionCheck : BaseDTO
    {
        /// <summary>
        /// Код плательщика
        /// </summary>
        public int PayerID { get; set; }

        /// <summary>
        /// Месяц проверяемого периода
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Год проверяемого периода
        /// </summary>
        public int Year { get; set; }

      

       

        /// <summary>
        /// Сумма взносов, что нужно проверить
        /// </summary>
        public decimal ContributionsCheck { get; set; }

        public ASURInspectionCheck()
        {
            PayerID = GetNullValue(PayerID);
            Month = GetNullValue(Month);
            Year = GetNullValue(Year);
            ContributionsCheck = GetNullValue(ContributionsCheck);
        }
    }
}
