/*
 * Shows totals for a reporting quarter and the choices used to pick one. The constructor loads the
 * latest quarter's info from LastQuarterInfoDB, fills the year, quarter and tariff lists for
 * selection, and presets the year and quarter filters from that info. Calculate later reloads the
 * info for the chosen year, quarter and tariff. Each display property returns empty text while no
 * info is loaded.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    class LastQuarterInfoViewModel : ViewModelBase
    {
        private LastQuarterInfo lastQuarterInfo;

        public string Year
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.Year.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        public string Quarter
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.Quarter.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        public string Tariff
        {
            get
            {
                // The shown tariff comes from the tariff filter, not from the loaded info, and a
                // zero filter yields empty text; for example, a filter of 22 gives "22.0" or
                // "22,0", with one decimal in the current culture.
                if (lastQuarterInfo == null) return string.Empty;
                return FilterTariff == decimal.Zero ? string.Empty : FilterTariff.ToString("f1");
            }
        }

        public string FormsCount
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.FormsCount.ToString(CultureInfo.InvariantCulture) : string.Empty; }
        }

        /// <summary>
        /// Sums use "F2", two decimals in the current culture, so 1234.5 gives "1234.50" or
        /// "1234,50".
        /// </summary>
        public string PaymentSum
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.PaymentSum.ToString("F2") : string.Empty; }
        }

        public string ContributionSum
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.ContributionSum.ToString("F2") : string.Empty; }
        }

        public string Contribution
        {
            get { return lastQuarterInfo != null ? lastQuarterInfo.Contribution.ToString("F2") : string.Empty; }
        }

        public BindingList<QuarterViewModel> QuarterDataSource { get; set; }
        /// <summary>
        /// Quarters are always the fixed values 1 to 4, while years and tariffs come from the
        /// database.
        /// </summary>
        private readonly List<int> quarters = new List<int>() { 1, 2, 3, 4 };

        int filterQuarter;
        public int FilterQuarter
        {
            get { return filterQuarter; }
            set
            {
                if (FilterQuarter == value) return;
                filterQuarter = value;
                NotifyPropertyChanged("FilterQuarter");
            }
        }

        public BindingList<YearViewModel> YearDataSource { get; set; }
        private List<int> years = new List<int>();

        int filterYear;
        public int FilterYear
        {
            get { return filterYear; }
            set
            {
                if (FilterYear == value) return;
                filterYear = value;
                NotifyPropertyChanged("FilterYear");
            }
        }

        public BindingList<TariffViewModel> TariffDataSource { get; set; }
        private List<decimal> tariffs = new List<decimal>();

        decimal filterTariff;
        public decimal FilterTariff
        {
            get { return filterTariff; }
            set
            {
                if (FilterTariff == value) return;
                filterTariff = value;
                NotifyPropertyChanged("FilterTariff");
            }
        }

        public LastQuarterInfoViewModel()
        {
            var lastQuarterInfoDB = new LastQuarterInfoDB();
            lastQuarterInfo = lastQuarterInfoDB.GetLastQuarterInfo();
            years = lastQuarterInfoDB.GetYearsInOperativeTab();
            YearDataSource = new BindingList<YearViewModel>();
            foreach (int year in years)
            {
                YearDataSource.Add(new YearViewModel() { Year = year });
            }
            QuarterDataSource = new BindingList<QuarterViewModel>();
            foreach (int quarter in quarters)
            {
                QuarterDataSource.Add(new QuarterViewModel() { Quarter = quarter });
            }
            TariffDataSource = new BindingList<TariffViewModel>();
            // A zero tariff is placed ahead of the database tariffs, and while it is selected,
            // Tariff shows empty text.
            TariffDataSource.Add(new TariffViewModel() { Tariff = decimal.Zero });
            tariffs = lastQuarterInfoDB.GetTariffsInOperativeTab();
            foreach (decimal tariff in tariffs)
            {
                TariffDataSource.Add(new TariffViewModel() { Tariff = tariff });
            }
            // Filters are preset only when info was found, and FilterTariff stays at zero either
            // way.
            if (lastQuarterInfo != null)
            {
                FilterYear = lastQuarterInfo.Year;
                FilterQuarter = lastQuarterInfo.Quarter;
            }
        }

        /// <summary>
        /// Replaces the loaded info with one matching the current filters but raises no change
        /// notifications, so bound display properties show the new values only when they are read
        /// again.
        /// </summary>
        public void Calculate()
        {
            var lastQuarterInfoDB = new LastQuarterInfoDB();
            lastQuarterInfo = lastQuarterInfoDB.GetLastQuarterInfo(FilterYear, FilterQuarter, FilterTariff);
        }

    }
}
