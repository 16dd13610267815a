/*
 * Builds the three fixed collections of validation rules: a warnings set, a set for importing
 * packs and a set for checking stored data. Each factory method creates a fresh RuleSet and fresh
 * rule instances on every call. It then fills the set's separate lists for pack, single-form
 * (pu6), person-account (ls) and projection rules. Because nothing is reused, rules that keep
 * their own Messages state are never shared between two returned sets.
 */
using VELLABEX.Domain.PU6.BLL.ValidationRuleSet;
using VELLABEX.Domain.PU6.BLL.ValidationRule.RulesPU6vsPU3;
using VELLABEX.Domain.PU6.BLL.ValidationRule_Checker;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet {
    public class RuleSetFactory {
        /// <summary>
        /// The warnings set uses the RuleSetWarnigns subtype and holds only two form rules and two
        /// account rules. WarningRuleLSZLSums and WarningRuleSchoolYear set Important to false in
        /// their constructors.
        /// </summary>
        public static RuleSet GetWarningsRuleSet() {
            var ruleSet = new RuleSetWarnigns();
            ruleSet.pu6Rules.Add(new WarningRuleDiffPrevPU6());
            ruleSet.pu6Rules.Add(new WarningRuleSchoolYear());
            ruleSet.lsRules.Add(new WarningRuleLSZLSums());
            ruleSet.lsRules.Add(new RulePU6Debt());
            return ruleSet;
        }

        /// <summary>
        /// Only the import set has the pack-level checks for order, file name, pack values,
        /// algorithm and the two ASUR payment rules. It is also the only set with the form rules
        /// for accepted dead people, DpPP, period crossing inside a form and ordering by composit.
        /// </summary>
        public static RuleSet GetImportRuleSet() {
            var ruleSet = new RuleSet();
            ruleSet.packRules.Add(new RulePU6Order());
            ruleSet.packRules.Add(new RulePU6FileName());
            ruleSet.packRules.Add(new RulePackValues());
            ruleSet.packRules.Add(new RulePU6Alg());
            ruleSet.packRules.Add(new RulePU6ASURPaidRequired());
            ruleSet.packRules.Add(new RulePU6PaidEqualsToAsur());
            ruleSet.pu6Rules.Add(new RulePU6PU1());
            ruleSet.pu6Rules.Add(new RulePU6DeadPeopleAccepted());
            ruleSet.pu6Rules.Add(new RulePU6DeadPeoplePeriods());
            ruleSet.pu6Rules.Add(new RulePU6Dict());
            ruleSet.pu6Rules.Add(new RulePU6LiquidatedPayer());
            ruleSet.pu6Rules.Add(new RulePU6ValuesAlgForm());
            ruleSet.pu6Rules.Add(new RulePU6Values());
            ruleSet.pu6Rules.Add(new RulePU6DpPP());
            ruleSet.pu6Rules.Add(new RulePU6ValuesRelation());
            ruleSet.pu6Rules.Add(new RulePU610Days());
            ruleSet.pu6Rules.Add(new RulePU6ValuesRelationPU6Type());
            ruleSet.pu6Rules.Add(new RulePU6_2_13());
            ruleSet.pu6Rules.Add(new RulePU6VELLABEXReport());
            ruleSet.pu6Rules.Add(new RulePU6PU2());
            ruleSet.pu6Rules.Add(new RulePU6PeriodsCrossingInForm());
            ruleSet.pu6Rules.Add(new RuleAverageSalary());
            ruleSet.pu6Rules.Add(new RulePU6RegDates());
            ruleSet.pu6Rules.Add(new RulePU6Lock());
            ruleSet.pu6Rules.Add(new RulePU6vsPU3());
            ruleSet.pu6Rules.Add(new RulePU6Inspection());
            ruleSet.pu6Rules.Add(new RulePU6SchoolYear());
            ruleSet.pu6Rules.Add(new RulePU6OrderByComposit());
            ruleSet.lsRules.Add(new RulePU6PeriodsCrossingWithLSZL());
            ruleSet.lsRules.Add(new RulePU6LSZL_Sums());
            ruleSet.lsRules.Add(new RulePU6LSZLvsPU3());
            ruleSet.projectionRules.Add(new RulePU6ASURInspectionCheck());
            // RulePU6Bank is added to packRules after the projection rule, so it sits last in that
            // list; list order follows the order of the Add calls.
            ruleSet.packRules.Add(new RulePU6Bank());
            return ruleSet;
        }

        /// <summary>
        /// The checker set keeps RulePU6Bank but none of the other pack rules. It adds
        /// MovedPayerRule, RuleOldPU6VELLABEXReport, RulePU6ExtraInPrevYearsForm, RulePU6Debt and
        /// RuleLSNegativeBalance, none of which are in the import set. RulePU6Debt is the only rule
        /// it shares with the warnings set.
        /// </summary>
        public static RuleSet GetCheckerRuleSet() {
            var ruleSet = new RuleSet();            
            ruleSet.pu6Rules.Add(new RulePU6PU1());
            ruleSet.pu6Rules.Add(new RulePU6DeadPeoplePeriods());
            ruleSet.pu6Rules.Add(new RulePU6Dict());
            ruleSet.pu6Rules.Add(new RulePU6LiquidatedPayer());
            ruleSet.pu6Rules.Add(new RulePU6ValuesAlgForm());
            ruleSet.pu6Rules.Add(new RulePU6Values());
            ruleSet.pu6Rules.Add(new RulePU6ValuesRelation());
            ruleSet.pu6Rules.Add(new RulePU610Days());
            ruleSet.pu6Rules.Add(new RulePU6ValuesRelationPU6Type());
            ruleSet.pu6Rules.Add(new RulePU6_2_13());
            ruleSet.pu6Rules.Add(new RulePU6VELLABEXReport());
            ruleSet.pu6Rules.Add(new RulePU6PU2());
            ruleSet.pu6Rules.Add(new RuleAverageSalary());
            ruleSet.pu6Rules.Add(new RulePU6RegDates());
            ruleSet.pu6Rules.Add(new RulePU6Lock());
            ruleSet.pu6Rules.Add(new RulePU6vsPU3());
            ruleSet.pu6Rules.Add(new RulePU6SchoolYear());
            ruleSet.pu6Rules.Add(new MovedPayerRule());
            ruleSet.pu6Rules.Add(new RuleOldPU6VELLABEXReport());
            ruleSet.pu6Rules.Add(new RulePU6ExtraInPrevYearsForm());
            ruleSet.pu6Rules.Add(new RulePU6Inspection());
            ruleSet.lsRules.Add(new RulePU6PeriodsCrossingWithLSZL());
            ruleSet.lsRules.Add(new RulePU6LSZL_Sums());
            ruleSet.lsRules.Add(new RulePU6LSZLvsPU3());
            ruleSet.lsRules.Add(new RulePU6Debt());
            ruleSet.packRules.Add(new RulePU6Bank());
            ruleSet.lsRules.Add(new RuleLSNegativeBalance());
            ruleSet.projectionRules.Add(new RulePU6ASURInspectionCheck() );
            return ruleSet;
        }
    }
}
