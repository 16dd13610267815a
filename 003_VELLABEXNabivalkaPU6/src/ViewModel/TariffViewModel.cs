namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class TariffViewModel
    {
        public decimal Tariff { get; set; }

        public override string ToString()
        {
            return Tariff == decimal.Zero ? string.Empty : Tariff.ToString("f1");
        }

        /// <summary>
        /// Равны при равном тарифе: так выбранный тариф находится среди элементов списка
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is TariffViewModel other && other.Tariff == Tariff;
        }

        public override int GetHashCode()
        {
            return Tariff.GetHashCode();
        }
    }

    /// <summary>
    /// Элемент списка тарифов; значением служит сам TariffViewModel
    /// </summary>
    public class TariffViewModelWrap
    {
        public TariffViewModel Tariff { get; private set; }

        public TariffViewModelWrap(decimal tariff)
        {
            Tariff = new TariffViewModel { Tariff = tariff };
        }

        public override string ToString()
        {
            return Tariff.ToString();
        }
    }
}
