/*
 * Plain data record pairing a year and month with a decimal value.
 */
namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
	internal class DenoAvgSalary
	{
		public int Year { get; set; }
		public int Month { get; set; }
		public decimal Value { get; set; }
	}
}
