/*
 * Describes a payer with its names, registration and liquidation data, time-bounded statuses and
 * subdivisions. The liquidation flags and the check switch are computed from the stored
 * liquidation date, state code and DoNotCheckRegAndLiqDates. GetStatus picks the status valid on a
 * given date from Statuses. Clone gives a copy with its own lists, and Equals and GetHashCode
 * compare a fixed set of scalar fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
	public class VELLABEXPayerDTO : BaseDTO
	{
		public int PayerId { get; set; }
		public string FullName { get; set; }
		public string ShortName { get; set; }
		public string Address { get; set; }

		public DateTime LiqSolutionDate { get; set; }

		public int PayerStateCode { get; set; }

		public DateTime FSZNRegDate { get; set; }

		public int DoNotCheckRegAndLiqDates { get; set; }

		//Плательщик ликвидирован - по состоянию на текущую дату
		public bool IsLiquidated
		{
			get
			{
				// True only when a liquidation decision date is set and the state code is 4. A
				// state code of 4 with no date still gives false.
				return LiqSolutionDate != BaseDTO.DateTime_NullValue && PayerStateCode == 4;
			}
		}

		//Ликвидируется - по состоянию на текущую дату
		public bool IsLiquidatedState
		{
			get
			{
				// Uses the same date check as IsLiquidated but with state code 3. Because the code
				// holds one value at a time, this flag and IsLiquidated are never both true.
				return LiqSolutionDate != BaseDTO.DateTime_NullValue && PayerStateCode == 3;
			}
		}

		/// <summary>
		/// Inverts the stored switch: 0 means the dates are checked, and any other value turns the
		/// check off.
		/// </summary>
		public bool IsCheckRegAndLiqDates { get { return DoNotCheckRegAndLiqDates == 0; } }

		/// <summary>
		/// Признак, если плательщик ИП имеет подчинённых плательщиков: 
		/// 0 - нет, 
		/// 1 - есть ЭП (неограниченное количество), 
		/// 2 - есть только ФЛ
		/// </summary>
		public bool HasChildPayer { get; set; }
		/// <summary>
		/// Тип подчиинения плательщику
		/// </summary>
		public ChildPayerType ChildPayerType { get; set; }

		public List<PayerStatusDTO> Statuses { get; set; }

		public int UNP { get; set; }
		public DateTime RegDate { get; set; }
		public DateTime GosRegDate { get; set; }

		public string PayerType { get; set; }

		/// <summary>
		/// Код субъекта начисления (плательщика) в ПУ-6
		/// </summary>
		public string VELLABEXOrgCode { get; set; }
		/// <summary>
		/// Список подразделений плательщика
		/// </summary>
		public List<PayerSubdivisionDTO> SubDivisionList { get; set; }
		/// <summary>
		/// Признак того, что юрлицо относится к Микроорганизациям
		/// </summary>
		public bool IsMicroOrg { get; set; }
		public VELLABEXPayerDTO()
		{
			// Fields start at BaseDTO's null markers. Statuses and SubDivisionList are not created
			// here and stay null until they are assigned.
			PayerId = BaseDTO.Int_NullValue;
			FullName = BaseDTO.String_NullValue;
			ShortName = BaseDTO.String_NullValue;
			Address = BaseDTO.String_NullValue;
			UNP = BaseDTO.Int_NullValue;
			RegDate = BaseDTO.DateTime_NullValue;
			GosRegDate = BaseDTO.DateTime_NullValue;
			PayerType = BaseDTO.String_NullValue;
			VELLABEXOrgCode = BaseDTO.String_NullValue;
			LiqSolutionDate = BaseDTO.DateTime_NullValue;
			PayerStateCode = BaseDTO.Int_NullValue;
			FSZNRegDate = BaseDTO.DateTime_NullValue;
			IsMicroOrg = false;
		}

		public PayerStatusDTO GetStatus(DateTime actualDate)
		{
			// Returns the first status whose range contains actualDate, with both ends inclusive.
			// An ExpireDate equal to the null marker counts as open-ended, so such a status
			// matches every date from its BeginDate on. When ranges overlap, the earlier list
			// entry wins; when nothing matches, Find returns null.
			return Statuses.Find(item => item.BeginDate <= actualDate && (actualDate <= item.ExpireDate || item.ExpireDate == BaseDTO.DateTime_NullValue));
		}
		/// <summary>
		/// Клонирование объекта
		/// </summary>
		/// <returns></returns>
		public VELLABEXPayerDTO Clone()
		{
			// MemberwiseClone copies the scalars but would leave both lists shared with the
			// source, so each list is replaced below with a new one.
			VELLABEXPayerDTO payer = (VELLABEXPayerDTO)this.MemberwiseClone();
			payer.Statuses = new List<PayerStatusDTO>();
			//Клонируем статусы плательщика
			payer.Statuses.AddRange((this.Statuses ?? new List<PayerStatusDTO>()).Select(s=>s.Clone()));
			//Клонируем подразделения плательщика
			payer.SubDivisionList = new List<PayerSubdivisionDTO>();
			// A null source list gives an empty list in the copy, and each element is added as the
			// result of its own Clone().
			payer.SubDivisionList.AddRange((this.SubDivisionList ?? new List<PayerSubdivisionDTO>()).Select(s => s.Clone()));
			return payer;

		}
		/// <summary>
		/// Метод сравнения плательщиков
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(VELLABEXPayerDTO other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;

			// Compares scalar fields only. Statuses, SubDivisionList, FSZNRegDate,
			// DoNotCheckRegAndLiqDates, HasChildPayer and ChildPayerType play no part, so payers
			// differing only in these are equal.
			return other.PayerId == PayerId && 
				Equals(other.FullName, FullName) &&  
				Equals(other.ShortName, ShortName) && 
				Equals(other.Address, Address) && 
				other.UNP == UNP && 
				other.RegDate.Equals(RegDate) && 
				other.GosRegDate.Equals(GosRegDate) && 
				Equals(other.PayerType, PayerType) && 
				Equals(other.VELLABEXOrgCode, VELLABEXOrgCode) && 
				other.LiqSolutionDate.Equals(LiqSolutionDate) && 
				other.PayerStateCode == PayerStateCode && 
				other.IsMicroOrg == IsMicroOrg;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (VELLABEXPayerDTO)) return false;
			return Equals((VELLABEXPayerDTO) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Hashes exactly the fields that Equals compares, mixing them with 397 and XOR.
				// Keep the two field lists in step so that equal payers always hash alike.
				var result = PayerId;
				result = (result*397) ^ (FullName != null ? FullName.GetHashCode() : 0);
				result = (result*397) ^ (ShortName != null ? ShortName.GetHashCode() : 0);
				result = (result*397) ^ (Address != null ? Address.GetHashCode() : 0);
				result = (result*397) ^ UNP;
				result = (result*397) ^ RegDate.GetHashCode();
				result = (result*397) ^ GosRegDate.GetHashCode();
				result = (result*397) ^ (PayerType != null ? PayerType.GetHashCode() : 0);
				result = (result*397) ^ (VELLABEXOrgCode != null ? VELLABEXOrgCode.GetHashCode() : 0);
				result = (result*397) ^ LiqSolutionDate.GetHashCode();
				result = (result*397) ^ PayerStateCode;
				result = (result*397) ^ IsMicroOrg.GetHashCode();
				return result;
			}
		}
	}
}
