/*
 * Carries one PU6-versus-PU3 comparison result: person id, error type, year, payer, PU6 type and
 * month, plus the amounts from both forms. One constructor takes every value directly. The other
 * reads year, payer id and PU6 type from the PU6 form and the PU3 type from the PU3 form, while
 * the three sums still arrive as separate arguments.
 */
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;

namespace VELLABEX.Domain.PU6.BLL
{
    public class ItemDataFromPU6vsPU3Rule
    {
        public long PUPid { get; set; }
        public long ErrorType { get; set; }
        public long Year { get; set; }
        public long PayerID { get; set; }
        public PU6Type PU6Type { get; set; }
        public decimal PU6Sum { get; set; }
        public long PU6Month { get; set; }
        public string PU3Type { get; set; }
        public decimal PU3Sum { get; set; }
        public decimal PU3BenefitSum { get; set; }

        public ItemDataFromPU6vsPU3Rule(long pupid, long errorType, long year, long payerID, PU6Type pu6Type, 
            decimal pu6Sum, long pu6Month, string pu3Type, decimal pu3Sum, decimal pu3BenefitSum)
        {
            PUPid = pupid;
            ErrorType = errorType;
            Year = year;
            PayerID = payerID;
            PU6Type = pu6Type;
            PU6Sum = pu6Sum;
            PU6Month = pu6Month;
            PU3Type = pu3Type;
            PU3Sum = pu3Sum;
            PU3BenefitSum = pu3BenefitSum;
        }

        /// <summary>
        /// Both forms are dereferenced, so neither may be null, and only the listed fields are
        /// copied from them.
        /// </summary>
        public ItemDataFromPU6vsPU3Rule(long pupid, long errorType, long pu6Month, PU6DTO pu6Form, PU3Form pu3Form, decimal pu6Sum, decimal pu3Sum, decimal pu3BenefitSum)
        {
            PUPid = pupid;
            ErrorType = errorType;
            PU6Month = pu6Month;

            Year = pu6Form.Year;
            PayerID = pu6Form.PayerId;
            PU6Type = pu6Form.PU6Type;
            PU6Sum = pu6Sum;

            PU3Type = pu3Form.PU3Type;
            PU3Sum = pu3Sum;
            PU3BenefitSum = pu3BenefitSum;
        }
    }
}
