/*
 * Converts between PU6Type values and their one- or two-letter Cyrillic codes. ToClientStr and
 * ToPU6Type are mutual inverses over the seven named types, writing each debt variant as its base
 * letter plus З. ToStr gives debt variants the base letter alone, so ToStr(t) equals
 * ToClientStr(ToServerPU6Type(t)) for all seven. Any other value, such as None or an unknown code,
 * throws in the three string methods.
 */
using System;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public static class PU6TypeConverter
    {
        /// <summary>
        /// Debt variants collapse onto their base letter, so this code cannot be parsed back to a
        /// debt type: the "И" written for InitialDebt parses as Initial.
        /// </summary>
        public static string ToStr(PU6Type pu6Type)
        {   
            string str = null;
            switch (pu6Type)
            {
                case PU6Type.Initial:
                    str = "И";
                    break;
                case PU6Type.Correction:
                    str = "К";
                    break;
                case PU6Type.Rejection:
                    str = "О";
                    break;
                case PU6Type.PensionAssignment:
                    str = "П";
                    break;
                case PU6Type.InitialDebt:
                    str = "И";
                    break;
                case PU6Type.PensionAssignmentDebt:
                    str = "П";
                    break;
                case PU6Type.CorrectionDebt:
                    str = "К";
                    break;
                default:
                    throw new Exception("Invalid PU6 type");
            }
            return str;
        }


        /// <summary>
        /// Unlike ToStr, each of the seven types gets a distinct code here, so the result
        /// round-trips through ToPU6Type.
        /// </summary>
        public static string ToClientStr(PU6Type pu6Type)
        {
            string str = null;
            switch (pu6Type)
            {
                case PU6Type.Initial:
                    str = "И";
                    break;
                case PU6Type.Correction:
                    str = "К";
                    break;
                case PU6Type.Rejection:
                    str = "О";
                    break;
                case PU6Type.PensionAssignment:
                    str = "П";
                    break;
                case PU6Type.InitialDebt:
                    str = "ИЗ";
                    break;
                case PU6Type.PensionAssignmentDebt:
                    str = "ПЗ";
                    break;
                case PU6Type.CorrectionDebt:
                    str = "КЗ";
                    break;
                default:
                    throw new Exception("Invalid PU6 type");
            }
            return str;
        }

        public static PU6Type ToPU6Type(string type)
        {
            // ToUpper makes the lookup case-insensitive; a null type throws before the switch is
            // reached.
            switch (type.ToUpper())
            {
                case "И":
                    return PU6Type.Initial;
                case "К":
                    return PU6Type.Correction;
                case "О":
                    return PU6Type.Rejection;
                case "П":
                    return PU6Type.PensionAssignment;
                case "ИЗ":
                    return PU6Type.InitialDebt;
                case "ПЗ":
                    return PU6Type.PensionAssignmentDebt;
                case "КЗ":
                    return PU6Type.CorrectionDebt;
                default:
                    throw new Exception("Invalid PU6 type");
            }
        }

        /// <summary>
        /// Maps each debt variant to its base type and returns Rejection and every other value
        /// unchanged, including values the string converters reject.
        /// </summary>
        public static PU6Type ToServerPU6Type(PU6Type pu6Type)
        {
            switch (pu6Type)
            {
                case PU6Type.InitialDebt:
                    return PU6Type.Initial;
                case PU6Type.PensionAssignmentDebt:
                    return PU6Type.PensionAssignment;
                case PU6Type.CorrectionDebt:
                    return PU6Type.Correction;
                default:
                    return pu6Type;
            }
        }
    }
}
