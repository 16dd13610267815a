/*
 * Fails a non-rejection PU6 form when any of its activity periods falls under a lock stored for
 * the payer. Each lock works as a filter: every lock field that holds a value (activity type, OKRB
 * flag, parts of the full profession code, special mark, extra) must match the period, and unset
 * fields match anything. The first lock that passes every filter and whose date range overlaps the
 * period adds one message, and the check returns false. Messages is cleared rather than replaced,
 * so the same list instance is reused across calls.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DAL;
using System.Globalization;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public class RulePU6Lock : IRulePU6
    {
        #region Public Members

        public bool Important { get; set; }

        public RulePU6Lock()
        {
            Important = false;
            Messages = new List<RuleMessage>();
        }

        #endregion

        #region IRulePU6 Members

        public List<RuleMessage> Messages { get; set; }

 
        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6)
        {
            Messages.Clear();
            // Rejection forms are never checked against locks and always pass.
            if (pu6.PU6Type == PU6Type.Rejection)
                return true;
            var pu6Locks = validationContext.PU6LockDB.GetPU6Locks(pu6.PayerId);
            foreach (var p in pu6.ActivityPeriods)
            {
                foreach (var lck in pu6Locks)
                {
                    if (!BaseDTO.IsNullValue(lck.ActivityTypeCode) && lck.ActivityTypeCode != p.ActivityTypeCode)
                        continue;
                    // When the lock names a profession code, only its IsOKRBProfession flag is
                    // compared here. The code itself is matched through FullProfessionCode below.
                    if (!BaseDTO.IsNullValue(lck.ProfessionCode) && lck.IsOKRBProfession != p.IsOKRB)
                        continue;

                    if (!string.IsNullOrEmpty(lck.FullProfessionCode))
                    {
                        // FullProfessionCode is split on dots into profession, sub, detail and
                        // complex doctor codes, and parts that are not present are not checked. In
                        // the second to fourth parts, "-" means the null value. For example,
                        // "123.-" requires ProfessionCode 123 and a null ProfessionSubCode and
                        // ignores the other two codes. A part that is neither a number nor an
                        // accepted "-" makes the parse throw.
                        string[] profCodes = lck.FullProfessionCode.Split('.');
                        if (profCodes.Length > 0)
                        {
                            if (Convert.ToInt32(profCodes[0]) != p.ProfessionCode)
                                continue;
                        }
                        if (profCodes.Length > 1)
                        {
                            if ((profCodes[1] == "-" ? BaseDTO.Int_NullValue : int.Parse(profCodes[1])) != p.ProfessionSubCode)
                                continue;
                        }
                        if (profCodes.Length > 2)
                        {
                            if ((profCodes[2] == "-" ? BaseDTO.Int_NullValue : int.Parse(profCodes[2])) != p.ProfessionDetailCode)
                                continue;
                        }
                        if (profCodes.Length > 3)
                        {
                            if ((profCodes[3] == "-" ? BaseDTO.Int_NullValue : int.Parse(profCodes[3])) != p.ComplexDoctorCode)
                                continue;
                        }
                    }

                    if (!BaseDTO.IsNullValue(lck.SpecialMarkCode) && lck.SpecialMarkCode != p.SpecialMark1)
                        continue;
                    if (!BaseDTO.IsNullValue(lck.Extra) && lck.Extra != p.Extra1)
                        continue;
                    // A lock whose DateFrom is later than its DateTo never matches. Otherwise the
                    // overlap test is Period.IsCross on the two ranges.
                    if (lck.DateFrom <= lck.DateTo &&
                        Period.IsCross(new Period(lck.DateFrom, lck.DateTo), new Period(p.DateFrom, p.DateTo)))
                    {
                        Messages.Add(new RuleMessage(RuleMessageType.Other,
                            string.Format(ValidationMessages.PU6Lock_118002.Text, p.DateFrom.ToShortDateString(), p.DateTo.ToShortDateString(),
                            p.ProfessionCode + "." + (BaseDTO.IsNullValue(p.ProfessionSubCode) ? "-" : p.ProfessionSubCode.ToString(CultureInfo.InvariantCulture)),
                            p.ActivityTypeCode, p.SpecialMark1, pu6.Year, pu6.Quarter, lck.LockReason),
                            ValidationMessages.PU6Lock_118002.Code, pu6.Payer, pu6));
                        // Returning here stops at the first matching lock, so at most one message
                        // is produced even when several periods or locks match.
                        return false;
                    }
                }
            }
            return true;
        }

        #endregion
    }

}
