using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class PayerSubdivisionDTO:BaseDTO
    {      
        /// <summary>
        /// Код подразделения плательщика
        /// </summary>
        public int PayerSubdivisionId { get; set; }

        /// <summary>
        /// Код плательщика
        /// </summary>
        public int PayerId { get; set; }

        /// <summary>
        /// Полное название подразделения
        /// </summary>
        public string PayerSubdivisionName { get; set; }

        /// <summary>
        /// Краткое название подразделения
        /// </summary>
        public string PayerSubdivisionShortName { get; set; }

        /// <summary>
        /// Код статуса подразделения взятый из: справочник статусов (сокр.наименование типа, юридическое лицо, обособленное подразделение)
        /// </summary>
        public int VELLABEXOrgStatusId { get; set; }

        /// <summary>
        /// Код статуса подразделения из справочника статусов подразделения
        /// </summary>
        public string PayerSubDivisionDictName { get; set; }

        /// <summary>
        /// Адрес плательщика
        /// </summary>
        public string Address { get; set; }

        /// <summary>
        /// Регистрационный номер в системе ПФР (“_уу_ХХХХХХХ”)
        /// Где _уу_ - код района
        /// ХХХХХХХ - регистрационный номер в системе ПФР
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Дата первичной регистрации
        /// </summary>
        public DateTime RegDate { get; set; }

        /// <summary>
        /// Наименование документа-основания первичной регистрации
        /// </summary>
        public string RegReasonType { get; set; }

        /// <summary>
        /// Номер документа-основания первичной регистрации
        /// </summary>
        public string RegReasonNum { get; set; }

        /// <summary>
        /// Дата документа-основания первичной регистрации
        /// </summary>
        public DateTime RegReasonDate { get; set; }

        /// <summary>
        /// Дата ликвидации
        /// </summary>
        public DateTime LiquidationDate { get; set; }

        /// <summary>
        /// Наименование документа-основания ликвидации
        /// </summary>
        public string LiquidationReasonType { get; set; }

        /// <summary>
        /// Номер документа-основания ликвидации
        /// </summary>
        public string LiquidationReasonNum { get; set; }

        /// <summary>
        /// Дата документа-основания ликвидации
        /// </summary> 
        public DateTime LiquidationReasonDate { get; set; }

        public PayerSubdivisionDTO()
        {
            PayerSubdivisionId = Int_NullValue;
            PayerId = Int_NullValue;
            PayerSubdivisionName= String_NullValue;
            PayerSubdivisionShortName= String_NullValue;
            VELLABEXOrgStatusId = Int_NullValue;
            PayerSubDivisionDictName=String_NullValue;
            Address=String_NullValue;
            Code=String_NullValue;
            RegDate=DateTime_NullValue;
            RegReasonType=String_NullValue;
            RegReasonNum=String_NullValue;
            RegReasonDate=DateTime_NullValue;
            LiquidationDate=DateTime_NullValue;
            LiquidationReasonType=String_NullValue;
            LiquidationReasonNum=String_NullValue;
            LiquidationReasonDate=DateTime_NullValue;
        }

        public PayerSubdivisionDTO Clone()
        {
            return (PayerSubdivisionDTO)MemberwiseClone();
        }
    }
}
