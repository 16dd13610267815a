/*
 * Warns when a form's activity periods fall outside the person's study periods that have a factual
 * end date. Check clears earlier messages and passes, without checking, forms marked IsOKRB, forms
 * with an empty period and rejection forms. For the rest it loads the study periods from
 * validationContext.SchoolYearDB and tests each activity period against them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.Helpers;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
    public class WarningRuleSchoolYear : IRulePU6 {
  

        #region Implementation of IRule

        public List<RuleMessage> Messages { get; set; }
        public bool Important { get; set; }

        #endregion

        public WarningRuleSchoolYear() {
            Important = false;
            Messages = new List<RuleMessage>();
        }

        #region Implementation of IRulePU6

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6) {
            Messages.Clear();

            if (pu6.IsOKRB) {
                return true;
            }

            if(PU6Helper.IsPU6FormWithEmptyPeriod(pu6) || pu6.PU6Type == PU6Type.Rejection) {
                return true;
            }

            var studiesPeriodsWithFactEndDate = validationContext.SchoolYearDB.GetStudiesPeriodsWithFactEndDate(pu6);
            // With no such study periods nothing is compared, and the rule passes.
            if(studiesPeriodsWithFactEndDate.Count > 0) {
                foreach (var activityPeriod in pu6.ActivityPeriods) {
                    var currentActivityPeriod = activityPeriod;
                    
                    // An activity period passes only if a single study period's Contains accepts
                    // the range built from DateFrom and DateTo. Each failing period adds its own
                    // SchoolYear_124001 message.
                    if (!studiesPeriodsWithFactEndDate.Any(sp => sp.Contains(new Period(currentActivityPeriod.DateFrom, currentActivityPeriod.DateTo)))) {
                        Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.SchoolYear_124001.Text, currentActivityPeriod.DateFrom.ToShortDateString(), currentActivityPeriod.DateTo.ToShortDateString(), pu6.Year, pu6.Quarter, pu6.GetFullProfessionCode(), pu6.SpecialMark), ValidationMessages.SchoolYear_124001.Code, pu6.Payer, pu6));
                    }
                }
            }

            return Messages.Count == 0;
        }

        #endregion
    }
}
