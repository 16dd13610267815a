/*
 * Validator that checks a single form or a whole pack against a rule set and collects the failing
 * rules' messages in ErrorMessages. For a pack, the pack-level rules run first, then the per-form
 * rules for each form, and the two results are combined.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL {
	public class PU6ValidatorNabivalka : PU6ValidatorBase
	{
		public PU6ValidatorNabivalka(IPU6ValidationContextBase validationContext, RuleSetBase ruleSet)
			: base(validationContext, ruleSet)
		{
			_ruleSet = ruleSet;
			ErrorMessages = new List<RuleMessage>();
		}
		public bool Check(PU6DTO pu6)
		{

			return CheckBasePU6Rules(new List<PU6DTO> { pu6 });
		}
		public bool Check(PackDTO pack)
		{
			var result = CheckBasePackRules(pack);
			// The non-short-circuit & makes the form rules run and add their messages even when
			// the pack rules already failed.
			result = CheckBasePU6Rules(pack.PU6Forms)&result;
			return result;
		}
	}
}
