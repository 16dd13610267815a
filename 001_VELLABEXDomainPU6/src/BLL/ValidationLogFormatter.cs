/*
 * Renders a PU6Validator's ErrorMessages as text. The GetSimpleText overloads filter messages by
 * type and prepend a pack header when a payer id is known. They then list the deduplicated
 * messages as bullets, each preceded by a person line when the message has a form. GetHtmlText
 * HTML-encodes that text and turns line breaks into br tags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public static class ValidationLogFormatter
    {
        public static string GetSimpleText(PU6Validator validator)
        {
            return GetSimpleText(validator, RuleMessageType.All);
        }

        public static string GetHtmlText(PU6Validator validator)
        {
            // Encoding runs before the replacement so the inserted tags are not escaped; the \r
            // from "\r\n" stays in the output.
            return System.Net.WebUtility.HtmlEncode(GetSimpleText(validator)).Replace("\n", "<br/>");
        }

        public static string GetSimpleText(PU6Validator validator, RuleMessageType messageType)
        {
            var messages = GetMessages(validator, messageType);
            return GetSimpleText(validator.PayerId, validator.PackNum, messages);
        }

        public static string GetSimpleText(int payerId, long packNum, List<RuleMessage> messages)
        {
            var sb = new StringBuilder();

            // PayerId and PackNum are set only by Check(PackDTO), so the other Check overloads
            // leave payerId at zero and no header is written; an empty message list also
            // suppresses the header.
            if (payerId > 0 && messages.Count > 0)
            {
                sb.AppendFormat("УНПФ {0} пачка № {1} не соответствует правилам заполнения и приема форм ПУ-6. \r\n", payerId, packNum);
            }

            sb.Append(GetSimpleTextPU6Messages(messages));
            return sb.ToString();
        }

        public static string GetSimpleTextPU6Messages(List<RuleMessage> messages)
        {
            var sb = new StringBuilder();
            // RuleMessage.Distinct decides which messages count as duplicates.
            foreach (var message in RuleMessage.Distinct(messages))
            {
                if (message.PU6 != null)
                {
                    sb.AppendLine();
                    // Only the first letter of the first and middle names is printed; a null or
                    // empty name prints as an empty string.
                    sb.AppendLine(string.Format(
                        "Страховой №:{0} {1} {2} {3}",
                        message.PU6.EnsuranceNum,
                        message.PU6.LName,
                        string.IsNullOrEmpty(message.PU6.FName)
                        ? string.Empty
                        : message.PU6.FName.Substring(0, 1),
                        string.IsNullOrEmpty(message.PU6.MName)
                        ? string.Empty
                        : message.PU6.MName.Substring(0, 1)));
                }

                sb.Append("• ");
                sb.AppendLine(message.Text);
            }
            return sb.ToString();
        }

        private static List<RuleMessage> GetMessages(PU6Validator validator, RuleMessageType messageType)
        {
            if (messageType != RuleMessageType.All)
            {
                // Filtering returns a new list, while All returns the validator's own list, so
                // changes to that list reach ErrorMessages.
                return validator.ErrorMessages.FindAll(q => q.MessageType == messageType);
            }
            return validator.ErrorMessages;
        }

        public static string GetErrorTextForOnePU6(PU6Validator validator)
        {
            var result = new StringBuilder();
            for (int index = 0; index < validator.ErrorMessages.Count; index++)
            {
                // Numbers all messages from 1, regardless of type and without removing duplicates.
                result.AppendLine(string.Format("{0}) {1}", index + 1, validator.ErrorMessages[index].Text));
            }

            return result.ToString();
        }

        public static void FormatPU6(StringBuilder sb, List<RuleMessage> pu6Messages)
        {
            // Writes into the caller's builder with a blank line after each bullet, without
            // deduplication or person lines.
            foreach (var message in pu6Messages)
            {
                sb.Append("• ");
                sb.AppendLine(message.Text);
                sb.AppendLine(string.Empty);
            }
        }
    }
}
