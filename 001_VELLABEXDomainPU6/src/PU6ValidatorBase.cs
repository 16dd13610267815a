/*
 * Runs a rule set against forms and packs and appends each failing rule's messages to
 * ErrorMessages, which keeps growing across calls. The per-form check loops over forms, then over
 * rules. An Important rule that fails stops the remaining rules for that form unless the context
 * is a recontrol run. The pack check stops at the first failing Important rule in every case. The
 * result is false if any rule failed.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet;

namespace VELLABEX.Domain.PU6 {
	public abstract class PU6ValidatorBase {
		public List<RuleMessage> ErrorMessages;
		protected RuleSetBase _ruleSet;
		private IPU6ValidationContextBase _validationContext;
		public int PayerId
		{
			get;
			set;
		}
		public long PackNum { get; set; }

		protected PU6ValidatorBase(IPU6ValidationContextBase validationContext, RuleSetBase ruleSet)
		{
			_validationContext = validationContext;
			_ruleSet = ruleSet;
			ErrorMessages = new List<RuleMessage>();
		}
		protected bool CheckBasePU6Rules(IEnumerable<PU6DTO> pu6Forms)
		{
			var result = true;
			foreach (var pu6DTO in pu6Forms) {
				foreach (var rule in _ruleSet.pu6BaseRules) {
					// Messages is read right after Check because the shown rules replace their
					// Messages list on each call.
					if (!rule.Check(_validationContext, pu6DTO)) {
						ErrorMessages.AddRange(rule.Messages);
						result = false;
						// break leaves only the inner loop, so the next form is still checked.
						if (rule.Important && !_validationContext.IsCheckFromRecontrol) break;
					}
				}
			}
			return result;
		}
		protected bool CheckBasePackRules(PackDTO pack)
		{
			var result = true;
			foreach (var rule in _ruleSet.packBaseRules) {
				if (!rule.Check(_validationContext, pack)) {
					foreach (var messages in rule.Messages) {
						ErrorMessages.Add(messages);
					}
					result = false;

					// Unlike the per-form check, this stops even during a recontrol run.
					if (rule.Important) break;
				}
			}
			return result;
		}
	}
}
