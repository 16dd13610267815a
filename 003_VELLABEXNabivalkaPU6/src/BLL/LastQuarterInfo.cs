/*
 * Holds a year and quarter with that quarter's form count and three decimal totals; it contains no
 * logic.
 */
namespace VELLABEX.Nabivalka.PU6.BLL {
	class LastQuarterInfo {
		public int Year { get; set; }

		public int Quarter { get; set; }

		public int FormsCount { get; set; }

		public decimal PaymentSum { get; set; }

		public decimal ContributionSum { get; set; }

		public decimal Contribution { get; set; }
	}
}
