using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class Payments4DTO : BaseDTO
    {
        /// <summary>
        /// Год
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Номер квартала
        /// </summary> 
        public int Quarter { get; set; }

        /// <summary>
        /// Код плательщика
        /// </summary>
        public int PayerId { get; set; }
      
        /// <summary>
        /// Какую сумму взносов должен уплатить (расчетная сумма)
        /// </summary>
        public decimal ContributionSum { get; set; }

        /// <summary>
        /// Какую сумму взносов он уплатил (из справки 4П)
        /// </summary>
        public decimal Contribution { get; set; }

         /// <summary>
        /// Контрольная сумма
        /// </summary>
        public long ControlSum { get; set; }

         /// <summary>
        /// Дата поступления справки 4П
        /// </summary>
        public DateTime PaymentsDate { get; set; }

        /// <summary>
        /// Код последней принятой справки 4П за квартал
        /// </summary>
        public int LastAccepted4PQuarter { get; set; }

        /// <summary>
        /// Код последней принятой справки 4П за год
        /// </summary>
        public int LastAccepted4PYear { get; set; }

        public Payments4DTO()
        {
            PayerId = GetNullValue(PayerId);
            Year = GetNullValue(Year);
            Quarter = GetNullValue(Quarter);
            ContributionSum = GetNullValue(ContributionSum);
            Contribution = GetNullValue(Contribution);
        }
    }
}
