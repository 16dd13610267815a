/*
 * Special mark record whose identity is its code alone. Marks that differ only in dates or
 * document data compare equal and hash alike, so the type can serve as a set or dictionary key.
 * The constructor marks the id, code and both dates empty with BaseDTO sentinels.
 */
using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Особый показатель (специальная отметка)
    /// </summary>
    public class SpecialMarkDTO : BaseDTO
    {
        public int SpecialMarkId { get; set; }
        public string SpecialMarkCode { get; set; }
        public bool IsOKRBSpecialMark { get; set; }
        public DateTime BeginDate { get; set; }
        public DateTime RecExpireDate { get; set; }
        public string DocNum { get; set; }
        public string ParagraphNum { get; set; }
        public string Resolution { get; set; }

        public SpecialMarkDTO()
        {
            SpecialMarkId = Int_NullValue;
            SpecialMarkCode = String_NullValue;
            BeginDate = DateTime_NullValue;
            RecExpireDate = DateTime_NullValue;
        }

        /// <summary>
        /// Отметки равны при равных кодах
        /// </summary>
        public bool Equals(SpecialMarkDTO other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Static object.Equals copes with null on either side, so two marks with null codes
            // are equal.
            return Equals(other.SpecialMarkCode, SpecialMarkCode);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as SpecialMarkDTO);
        }

        public override int GetHashCode()
        {
            // A null code hashes to 0, consistent with Equals treating two null codes as equal.
            return SpecialMarkCode != null ? SpecialMarkCode.GetHashCode() : 0;
        }
    }
}
