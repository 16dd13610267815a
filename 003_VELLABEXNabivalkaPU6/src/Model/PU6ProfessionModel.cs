/*
 * Wraps a chosen profession DTO and an optional doctor DTO, and builds the code and name strings
 * shown for them. ToString defers to ProfessionViewModel, while the other strings are assembled
 * here from DTO fields. Clone gives a copy whose profession can be edited on its own, and equality
 * and hashing compare both DTOs.
 */
using System;
using System.Globalization;
using System.Text;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Model {

    /// <summary>
    /// Структура для хранения выбранной профессии.
    /// </summary>
    public class PU6ProfessionModel : ICloneable
    {
        /// <summary>
        /// Выбранная профессия.
        /// </summary>
        public ProfessionDTO Profession { get; set; }

        /// <summary>
        /// Общез-сменный доктор.
        /// </summary>
        public ComplexDoctorDTO ComplexDoctor { get; set; }

        /// <summary>
        /// Only Profession is passed to the view model, so ComplexDoctor never changes this text.
        /// When there is no profession, the result is an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Profession != null) {
                var professionViewModel = new ProfessionViewModel {
                    Profession = new PU6ProfessionModel {
                        Profession = this.Profession
                    }
                };

                return professionViewModel.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Строка с кодом выбранной профессии.
        /// </summary>
        /// <returns>Строка с кодом профессии.</returns>
        public string ToProfessionCodeString()
        {
            if (Profession != null) {
                StringBuilder str = new StringBuilder(Profession.OKRBCode.ToString(CultureInfo.InvariantCulture));

                // A dot and the subcode are added only for non-OKRB professions whose subcode is
                // not the null marker. For example, code 1234 with subcode 5 gives 1234.5, while
                // an OKRB profession with the same values gives 1234.
                if (!BaseDTO.IsNullValue(Profession.Subcode) && !Profession.IsOKRBProfession)
                    str.Append("." + Profession.Subcode.ToString(CultureInfo.InvariantCulture));

                return str.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Строка с именем выбранной профессии.
        /// </summary>
        /// <returns>Строка с именем профессии.</returns>
        public string ToProfessionNameString()
        {
            if (Profession != null) {
                StringBuilder str = new StringBuilder();

                if (Profession.IsOKRBProfession) {
                    str.Append(Profession.OKRBName);
                } else {
                    str.Append(Profession.VELLABEXName);
                }

                // Optional parts follow after asterisks, as in Name*Detail*Post*Department; a
                // missing detail or doctor drops its segment.
                if (Profession.ProfessionDetail != null && !BaseDTO.IsNullValue(Profession.ProfessionDetail.ProfessionDetailName))
                    str.Append("*" + Profession.ProfessionDetail.ProfessionDetailName);

                if (ComplexDoctor != null)
                    str.Append("*" + ComplexDoctor.DoctorPost + "*" + ComplexDoctor.DoctorDepartment);

                return str.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Клонирование объекта.
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // MemberwiseClone copies references only, so the nested DTOs are replaced below.
            // ComplexDoctor is not cloned and stays shared between the original and the copy.
            PU6ProfessionModel newPU6Profession = (PU6ProfessionModel)MemberwiseClone();
            newPU6Profession.Profession = Profession != null ? (ProfessionDTO) Profession.Clone() : null;

            // This step gives the copied profession its own detail instance rather than the
            // original's.
            if (Profession != null && Profession.ProfessionDetail != null) {
                newPU6Profession.Profession.ProfessionDetail = (ProfessionDetailDTO) Profession.ProfessionDetail.Clone();
            }
            
            return newPU6Profession;
        }

        public bool Equals(PU6ProfessionModel other)
        {
            if (other == null) return false;
            if (ReferenceEquals(this, other)) return true;
            // object.Equals treats two nulls as equal and otherwise defers to the DTOs' own
            // Equals.
            return Equals(other.Profession, Profession) && Equals(other.ComplexDoctor, ComplexDoctor);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != typeof(PU6ProfessionModel)) return false;
            return Equals((PU6ProfessionModel)obj);
        }

        public override int GetHashCode()
        {
            // The unchecked block lets the multiply by 397 wrap on overflow instead of throwing.
            // Null members count as 0.
            unchecked {
                return ((Profession != null ? Profession.GetHashCode() : 0) * 397) ^ (ComplexDoctor != null ? ComplexDoctor.GetHashCode() : 0);
            }
        }
    }
}
