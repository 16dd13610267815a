/*
 * For persons whose case type is DpPP, compares the flag read by IsDpPPFlag with the state read by
 * IsSolutionState and reports one of two messages; other case types pass. A form without a person
 * is logged at fatal level and reported with the first message at once. Both helpers are public
 * and return true for a null person.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;

using VELLABEX.Domain.Base;

using log4net;

using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    /// <summary>
    /// RulePU6DpPP - Инвалид был/не был на воинской службе
    /// 28.05.2015: з-ка 375361
    /// </summary>
    public class RulePU6DpPP : IRulePU6
    {
        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(RulePU6DpPP));

        public RulePU6DpPP()
        {
            Messages = new List<RuleMessage>();
            Important = false;
        }

        public bool Check(PU6ValidationContext context, PU6DTO pu6)
        {
            Messages.Clear();
            if (pu6.Person == null)
            {
                log.Fatal(String.Format("RulePU6DpPP: person is null. ensuranceNum = {0}, lName = {1}, fName = {2}, mName = {3}, payerID = {4}",
                    pu6.EnsuranceNum, pu6.LName, pu6.FName, pu6.MName, pu6.PayerId));
                Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6DpPP_117001.Text, ValidationMessages.PU6DpPP_117001.Code, pu6.Payer, pu6));
                // Always false here, as the message was just added.
                return Messages.Count == 0;
            }

            bool isDpPPFlag = IsDpPPFlag(pu6.Person); //Bit 0 (Инвалид был на военной службе ) > = 1
            bool isSolutionState = IsSolutionState(pu6.Person); //#9196. Исправление ошибки в редакторе ПУ-6
            if (pu6.Person.CaseType == CaseType.DpPP)
            {
                // Flag and state both true give the first message, both false pass, and any
                // mismatch gives the second message.
                if (isDpPPFlag == isSolutionState)
                {
                    if (isDpPPFlag)
                    {
                        Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6DpPP_117001.Text, ValidationMessages.PU6DpPP_117001.Code, pu6.Payer, pu6));
                    }
                }
                else
                {
                    Messages.Add(new RuleMessage(RuleMessageType.Other, ValidationMessages.PU6DpPP_117002.Text, ValidationMessages.PU6DpPP_117002.Code, pu6.Payer, pu6));
                }
            }

            return Messages.Count == 0;
        }

        /// <summary>
        /// True only for DpPPFlag values 1 or 3; the null sentinel and any other value give false.
        /// </summary>
        public bool IsDpPPFlag(PersonDTO person)
        {
            if (person == null)
            {
                return true;
            }

            if (!BaseDTO.IsNullValue(person.DpPPFlag))
            {
                if (person.DpPPFlag == 1 || person.DpPPFlag == 3)
                {
                    return true;
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Any non-null SolutionStateId other than 5 or 9 gives true, e.g. 4; the values 5 and 9
        /// and the null sentinel give false.
        /// </summary>
        public bool IsSolutionState(PersonDTO person)
        {
            if (person == null)
            {
                return true;
            }

            if (!BaseDTO.IsNullValue(person.SolutionStateId))
            {
                if (person.SolutionStateId == 5
                    || person.SolutionStateId == 9)
                {
                    return false;
                }
                return true;
            }

            return false;
        }
    }
}
