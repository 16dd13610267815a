/*
 * Fills the rule lists for this validator: three pack rules, then the per-form rules. The payer
 * registration and liquidation rules are added only when the flag is true.
 */
namespace VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet {
	public class RuleSetNabivalka : RuleSetBase {
		public RuleSetNabivalka(bool isControlRegAndLiqDate) {
			packBaseRules.Add(new RulePackValues());
			packBaseRules.Add(new RulePU6Alg());
			packBaseRules.Add(new RulePU6ASURPaidRequired());

			pu6BaseRules.Add(new RulePU6Dict());
			pu6BaseRules.Add(new RulePU6ValuesAlgForm());
			pu6BaseRules.Add(new RulePU6Values());
			pu6BaseRules.Add(new RulePU6ValuesRelation());
			pu6BaseRules.Add(new RulePU6ValuesRelationPU6Type());
			pu6BaseRules.Add(new RulePU6_2_13());
			pu6BaseRules.Add(new RulePU6VELLABEXReport());
			pu6BaseRules.Add(new RuleAverageSalary());
			if (isControlRegAndLiqDate) {
				pu6BaseRules.Add(new RulePU6RegistrationPayer());
				pu6BaseRules.Add(new RulePU6LiquidatedPayer());
			}

			// These client rules come last, so an earlier Important rule that fails skips them for
			// that form unless the run is a recontrol.
			pu6BaseRules.Add(new ClientRulePU6PU1());
			pu6BaseRules.Add(new ClientRule10Days());
		}
	}
}
