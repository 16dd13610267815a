/*
 * Holds one year's bank figures as plain public fields: the actual bank, the contribution, the
 * amount used by other years and the minimum available bank, all set together by the constructor.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class CalculataAvailabeBankData
    {
        public int Year;
        public decimal ActualBank;
        public decimal Contribution;
        public decimal UsedByOtherYears;
        public decimal MinAvailableBank;

        public CalculataAvailabeBankData(int year, decimal actualBank, decimal contribution, decimal usedByOtherYears, decimal minAvailableBank) 
        {
            Year = year;
            ActualBank = actualBank;
            Contribution = contribution;
            UsedByOtherYears = usedByOtherYears;
            MinAvailableBank = minAvailableBank;
        }
    }
}
