using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class VELLABEXReply : BaseDTO
    {
        /// <summary>
        /// Уникальный идентификатор ответного сообщения 
        /// </summary>
        public int ReplyId { get; set; }

        /// <summary>
        /// Id плательщика 
        /// </summary>
        public int PayerId { get; set; }

        /// <summary>
        /// Дата и время составления ответного сообщения 
        /// </summary>
        public DateTime Date { get; set; }

        /// <summary>
        /// Id отчета, на который составлено ответное сообщение 
        /// </summary>
        public int ReportId { get; set; }

        /// <summary>
        /// Принятый статус отчета 
        /// </summary>
        public ReplyStatusEnum Status { get; set; }

        /// <summary>
        /// Сообщения к ответу: Key - код ошибки, Value - описание ошибки
        /// </summary>
        public Dictionary<int, string> Messages { get; set; }

        /// <summary>
        /// Дата и время выгрузки отчета на внешний документ формата VELLABEXReportDTO 
        /// </summary>
        public DateTime ReportUnloadDate { get; set; }

        public VELLABEXReply()
        {
            this.Messages = new Dictionary<int, string>();
        }
    }
}
