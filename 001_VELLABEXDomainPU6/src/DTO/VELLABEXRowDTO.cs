using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class VELLABEXRowDTO : BaseDTO
    {

        #region Поля только для приема отчетов
        /// <summary>
        /// Id строки отчета
        /// </summary>
        public int ReportRowId { get; set; }

        /// <summary>
        /// Id отчета
        /// </summary>
        public int ReportId { get; set; }

        /// <summary>
        /// Порядковый номер в отчете
        /// </summary>
        public int OrderNum { get; set; }

        /// <summary>
        /// Основание для проведения операций
        /// </summary>
        public string Reason { get; set; }

        /// <summary>
        /// Id-шник вида основания (1 - подтверждение трудовых отношений (деятельности) прошлых лет, 2 - подтверждение на очередной отчетный период)
        /// </summary>
        public int ReasonId { get; set; }

        /// <summary>
        /// Id профессии
        /// </summary>
        public int ProfessionId { get; set; }

		/// <summary>
		/// Код профессии
		/// </summary>
		public int ProfessionCode { get; set; }

		/// <summary>
		/// Код одинарной профессии или подпрофессии
		/// <see cref="ProfessionDetailCode"/> - описывает код профессии
		/// /// </summary>

		public int ProfessionSubCode { get; set; }
		/// <summary>
		/// Код должности
		/// </summary>
		public int ProfessionDetailCode { get; set; }
		/// <summary>
		/// Внутренний код <see cref="PayerHierarchy">детализации должности плательщика</see>
		/// </summary>
		public int ProfessionDetailId { get; set; }

		/// <summary>
		/// Код (тип) деятельности
		/// </summary>
		public string ActivityTypeCode { get; set; }

		/// <summary>
		/// Наименование внутренней профессии
		/// </summary>
		public string VELLABEXProfessionName { get; set; }
		/// <summary>
		/// Код условий и вредности
		/// </summary>
		public int ComplexDoctorCode { get; set; }
		/// <summary>
		/// Код подразделения
		/// </summary>
		public string DepartmentCode { get; set; }

		/// <summary>
        /// Наименование подразделения
        /// </summary>
        public string DepartmentName { get; set; }

        /// <summary>
        /// Особые отметки -только для СИЗ !!!
        /// </summary>
        public string SpecialMark { get; set; }
        /// <summary>
        /// Формат для составления дополнительного списка
        /// </summary>
        public string SpecialMark2 { get; set; }
		/// <summary>
		/// Тариф 
		/// </summary>
		public decimal Tariff { get; set; }

		/// <summary>
		/// Количество рабочих мест
		/// </summary>
		public int WorkplacesAmount { get; set; }

        /// <summary>
        /// Дата начала деятельности, подтверждения трудовых отношений
        /// </summary>
        public DateTime BeginDate { get; set; }

        /// <summary>
        /// Дата окончания деятельности и подтверждения трудовых отношений
        /// </summary>
        public DateTime EndDate { get; set; }

		/// <summary>
		/// Дата приказа установления подпрофессии или условий труда
		/// </summary>
		public DateTime CertificationOrderDate { get; set; }

		/// <summary>
		/// Номер приказа установления подпрофессии или условий труда
		/// </summary>
		public string CertificationOrderNum { get; set; }

		/// <summary>
		/// Реквизиты приказа с кодом подпрофессии и условиями и вредностью
		/// </summary>
		public string CertificationOrder
		{
			get
			{
				if (CertificationOrderDate != DateTime_NullValue && !string.IsNullOrEmpty(CertificationOrderNum))
				{
					return "№ " + CertificationOrderNum + " от " + CertificationOrderDate.ToShortDateString();
				}

				return "";
			}
		}

        /// <summary>
        /// Тип строки платежного документа
        /// </summary>
        public RowTypeEnum RowType { get; set; }

        /// <summary>
        /// Дата прекращения
        /// </summary>
        public DateTime CancelDate { get; set; }

        /// <summary>
        /// ReportRowID строки отчета на закрытие/корректировку (Id строки записи базы данных).
        /// </summary>
        public int ParentRowID { get; set; }

        /// <summary>
        /// Дата закрытия/корректировки
        /// </summary>
        public DateTime ParentCancelDate { get; set; }

        /// <summary>
        /// Дата отчета
        /// </summary>
        public DateTime ReportStartDate { get; set; }

        /// <summary>
        /// ReportRowID строки отчета, удалившего данную строку (Id строки записи базы данных).
        /// </summary>
        public int DeletedByRow { get; set; }

        /// <summary>
        /// Признак обработки строки отчета при выгрузке
        /// </summary>
        public bool IsUnloaded { get; set; }

        /// <summary>
        /// Указывает, что данная строка отчета содержит внутреннюю должность "по совместительству". IsInternalByUse
        /// </summary>
        public bool IsProfessionByUse { get; set; }

        /// <summary>
        /// Reportnum строки отчета, удалившего данную строку.
        /// </summary>
        public int DeletedByReportNum { get; set; }

		/// <summary>
		/// Признак, что строку надо удалить
		/// </summary>
		public bool DeleteRow { get; set; }
        /// <summary>
        /// Является строка, содержащая ОКЗ профессии
        /// </summary>
        public bool IsOKRBProfession { get; set; }
        public DateTime StartDate { get; set; }

		#endregion
		/// <summary>
		/// Дата начала действия записи - используется для фильтрации по активности записей на портале
		/// </summary>
		public DateTime ActualDateFrom
		{
			get
			{
				//для удаленных активных записей не расчитывается диапазон действия

				if (RowType == RowTypeEnum.DELETE)
					return DateTime_NullValue;

				return BeginDate.Date >= ReportStartDate ? BeginDate.Date : ReportStartDate.Date;
			}
		}
		/// <summary>
		/// Дата окончания действия записи - используется для фильтрации по активности записей на портале
		/// </summary>
		public DateTime ActualDateTo
		{
			get
			{
				//для удаленных активных записей не расчитывается диапазон действия

				if (RowType == RowTypeEnum.DELETE)
					return DateTime_NullValue;
				return CancelDate == DateTime_NullValue ? EndDate.Date : CancelDate.AddDays(-1).Date;
			}
		}
		/// <summary>
		/// Id подразделения, в котором числится запись из ПП
		/// </summary>
		public int PayerSubdivisionId { get; set; }
        public VELLABEXRowDTO()
        {
            ReportRowId = Int_NullValue;
            Reason = String_NullValue;
            ReasonId = Int_NullValue;
            ProfessionId = Int_NullValue;
	        ProfessionCode = Int_NullValue;
	        ProfessionSubCode = Int_NullValue;
	        ProfessionDetailCode = Int_NullValue;
	        ProfessionDetailId = Int_NullValue;
            ActivityTypeCode = String_NullValue;
            VELLABEXProfessionName = String_NullValue;
			ComplexDoctorCode = Int_NullValue;
            DepartmentCode = String_NullValue;
            DepartmentName = String_NullValue;
			SpecialMark = String_NullValue;
			SpecialMark2= String_NullValue;
            Tariff = Decimal_NullValue;
            WorkplacesAmount = Int_NullValue;
            BeginDate = DateTime_NullValue;
            EndDate = DateTime_NullValue;
            RowType = RowTypeEnum.NEW;
            CancelDate = DateTime_NullValue;
			ParentRowID = Int_NullValue;
            DeletedByRow = Int_NullValue;
			PayerSubdivisionId = Int_NullValue;
        }
    }
}
