/*
 * Holds decimal amounts for a PU6 bank rule. The constructor fills the actual bank, the amount
 * used by other years and the minimum available bank. The report-period bank, its initial value
 * and the fine stay 0 until set.
 */
namespace VELLABEX.Domain.PU6.BLL
{
    public class DataPU6BankRule
    {
        public decimal ActualVELLABEXBank { get; set; }
        public decimal UsedByOtherYears { get; set; }
        public decimal MinAvailableBank { get; set; }
        public decimal ReportPeriodInitBank { get; set; }
        public decimal ReportPeriodBank { get; set; }
        public decimal ReportFine { get; set; }

        public DataPU6BankRule(decimal actBank, decimal usedByOthYears, decimal mivAvailBank)
        {
            ActualVELLABEXBank = actBank;
            UsedByOtherYears = usedByOthYears;
            MinAvailableBank = mivAvailBank;
        }
    }
}
