/*
 * Builds plain-text lists of validation messages: FormatPU6 adds each message to a caller's
 * builder as a bullet followed by a blank line, and GetErrorTextForOnePU6 returns one validator's
 * errors as a numbered list.
 */
using System.Collections.Generic;
using System.Text;
using VELLABEX.Domain.PU6;
using VELLABEX.Domain.PU6.BLL.ValidationRule;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    public class NabivalkaValidationLogFormatter
    {
        public static void FormatPU6(StringBuilder sb, List<RuleMessage> pu6Messages)
        {
            foreach (RuleMessage msg in pu6Messages)
            {
                sb.Append("• ");
                sb.AppendLine(msg.Text);
                sb.AppendLine(string.Empty);
            }
        }

        public static string GetErrorTextForOnePU6(PU6ValidatorBase validator)
        {
            StringBuilder errorsSB = new StringBuilder();

            // Numbering starts at 1, so two errors give the lines "1) …" and "2) …", each ending
            // with a line break.
            for (int j = 0; j < validator.ErrorMessages.Count; j++)
                errorsSB.AppendLine(string.Format("{0}) {1}", j + 1, validator.ErrorMessages[j].Text));

            return errorsSB.ToString();
        }
        
    }
}
