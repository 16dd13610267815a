/*
 * Turns a PU6Type value into its Russian display caption, with one fixed label for each listed
 * enum member.
 */
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class PU6TypeViewModel
    {
        public PU6Type PU6Type { get; set; }

        public override string ToString()
        {
            // A value not covered by the switch leaves this empty string, so ToString then returns
            // "".
            string fullString = string.Empty;
            switch (PU6Type)
            {
                // Each caption ends with its one-letter code in parentheses. The three debt
                // variants reuse their base caption plus a debt suffix, so related kinds line up
                // in a list.
                case PU6Type.Correction: fullString = "Корректирующая (К)"; break;
                case PU6Type.Initial: fullString = "Исходная (И)"; break;
                case PU6Type.Rejection: fullString = "Отменяющая (О)"; break;
                case PU6Type.PensionAssignment: fullString = "Назначение пенсии (П)"; break;
                case PU6Type.InitialDebt: fullString = "Исходная (И) - <задолженность>"; break;
                case PU6Type.PensionAssignmentDebt: fullString = "Назначение пенсии (П) - <задолженность>"; break;
                case PU6Type.CorrectionDebt: fullString = "Корректирующая (К) - <задолженность>"; break;
            }
            return fullString;
        }
    }
}
