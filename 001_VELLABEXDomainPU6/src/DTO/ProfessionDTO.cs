using VELLABEX.Domain.Base;
using System;

namespace VELLABEX.Domain.PU6.DTO
{
	/// <summary>
	/// Профессия
	/// </summary>
	public class ProfessionDTO : BaseDTO, ICloneable
	{

		/// <summary>
		/// Id профессии
		/// </summary>
		public int ProfessionID { get; set; }
		/// <summary>
		/// ОКРБ код
		/// </summary>
		public int OKRBCode { get; set; }

        /// <summary>
        /// Код подпрофессии. Вычисляется, если профессия есть в списке "ОСОБЕННАЯ ДОЛЖНОСТЬ". Используется, только чтобы хранить информацию, которая не используется в реестре.
        /// </summary>
        public int Subcode { get; set; }

        /// <summary>
        /// ОКРБ наименование
        /// </summary>
        public string OKRBName { get; set; }

        /// <summary>
        /// ПУ-6 наименование
        /// </summary>
        public string VELLABEXName { get; set; }

        /// <summary>
        /// Указывает, что у профессии запрещено создавать подразделения
        /// </summary>
        public int IsDepartmentNeccesary { get; set; }

		/// <summary>
		/// Дата начала действия (не используется)
		/// </summary>
		public DateTime BeginDate { get; set; }

		/// <summary>
        	/// Дата окончания действия
        	/// </summary>
        	public DateTime RecExpireDate { get; set; }

        /// <summary>
        /// Признак профессии ОКРБ. Используется для определения процедуры выгрузки должностей для дополнительного списка.
        /// </summary>
        public bool IsOKRBProfession { get; set; }

        /// <summary>
        /// Указывает, что должность устарела и по ней формируется сокращенный список только
        /// </summary>
        public bool ByUse { get; set; }

        /// <summary>
        /// Код Условий и вредности для осованной должности по ПУ/6 - используется для определения признаков договоров
        /// </summary>
        public int ComplexDoctorCode { get; set; }

		/// <summary>
		/// Id детализации профессии для особенной должности
		/// </summary>
		public int ProfessionDetailCode { get; set; }

		/// <summary>
		/// Детализация профессии для особенной должности(устанавливается только в процедуре получения списка должностей - GetPagedList профессид: не является свойством таблицы !!!)
		/// </summary>
		public ProfessionDetailDTO ProfessionDetail { get; set; }

		/// <summary>
		/// Код типа детализации
		/// </summary>
		public int ProfessionDetailTypeCode
		{
			get
			{
				if (ProfessionDetail != null)
				{
					return ProfessionDetail.ProfessionDetailTypeCode;
				}

				return  Int_NullValue;
			}
		}
		
		/// <summary>
		/// Строковое представление кода детализации
		/// </summary>
		public string OkrbAndSubCode
		{
			get
			{
				return IsNullValue(Subcode) ? String.Format("{0}", OKRBCode) : String.Format("{0}.{1}", OKRBCode, Subcode);
			}
		}

		public ProfessionDTO()
		{
			ProfessionID = Int_NullValue;
			OKRBCode = Int_NullValue;
			Subcode = Int_NullValue;
			OKRBName = String_NullValue;
			VELLABEXName = String_NullValue;
			IsDepartmentNeccesary = 0;
			ComplexDoctorCode = Int_NullValue;
			ProfessionDetailCode = Int_NullValue;
			ProfessionDetail = null;
			BeginDate = DateTime_NullValue;
			RecExpireDate = DateTime_NullValue;

		}
		public object Clone()
		{
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Метод сравнения профессий
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(ProfessionDTO other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return Equals(other.ProfessionDetail, ProfessionDetail) && 
				other.ComplexDoctorCode == ComplexDoctorCode && 
				other.ByUse.Equals(ByUse) && 
				other.IsOKRBProfession.Equals(IsOKRBProfession) && 
				other.RecExpireDate.Equals(RecExpireDate) && 
				other.BeginDate.Equals(BeginDate) && 
				other.IsDepartmentNeccesary == IsDepartmentNeccesary && 
				Equals(other.VELLABEXName, VELLABEXName) && 
				Equals(other.OKRBName, OKRBName) && 
				other.Subcode == Subcode && 
				other.OKRBCode == OKRBCode && 
				other.ProfessionID == ProfessionID;
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != typeof (ProfessionDTO)) return false;
			return Equals((ProfessionDTO) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var result = (ProfessionDetail != null ? ProfessionDetail.GetHashCode() : 0);
				result = (result*397) ^ ComplexDoctorCode;
				result = (result*397) ^ ByUse.GetHashCode();
				result = (result*397) ^ IsOKRBProfession.GetHashCode();
				result = (result*397) ^ RecExpireDate.GetHashCode();
				result = (result*397) ^ BeginDate.GetHashCode();
				result = (result*397) ^ IsDepartmentNeccesary;
				result = (result*397) ^ (VELLABEXName != null ? VELLABEXName.GetHashCode() : 0);
				result = (result*397) ^ (OKRBName != null ? OKRBName.GetHashCode() : 0);
				result = (result*397) ^ Subcode;
				result = (result*397) ^ OKRBCode;
				result = (result*397) ^ ProfessionID;
				return result;
			}
		}
	}
}
