using System.Collections.Generic;
using VELLABEX.Domain.Base;
using System;

namespace VELLABEX.Domain.PU6.DTO
{
	public class VELLABEXReportDTO : BaseDTO
	{
		private bool isClosed = false;

		public int ReportId { get; set; }
		public int ReportNum { get; set; }
		public int PayerId { get; set; }
		public string ReportType { get; set; }
		public string XMLVersion { get; set; }
		public DateTime StartDate { get; set; }
		public DateTime PayerDocDate { get; set; }
		public DateTime FormDate { get; set; }
		public DateTime UnloadDate { get; set; }

		/// <summary>
		/// Номер документа плательщика
		/// </summary>
		public string PayerDocNum { get; set; }

		/// <summary>
		/// Тип документа плательщика: 3 = день регистрации плательщика в ФСЗН, 4 - день снятия с учета плательщика в ФСЗН
		/// </summary>
		public PayerDocTypeEnum PayerDocType { get; set; }

		public List<VELLABEXRowDTO> Rows { get; set; }

		/// <summary>
		/// Признак закрытия предыдущей операции
		/// </summary>
		public bool IsClosed
		{
			get
			{
				return isClosed;
			}
			set
			{
				isClosed = value;
			}
		}

		/// <summary>
		/// Следующий номер
		/// </summary>
		public int NextOrderNum
		{
			get
			{
				return Rows.Count + 1;
			}
			set
			{

			}
		}

		/// <summary>
		/// Наименование файла отчета.
		/// </summary>
		public string ReportFileName { get; set; }

		#region Поля, только для выгрузки отчетов
		/// <summary>
		/// Ответ на отчет (при выгрузке отчета)
		/// </summary>
		public VELLABEXReply Reply { get; set; }
		#endregion

		public VELLABEXReportDTO()
		{
			ReportId = BaseDTO.Int_NullValue;
			PayerId = BaseDTO.Int_NullValue;
			XMLVersion = "1.0";
			FormDate = DateTime.Now;
			StartDate = BaseDTO.DateTime_NullValue;
			PayerDocDate = BaseDTO.DateTime_NullValue;
			PayerDocNum = BaseDTO.String_NullValue;
			ReportNum = BaseDTO.Int_NullValue;
			ReportType = "pp";
			Rows = new List<VELLABEXRowDTO>();
		}
	}
}
