/*
 * Represents one validation finding with its type, text, code, and the payer and PU6 form it
 * concerns, and thins out repeats in a batch of findings. Rules create instances through the
 * constructors, and Distinct later keeps only the first message per insurance number for the codes
 * it lists.
 */
using System.Collections.Generic;
using System.Linq;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    using DTO;

    public class RuleMessage
    {
        public PackDTO Pack { get; set; }
        public PU6DTO PU6 { get; private set; }
        public VELLABEXPayerDTO Payer { get; private set; }
        public string Text { get; set; }
        public int Code { get; set; }
        public RuleMessageType MessageType { get; set; }

        public RuleMessage()
        {
            PU6 = null;
            MessageType = RuleMessageType.Other;
        }

        public RuleMessage(RuleMessageType messageType, string text, int code, VELLABEXPayerDTO payer, PU6DTO pu6Form)
        {
            MessageType = messageType;
            // A null payer becomes an empty payer object, so this path never leaves Payer null;
            // the parameterless constructor does not set Payer at all.
            Payer = payer ?? new VELLABEXPayerDTO();
            Text = text;
            Code = code;
            PU6 = pu6Form;
        }

        public RuleMessage(RuleMessageType messageType, string text, int code, VELLABEXPayerDTO payer)
            : this(messageType, text, code, payer, null)
        {
        }

        private static string GroupingKeySelector(RuleMessage message)
        {
            // Requires PU6 to be set; the key joins the insurance number and the code with an
            // underscore.
            return message.PU6.EnsuranceNum + "_" + message.Code;
        }

        public static IEnumerable<RuleMessage> Distinct(List<RuleMessage> messages)
        {
            var tmp = new List<RuleMessage>(messages);
            var codesToClear = new List<int>();
            codesToClear.Add(110001);
            // Works on the copy made above, so the caller's list is untouched. Only code 110001 is
            // grouped: with three such messages for one insurance number, the first stays and the
            // other two are removed.
            foreach (var group in tmp.Where(m => codesToClear.Contains(m.Code)).GroupBy(GroupingKeySelector).Where(g => g.Count() > 1))
            {
                foreach (var toRemove in group.Skip(1).ToList())
                {
                    tmp.Remove(toRemove);
                }
            }
            return tmp;
        }
    }
}
