/*
 * Builds the one-line text shown for a profession entry from its code, name and optional detail
 * and doctor parts, or an empty string when no profession is set.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Nabivalka.PU6.Model;
using System;
using System.Globalization;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class ProfessionViewModel
    {
        public PU6ProfessionModel Profession { get; set; }


        public override string ToString()
        {
            if (Profession != null)
            {
                // The label starts with "<1> " when IsOKRBProfession is set and "<2> " otherwise,
                // then the code in invariant culture. Only the second kind gets ".subcode", and
                // only when Subcode is not BaseDTO's null value.
                StringBuilder fullString = new StringBuilder(Profession.Profession.IsOKRBProfession ? "<1> " : "<2> ");
                fullString.Append(Profession.Profession.OKRBCode.ToString(CultureInfo.InvariantCulture));
                if (!Profession.Profession.IsOKRBProfession)
                    if (!BaseDTO.IsNullValue(Profession.Profession.Subcode))
                        fullString.Append("." + Profession.Profession.Subcode.ToString(CultureInfo.InvariantCulture));
                // The prefix and code are left-aligned and padded to 9 characters so the names
                // after them line up. For example, "<1> 123" (7 characters) gains two trailing
                // spaces, while longer text is kept whole.
                fullString = new StringBuilder(string.Format("{0,-9}", fullString));

                // The name in parentheses is chosen by the same flag, followed by an optional
                // "*detail" part and an optional "*post*department" part taken from ComplexDoctor.
                if (Profession.Profession.IsOKRBProfession)
                {
                    fullString.Append(" (" + Profession.Profession.OKRBName.Trim());
                }
                else
                {
                    fullString.Append(" (" + Profession.Profession.VELLABEXName.Trim());
                }
                if ((Profession.Profession.ProfessionDetail != null) && (!BaseDTO.IsNullValue(Profession.Profession.ProfessionDetail.ProfessionDetailName)))
                    fullString.Append("*" + Profession.Profession.ProfessionDetail.ProfessionDetailName.Trim());
                if (Profession.ComplexDoctor != null)
                    fullString.Append("*" + Profession.ComplexDoctor.DoctorPost.Trim() + "*" + Profession.ComplexDoctor.DoctorDepartment.Trim());
                fullString.Append(")");

                return fullString.ToString();
            }
            else return string.Empty;
        }
    }
}
