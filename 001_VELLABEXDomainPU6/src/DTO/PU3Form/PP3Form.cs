using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Diagnostics;

namespace VELLABEX.Domain.PU6.DTO.PU3Form
{
	/// <summary>
	/// PU3Form contains values used for filling PU3 xml files
	/// </summary>
	[Serializable]
	public class PU3Form
	{

		#region PP3 Descriptions

		/// <summary>
		/// ПФ формы ПУ-3
		/// </summary>
		public string EnsuranceNum { get; set; }

		/// <summary>
		/// "О" - Первичная; "Д" - Итоговая; "У" - Уточнённая
		/// </summary>
		public string PU3Type { get; set; }

		/// <summary>
		/// Year
		/// </summary>
		public int Year { get; set; }

		/// <summary>
		/// Quarter
		/// </summary>
		public int Quarter { get; set; }

		/// <summary>
		/// от какого номера
		/// </summary>
		public Int64 npu04001 { get; set; }

		/// <summary>
		/// до какого номера
		/// </summary>
		public Int64 npu04002 { get; set; }

		/// <summary>
		/// Дата формирования реестра
		/// </summary>
		public DateTime dop { get; set; }

		#endregion PP3 Descriptions

		public List<PU3FormActivityPeriod> ActivityPeriods { get; set; }
		public List<PU3FormContribution> Contributions { get; set; }
		public PU3FormKKZL KKZL { get; set; }

		public PU3Form()
		{
			ActivityPeriods = new List<PU3FormActivityPeriod>();
			Contributions = new List<PU3FormContribution>();
		}
	}


	/// <summary>
	/// ActivityPeriod for PU-3 forms
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{DateFrom}-{DateTo}-{PU3ActivityTypeCode}")]
	public class PU3FormActivityPeriod
	{
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public PU3ActivityTypeCodes PU3ActivityTypeCode { get; set; }
	}


	/// <summary>
	/// Contributions for PU-3 forms
	/// </summary>
	[Serializable]
	[DebuggerDisplay("Month = {Month}, PaymentSum = {PaymentSum}, IllnessSum = {IllnessSum}, ContributionSum = {ContributionSum}")]
	public class PU3FormContribution
	{
		public int Month {get;set;}

		public decimal PaymentSum { get; set; }
		public decimal IllnessSum { get; set; }
		public decimal ContributionSum { get; set; }
	}
}
