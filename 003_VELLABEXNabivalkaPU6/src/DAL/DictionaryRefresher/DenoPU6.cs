/*
 * Plain data record holding an Id, its PU6PackId link and three decimal amounts.
 */
namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
	internal class DenoPU6
	{
		public long Id { get; set; }
		public long PU6PackId { get; set; }
		public decimal PaymentSum { get; set; }
		public decimal ContributionSum { get; set; }
		public decimal Contribution { get; set; }
	}
}
