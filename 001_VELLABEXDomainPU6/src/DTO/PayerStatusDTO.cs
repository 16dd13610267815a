using System;

namespace VELLABEX.Domain.PU6.DTO
{
    public class PayerStatusDTO
    {
        /// <summary>
        /// Код записи о статусе
        /// </summary>
        public int VELLABEXOrgStatusID { get; set; }

        /// <summary>
        /// Код статуса
        /// </summary>
        public string StatusCode { get; set; }

        /// <summary>
        /// Название статуса (в виде справочник-элемент_справочника)
        /// </summary>
        public string StatusFullName { get; set; }

        /// <summary>
        /// Дата начала действия статуса
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата окончания действия статуса
        /// </summary>
        public DateTime ExpireDate { get; set; }

        public PayerStatusDTO(int vellabexOrgStatusID, DateTime beginDate, DateTime expireDate)
        {
            VELLABEXOrgStatusID = vellabexOrgStatusID;
            BeginDate = beginDate;
            ExpireDate = expireDate;
        }

        public PayerStatusDTO Clone()
        {
            return (PayerStatusDTO)MemberwiseClone();
        }
    }
}
