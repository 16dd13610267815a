/*
 * Describes a doctor of a complex medical commission by commission code, post and department, with
 * value equality over those three fields. The constructor starts each field at the base class's
 * null marker, and GetHashCode combines the same fields that Equals compares, so equal objects
 * hash alike.
 */
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class ComplexDoctorDTO : BaseDTO
    {
        /// <summary>
        /// Код комплексной врачебной комиссии в справочнике
        /// </summary>
        public int ComplexDoctorCode { get; set; }

        /// <summary>
        /// Должность
        /// </summary>
        public string DoctorPost { get; set; }

        /// <summary>
        /// Подразделение
        /// </summary>
        public string DoctorDepartment { get; set; }

        public ComplexDoctorDTO()
        {
            ComplexDoctorCode = Int_NullValue;
            DoctorDepartment = String_NullValue;
            DoctorPost = String_NullValue;
        }

        public bool Equals(ComplexDoctorDTO other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // The strings go through the static object.Equals, so two null posts or departments
            // count as equal.
            return other.ComplexDoctorCode == ComplexDoctorCode && Equals(other.DoctorPost, DoctorPost) && Equals(other.DoctorDepartment, DoctorDepartment);
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // The exact type must match, so an instance of a derived class is never equal to this
            // one.
            if (obj.GetType() != typeof(ComplexDoctorDTO))
            {
                return false;
            }
            return Equals((ComplexDoctorDTO)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // A null string adds 0. Unchecked lets the multiplications by 397 wrap around
                // instead of throwing on overflow.
                return (ComplexDoctorCode * 397 ^ (DoctorPost != null ? DoctorPost.GetHashCode() : 0)) * 397 ^ (DoctorDepartment != null ? DoctorDepartment.GetHashCode() : 0);
            }
        }
    }
}
