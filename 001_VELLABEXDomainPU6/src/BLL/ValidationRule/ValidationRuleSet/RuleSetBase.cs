/*
 * Holds the ordered lists of per-form and per-pack rules that a validator runs; the order of each
 * list is the order in which its rules run.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet {
	public class RuleSetBase {
		public System.Collections.Generic.List<IRulePU6Base> pu6BaseRules = new System.Collections.Generic.List<IRulePU6Base>();
		public System.Collections.Generic.List<IRulePackBase> packBaseRules = new System.Collections.Generic.List<IRulePackBase>();
	}
}
