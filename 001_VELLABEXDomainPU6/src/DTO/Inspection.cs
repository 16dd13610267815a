using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class Inspection:BaseDTO
    {
        /// <summary>
        /// Код проверки
        /// </summary>
        public int InspectionId
        {
            get; 
            set;
        }

        /// <summary>
        /// Код плательщика
        /// </summary> 

        public int PayerId
        {
            get; 
            set;
        }

        /// <summary>
        /// Дата заполнения блока "Акт ПФР"
        /// </summary> 
        public DateTime ActDate
        {
            get; set;
        }

        /// <summary>
        /// Исходящий номер акта
        /// </summary> 
        public string ActNumber
        {
            get; set;
        }

        /// <summary>
        /// Статус проверки
        /// </summary> 
        public int StateId
        {
            get; 
            set;
        }

        /// <summary>
        /// Начало проверяемого периода
        /// </summary> 
        public DateTime PeriodFrom
        {
            get; 
            set;
        }

        /// <summary>
        /// Конец проверяемого периода
        /// </summary> 
        public DateTime PeriodTo
        {
            get; 
            set;
        }

        /// <summary>
        /// Дата начала проведения проверки
        /// Полученная из ЕАИС ПФР. Может изменять пользователь.
        /// </summary>
        public DateTime ExecDateFrom {
            get; 
            set;
        }

        /// <summary>
        /// Минимальная Дата сведений о ЗЛ
        /// </summary>
        public DateTime MinPersonSaveDate
        {
            get; set;
        }

        /// <summary>
        /// Дата заполнения формы "Отчет по итогам проверки" (приходит извне)
        /// </summary>
        public DateTime ReportDate
        {
            get; 
            set;
        }

        public Period Period { get{ return new Period(PeriodFrom, PeriodTo); } }

        public List<PU6DTO> PU6Forms { get; set; }

        public Inspection()
        {
            InspectionId = GetNullValue(InspectionId);
            PeriodFrom = GetNullValue(PeriodFrom);
            PeriodTo = GetNullValue(PeriodTo);
            PayerId = GetNullValue(PayerId);
            ActNumber = GetNullValue(ActNumber);
            ActDate = GetNullValue(ActDate);
            ExecDateFrom = GetNullValue(ExecDateFrom);
            PU6Forms = new List<PU6DTO>();
        }
    }
}
