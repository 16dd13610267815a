/*
 * Holds one activity period of a PU6 record: dates, activity type, profession codes and ids,
 * special marks and extra values. The constructor that takes a PU6DTO links the owning record and
 * resets the value fields through the inherited GetNullValue. FullProfessionCode joins the
 * profession code and sub code, and Clone gives a shallow copy.
 */
using System;
using System.Diagnostics;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
	/// <summary>
	/// Period of any activity
	/// </summary>
	[DebuggerDisplay("DateFrom={DateFrom.ToShortDateString()}, DateTo={DateTo.ToShortDateString()}")]
	public class ActivityPeriodDTO:BaseDTO
	{
		public long PU6AId { get; set; }
		public long PU6Id { get; set; }
		public PU6DTO PU6 { get; set; }
		public long PUPId { get; set; }
		public DateTime DateFrom { get; set; }
		public DateTime DateTo { get; set; }
		public string ActivityTypeCode { get; set; }
		public int ProfessionCode { get; set; }
		public string ProfessionCodeText { get; set; }
		public int ProfessionSubCode { get; set; }
		public string FullProfessionCode
		{
			get
			{
				// Int32.MinValue marks a missing sub code: code 12 with sub code 3 yields "12.3",
				// but with Int32.MinValue just "12".
				if (ProfessionSubCode != Int32.MinValue)
				{
					return String.Format("{0}.{1}", ProfessionCode, ProfessionSubCode);
				}
				else
				{
					return String.Format("{0}", ProfessionCode);
				}
			}
		}
		public int ProfessionDetailCode { get; set; }
		public int ComplexDoctorCode { get; set; }
		public Boolean IsOKRB {get;set;}

		public int VELLABEXProfessionId { get; set; }
		public int ProfessionId { get; set; }
		public int ProfessionDetailId { get; set; }
		
		public string SpecialMark1 {get;set;}
		public string SpecialMark2 {get;set;}
		public int Extra1 {get;set;}
		public int Extra2 {get;set;}
		public Boolean isCanceledInInsp { set; get; }

		public ActivityPeriodDTO(PU6DTO pu6)
		{
			PU6 = pu6;
			// Each property is passed its own current value and set to what GetNullValue returns;
			// IsOKRB is set to false directly instead.
			PU6AId = GetNullValue(PU6AId);
			PU6Id = GetNullValue(PU6Id);
			PUPId = GetNullValue(PUPId);
			DateFrom = GetNullValue(DateFrom);
			DateTo = GetNullValue(DateTo);
			ActivityTypeCode = GetNullValue(ActivityTypeCode);
			ProfessionCodeText = GetNullValue(ProfessionCodeText);
			ProfessionCode = GetNullValue(ProfessionCode);
			ProfessionSubCode = GetNullValue(ProfessionSubCode);
			ProfessionDetailCode = GetNullValue(ProfessionDetailCode);
			ComplexDoctorCode = GetNullValue(ComplexDoctorCode);
			IsOKRB = false;

			VELLABEXProfessionId = GetNullValue(VELLABEXProfessionId);
			ProfessionId = GetNullValue(ProfessionId);
			ProfessionDetailId = GetNullValue(ProfessionDetailId);

			SpecialMark1 = GetNullValue(SpecialMark1);
			SpecialMark2 = GetNullValue(SpecialMark2);
			Extra1 = GetNullValue(Extra1);
			Extra2 = GetNullValue(Extra2);
		}

		/// <summary>
		/// Leaves every property at its language default, so ProfessionSubCode is 0 rather than
		/// Int32.MinValue and FullProfessionCode yields "0.0".
		/// </summary>
		public ActivityPeriodDTO()
		{
		}

		/// <summary>
		/// The copy shares the same PU6 object, so changes made through either instance's PU6 show
		/// in both.
		/// </summary>
		public ActivityPeriodDTO Clone()
		{
			// Shallow copy new instance value per value in instance
			return (ActivityPeriodDTO)this.MemberwiseClone(); 
		}

	}
}
