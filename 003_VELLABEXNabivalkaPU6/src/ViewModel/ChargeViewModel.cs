using System;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Начисления одного месяца (или строка итогов): выплаты и взносы по тарифу
    /// </summary>
    public class ChargeViewModel : ViewModelBase
    {
        private decimal? paymentSum;
        private decimal? contributionSum;
        private bool isEdit;
        private decimal tariff;

        /// <summary>
        /// Название месяца
        /// </summary>
        public string Month { get; set; }

        /// <summary>
        /// Начислено выплат
        /// </summary>
        public decimal? PaymentSum
        {
            get { return paymentSum; }
            set
            {
                if (paymentSum != value)
                {
                    paymentSum = value;
                    CalculateContributionSum();
                    NotifyPropertyChanged("PaymentSum");
                }
            }
        }

        /// <summary>
        /// Начислено взносов
        /// </summary>
        public decimal? ContributionSum
        {
            get { return contributionSum; }
            set
            {
                if (contributionSum != value)
                {
                    contributionSum = value;
                    NotifyPropertyChanged("ContributionSum");
                }
            }
        }

        /// <summary>
        /// Месяц доступен для ввода
        /// </summary>
        public bool IsEdit
        {
            get { return isEdit; }
            set
            {
                if (isEdit != value)
                {
                    isEdit = value;
                    NotifyPropertyChanged("IsEdit");
                }
            }
        }

        /// <summary>
        /// Тариф (процент взносов от выплат)
        /// </summary>
        public decimal Tariff
        {
            get { return tariff; }
            set
            {
                if (tariff != value)
                {
                    tariff = value;
                    CalculateContributionSum();
                    NotifyPropertyChanged("Tariff");
                }
            }
        }

        /// <summary>
        /// Взносы по тарифу с округлением до копеек, как их проверяют правила
        /// </summary>
        private void CalculateContributionSum()
        {
            ContributionSum = PaymentSum == null
                ? (decimal?)null
                : Math.Round(Tariff * PaymentSum.Value / 100, 2, MidpointRounding.AwayFromZero);
        }
    }
}
