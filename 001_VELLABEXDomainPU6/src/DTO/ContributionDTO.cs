using System;
using System.Diagnostics;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    [Serializable]
    [DebuggerDisplay("Month={Month}, PaymentSum={PaymentSum}, ContributionSum={ContributionSum}")]
    public class ContributionDTO : BaseDTO
    {
        #region Идентификаторы

        /// <summary>
        /// Код
        /// </summary>
        public long PU6CId { get; set; }

        /// <summary>
        /// Код формы ПУ-6
        /// </summary>
        public long PU6Id { get; set; }

        /// <summary>
        /// Код субъекта ОПС (застрахованного лица)
        /// </summary>
        public long PUPId { get; set; }

        /// <summary>
        /// Код плательщика страховых взносов
        /// </summary>
        public int PayerId { get; set; }

        #endregion

        /// <summary>
        /// Номер месяца
        /// </summary>
        public int Month { get; set; }

        /// <summary>
        /// Год
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Размер взноса на страхование для данного месяца
        /// </summary>
        public decimal Tariff { get; set; }

        /// <summary>
        /// Сумма выплат
        /// </summary>
        public decimal PaymentSum { get; set; }

        /// <summary>
        /// Начисленная сумма страховых взносов
        /// </summary>
        public decimal ContributionSum { get; set; }

        /// <summary>
        /// Вышеуказанная запись была отменена при проверке
        /// </summary>
        public bool isCanceledInInsp { get; set; }

        #region Конструкторы

        public ContributionDTO()
        {
            PU6CId = GetNullValue(PU6CId);
            PU6Id = GetNullValue(PU6Id);
            PUPId = GetNullValue(PUPId);
            PayerId = GetNullValue(Year);
            Month = GetNullValue(Month);
            Year = GetNullValue(Year);
            Tariff = GetNullValue(Tariff);
            PaymentSum = GetNullValue(PaymentSum);
            ContributionSum = GetNullValue(ContributionSum);
        }

        #endregion

        public ContributionDTO Clone()
        {
            return (ContributionDTO)MemberwiseClone();
        }
    }
}
