using System;

namespace VELLABEX.Domain.PU6.DTO
{
    public class PortalQueryDTO
    {
        /// <summary>
        /// Код запроса
        /// </summary>
        public int QueryID { get; set; }
        /// <summary>
        /// Код плательщика
        /// </summary>
        public int PayerID { get; set; }
        /// <summary>
        /// Код пачки форм
        /// </summary>
        public int PackNum { get; set; }
        public string FileText { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// ТИП запроса. =Query_Type_Code._ПУ2
        /// </summary>
        public PortalQueryTypeEnum PortalQueryType { get; set; }
        /// <summary>
        /// Cтатус запроса. Query_S_Code
        /// </summary>
        public PortalQueryStatusEnum PortalQueryStatus { get; set; }
        /// <summary>
        /// Дата запроса
        /// </summary>
        public DateTime PortalQueryDate { get; set; }
        /// <summary>
        /// Рассчитанная сумма и перечень показателей
        /// </summary>
        public byte[] RequestFileBody { get; set; }
        /// <summary>
        /// Информирование об ошибке. Текст ошибки.
        /// </summary>
        public string ErrorText { get; set; }
        /// <summary>
        /// Информирование по ошибкам при формировании проверки ПУ2
        /// </summary>
        public string ErrorTextPU2 { get; set; }
        /// <summary>
        /// Информирование по ошибкам при формировании проверки Отчета об итогах проверки
        /// </summary>
        public string ErrorTextVELLABEXReport { get; set; }
        /// <summary>
        /// Информирование по прочим ошибкам. По умолчанию - данный вид ошибок.
        /// </summary>
        public string ErrorTextOther { get; set; }

        /// <summary>
        /// результат вычисления по пачке обложек
        /// </summary>
        public string ResponseDebt { get; set; }
        /// <summary>
        /// Протокол проверки пачки обложек
        /// </summary>
        public byte[] VELLABEXFineXLS { get; set; }
        /// <summary>
        /// Примечание к запросу
        /// </summary>
        public string Notification { get; set; }
        /// <summary>
        /// Код системного пользователя
        /// </summary>
        public int SysUserCode { get; set; }
    }
}
