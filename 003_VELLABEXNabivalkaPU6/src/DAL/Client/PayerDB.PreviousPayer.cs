using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public partial class PayerDB
    {
        /// <summary>
        /// База хранит одного страхователя и не знает его предшественников
        /// </summary>
        public VELLABEXPayerDTO GetPreviousPayer(VELLABEXPayerDTO payer, PersonDTO person)
        {
            return null;
        }
    }
}
