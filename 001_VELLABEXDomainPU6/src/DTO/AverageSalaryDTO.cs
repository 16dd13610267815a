/*
 * Carries a value for one year and month; the constructor starts all three fields at the base
 * class's null marker.
 */
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class AverageSalaryDTO : BaseDTO
    {
        public int Year { get; set; }

        public int Month { get; set; }

        public decimal Value { get; set; }
        
        public AverageSalaryDTO()
        {
            Year=GetNullValue(Year);
            Month=GetNullValue(Month);
            Value=GetNullValue(Value);
        }
    }
}
