/*
 * Checks that a pack's file name is pp6 followed by nine digits, five digits and one of the
 * extensions txt, sgn, sgv or zip, ignoring case, and that the digits match the pack. A name that
 * fails the pattern gives one message; otherwise the payer id and the pack number are compared
 * separately, so up to two messages result.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.Base;
using System.Globalization;

using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// RulePU6FileName - Имя файла не соответствет внутренностям
    /// 09.07.2015: з-ка 394267
    /// </summary>
    public class RulePU6FileName : IRulePack
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        public RulePU6FileName()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext validationContext, PackDTO pack)
        {
            Messages.Clear();
            //pp6[РНПП][№пакета].{*}
            Regex r = new Regex("^pp6(\\d{9})(\\d{5})\\.(txt|sgn|sgv|zip)$", RegexOptions.IgnoreCase);
            Match match = r.Match(pack.FileName);
            if (!match.Success)
            {
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.FileName_109001.Text, ValidationMessages.FileName_109001.Code, pack.Payer));
            }
            else
            {
                string rnppInFN = match.Groups[1].Value;
                string packNumFN = match.Groups[2].Value;

                // Compared as invariant-culture text, so a payer id must have exactly nine digits
                // to match, e.g. 12345678 fails.
                if (rnppInFN != pack.PayerId.ToString(CultureInfo.InvariantCulture))
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.FileName_109002.Text, ValidationMessages.FileName_109002.Code, pack.Payer));
                }

                //Проверка номера пакета в имени файла
                if (packNumFN != pack.PackNum.ToString("D5"))
                {
                    // The pack number is zero-padded to five digits for the comparison, so pack 42
                    // must appear as 00042.
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.FileName_109003.Text, ValidationMessages.FileName_109003.Code, pack.Payer));
                }
            }

            return Messages.Count == 0;
        }
    }
}
