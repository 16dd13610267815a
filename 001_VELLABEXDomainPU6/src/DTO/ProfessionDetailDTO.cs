/*
 * Holds one detail record of a profession, with its type code and names, and gives it value
 * equality. ProfessionDTO compares and hashes its ProfessionDetail through these overrides. Two
 * professions therefore match only when their details match field by field.
 */
using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Детализация должности ИНФОРМАЦИОННОЕ ШТАБНОЕ РАСПИСАНИЕ №5  
    /// </summary>
    public class ProfessionDetailDTO : BaseDTO, ICloneable
    {




        /// <summary>
        /// Id детализации должности 
        /// </summary>
        public int ProfessionDetailID { get; set; }

        /// <summary>
        /// Код детализации профессии
        /// </summary>
        public int ProfessionDetailCode { get; set; }

        /// <summary>
        /// Код типа детализации
        /// </summary>
        public int ProfessionDetailTypeCode { get; set; }

        /// <summary>
        /// Название детализации профессии
        /// </summary>
        public string ProfessionDetailName { get; set; }

        /// <summary>
        /// Название типа детализации
        /// </summary>
        public string ProfessionDetailType { get; set; }

       
        public ProfessionDetailDTO()
		{
			// Each field starts at BaseDTO's null marker rather than the CLR default, so an
			// unfilled record can be told apart from one holding a real zero or empty name.
			ProfessionDetailID = Int_NullValue;
			ProfessionDetailCode = Int_NullValue;
			ProfessionDetailTypeCode = Int_NullValue;
			ProfessionDetailName = String_NullValue;
			ProfessionDetailType = String_NullValue;
			

		}
		public object Clone()
		{
			// This is a shallow copy. Every field is an int or an immutable string, so the copy
			// holds no reference that changes along with the source.
			return this.MemberwiseClone();
		}
		/// <summary>
		/// Метод сравнения профессий
		/// </summary>
		/// <param name="other"></param>
		/// <returns></returns>
		public bool Equals(ProfessionDetailDTO other)
		{
			if (ReferenceEquals(null, other)) return false;
			if (ReferenceEquals(this, other)) return true;
			return other.ProfessionDetailID == ProfessionDetailID && 
				other.ProfessionDetailCode == ProfessionDetailCode && 
				other.ProfessionDetailTypeCode == ProfessionDetailTypeCode && 
				Equals(other.ProfessionDetailName, ProfessionDetailName) && 
				Equals(other.ProfessionDetailType, ProfessionDetailType);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			// An exact type match is required, so an instance of a derived class is never equal to
			// a ProfessionDetailDTO.
			if (obj.GetType() != typeof (ProfessionDetailDTO)) return false;
			return Equals((ProfessionDetailDTO) obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				// Combines the same five fields that Equals compares, multiplying by 397 and
				// XOR-ing; unchecked lets the product wrap on overflow. A field added to Equals
				// must be added here too, or equal objects could hash differently.
				var result = ProfessionDetailID;
				result = (result*397) ^ ProfessionDetailCode;
				result = (result*397) ^ ProfessionDetailTypeCode;
				result = (result*397) ^ (ProfessionDetailName != null ? ProfessionDetailName.GetHashCode() : 0);
				result = (result*397) ^ (ProfessionDetailType != null ? ProfessionDetailType.GetHashCode() : 0);
				return result;
			}
		}
	}
}
