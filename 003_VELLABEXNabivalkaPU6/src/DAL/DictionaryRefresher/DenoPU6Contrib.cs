/*
 * Plain data record holding an Id, its PU6Id link, two decimal sums and a Tariff.
 */
namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
	internal class DenoPU6Contrib
	{
		public long Id { get; set; }
		public long PU6Id { get; set; }
		public decimal PaymentSum { get; set; }
		public decimal ContributionSum { get; set; }
		public decimal Tariff { get; set; }
	}
}
