/*
 * Pairs an activity type code with its decimal tariff value.
 */
namespace VELLABEX.Nabivalka.PU6.Model
{
    public class ActivityTypeCode_Tariff
    {
        public string ActivityTypeCode { get; set; }
        public decimal Tariff { get; set; }
    }
}
