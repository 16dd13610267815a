/*
 * Rule containers: each RuleSet holds five public lists of rules, one per rule interface, and
 * callers read or extend those lists directly. The base class and RuleSetWarnigns start with all
 * lists empty. RuleSetNabivalka fills only the pack and PU6 lists in its constructor, and one
 * constructor flag decides whether two payer-date rules are included. Within each list, the order
 * of the Add calls is the order the rules sit in.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL.ValidationRule;

namespace VELLABEX.Domain.PU6.BLL.ValidationRuleSet
{
    /// <summary>
    /// Контейнер для правил проверок
    /// </summary>
    public class RuleSet
    {
        /// <summary>
        /// Initialised inline, so every RuleSet and every subclass starts with five empty, non-null
        /// lists before any constructor body runs.
        /// </summary>
        public List<IRulePU6> pu6Rules = new List<IRulePU6>();
        public List<IRulePack> packRules = new List<IRulePack>();
        public List<IRuleLS> lsRules = new List<IRuleLS>();
        public List<IRuleProjection> projectionRules = new List<IRuleProjection>();
        public List<IRulePayer> payerRules = new List<IRulePayer>();
    }
    
    /// <summary>
    /// Контейнер для предупредительных сообщений
    /// </summary>
    public class RuleSetWarnigns : RuleSet
    {
    }
    
    /// <summary>
    /// Контейнер для правил проверок для обработки наливаекй
    /// </summary>
    public class RuleSetNabivalka: RuleSet
    {
        /// <summary>
        /// lsRules, projectionRules and payerRules stay empty here. Only packRules and pu6Rules
        /// receive rules.
        /// </summary>
        public RuleSetNabivalka(bool isControlRegAndLiqDate)
        {
            packRules.Add(new RulePackValues());
            // These two types are stored in packRules, so they are used through the IRulePack
            // interface rather than IRulePU6.
            packRules.Add(new RulePU6Alg());
            packRules.Add(new RulePU6ASURPaidRequired());
            pu6Rules.Add(new RulePU6Dict());
            pu6Rules.Add(new RulePU6ValuesAlgForm());
            pu6Rules.Add(new RulePU6Values());
            pu6Rules.Add(new RulePU6ValuesRelation());
            pu6Rules.Add(new RulePU610Days());
            pu6Rules.Add(new RulePU6ValuesRelationPU6Type());
            pu6Rules.Add(new RulePU6_2_13());
            pu6Rules.Add(new RulePU6VELLABEXReport());
            pu6Rules.Add(new RuleAverageSalary());
            // When the flag is false, the registration and liquidation rules are left out.
            // ClientRulePU6PU1 is added in both cases and always ends up last in pu6Rules.
            if (isControlRegAndLiqDate)
            {
                pu6Rules.Add(new RulePU6RegistrationPayer());
                pu6Rules.Add(new RulePU6LiquidatedPayer());
            }
            pu6Rules.Add(new ClientRulePU6PU1());
        }
    }
}
