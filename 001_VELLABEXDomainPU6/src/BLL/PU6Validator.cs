/*
 * Runs a RuleSet's pack, form, personal-account, projection and payer rules over PU6 data and
 * collects the messages of failing rules in ErrorMessages. Check(PackDTO) is the full path. It
 * builds a PayerPU6FormsProjection from the pack and the context's PU6DB, and publishes it with
 * the pack's year, quarter and type on the shared PU6ValidationContext for rules to read. It then
 * runs pack, form, per-person LSZL and projection rules in that order. Each stage runs before
 * being combined with the running result, so later stages still report after earlier failures.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base.DTO;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using System.Globalization;
using VELLABEX.Domain.PU6.BLL.ValidationRuleSet;
using VELLABEX.Domain.PU6.DTO.PU3Form;


namespace VELLABEX.Domain.PU6.BLL
{
    public class PU6Validator
    {
        #region Constructors

        /// <summary>
        /// Both constructors reset the thread-static IsCheckFromRecontrol to false on the calling
        /// thread, so a caller that needs it true must set it after constructing.
        /// </summary>
        public PU6Validator(PU6ValidationContext validationContext, RuleSet ruleSet)
        {
            _validationContext = validationContext;
            _ruleSet = ruleSet;
            ErrorMessages = new List<RuleMessage>();
            IsCheckFromRecontrol = false;
            // This empty projection is replaced as soon as Check(PackDTO) runs.
            PayerPU6StateProjection = new PayerPU6FormsProjection();
        }

        public PU6Validator(
            PU6ValidationContext validationContext,
            RuleSet ruleSet,
            PayerPU6FormsProjection payerFormsProjection
            )
        {
            _validationContext = validationContext;
            _ruleSet = ruleSet;
            ErrorMessages = new List<RuleMessage>();
            IsCheckFromRecontrol = false;
            PayerPU6StateProjection = payerFormsProjection;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The context is passed to every rule call and is written by Check(PackDTO), so its year,
        /// quarter, type and projection reflect the last pack checked.
        /// </summary>
        public PU6ValidationContext _validationContext { get; private set; }
        private readonly RuleSet _ruleSet;

        /// <summary>
        /// Read by ValidationLogFormatter and never cleared, so messages accumulate across every
        /// check made on one instance.
        /// </summary>
        public List<RuleMessage> ErrorMessages { get; private set; }

        /// <summary>
        /// Set only by Check(PackDTO) and used by ValidationLogFormatter for its pack header; they
        /// stay zero otherwise, which suppresses that header.
        /// </summary>
        public int PayerId { get; set; }
        public long PackNum { get; set; }

        public PackingRuleSet DataPU6vsPU3Rule
        {
            get { return _validationContext.DataPU6vsPU3Rule; }
        }

        public DataPU6BankRule DataPU6BankRule
        {
            get { return _validationContext.DataPU6BankRule; }
        }

        public PayerPU6FormsProjection PayerPU6StateProjection;
        /// <summary>
        /// ThreadStatic gives each thread its own value, which starts false on every new thread.
        /// </summary>
        [ThreadStatic]
        private static bool _isCheckFromRecontrol;

        public static bool IsCheckFromRecontrol
        {
            get { return _isCheckFromRecontrol; }
            set { _isCheckFromRecontrol = value; }
        }

        #endregion

        public bool Check(PackDTO pack)
        {
            PayerId = pack.PayerId;
            PackNum = pack.PackNum;

            var result = false;

            try
            {
                // If building the projection reports a missing person, one message is added and no
                // rule runs at all.
                PayerPU6StateProjection = new PayerPU6FormsProjection(pack, _validationContext.PU6DB);
            }
            catch (PersonMissingException ex)
            {
                AddPersonMissingMessage(pack, ex);

                return false;
            }

            _validationContext.PayerPU6StateProjection = PayerPU6StateProjection;

            // Rules read these values from the context, so they must be set before any rule below
            // runs.
            _validationContext.ControlledYear = pack.Year;
            _validationContext.ControlledQuarter = pack.Quarter;
            _validationContext.Pu6Type = pack.PU6Type;


            result = CheckOnlyPackWithoutPU6Forms(pack);

            // The form check is called before the && so it runs even when pack rules have already
            // failed.
            result = CheckPU6Forms(pack.PU6Forms) && result;

            // Rejection packs stop after pack and form rules unless the rule set is
            // RuleSetWarnigns.
            if (pack.PU6Type == PU6Type.Rejection && !(_ruleSet is RuleSetWarnigns))
            {
                return result;
            }

            if (_ruleSet.lsRules.Count == 0 && _ruleSet.projectionRules.Count == 0)//если нет правил, по которым осуществляется проверка, то выходим с положительным результатом
                return result;

            if (_ruleSet.lsRules.Count > 0)
            {
                #region Валидация ЛС

                // Each distinct person id in the pack gets one LSZL built from all projection
                // forms with that id, not only from the pack's own forms.
                var pupidsInPack = (from el in pack.PU6Forms select el.PUPId).Distinct();

                foreach (var pupid in pupidsInPack)
                {
                    try
                    {
                        // pack.PU6Forms[0] is reached only when the pack has at least one form,
                        // since an empty pack yields no ids to loop over.
                        var lszl = new LSZL(from el
                                                in PayerPU6StateProjection
                                            where el.PUPId == pupid
                                            select el
                                               )
                                   // ReSharper disable ImplicitlyCapturedClosure
                                   { Payer = pack.PU6Forms[0].Payer };
                                   // ReSharper restore ImplicitlyCapturedClosure

                        result = CheckLSZL(lszl, pack.Year, pack.Quarter, pack.PU6Type) && result;
                    }
                    catch (PersonMissingException ex)
                    {
                        // A missing person fails only this id; the remaining ids are still
                        // checked.
                        AddPersonMissingMessage(pack, ex);
                        result = false;
                    }
                }

                #endregion
            }

            if (_ruleSet.projectionRules.Count > 0)
                result = CheckPayerPU6Forms(PayerPU6StateProjection) && result;

            return result;
        }

        /// <summary>
        /// Сообщение об отсутствующем ЗЛ пачки
        /// </summary>
        private void AddPersonMissingMessage(PackDTO pack, PersonMissingException ex)
        {
            // The text is pu1_110001 formatted with the exception message, and the message carries
            // the pack's payer and the exception's form.
            ErrorMessages.Add(new RuleMessage(
                                  RuleMessageType.Other,
                                  string.Format(ValidationMessages.pu1_110001.Text, ex.Message),
                                  ValidationMessages.pu1_110001.Code,
                                  pack.Payer,
                                  ex.PU6)
                );
        }

        /// <summary>
        /// In case of checking pu6 form only, you will not catch exceptions about rules violation
        /// </summary>
        public bool Check(PU6DTO pu6)
        {
            // Only form rules run here; pack, account, projection and payer rules are not applied.
            var personForms = new List<PU6DTO>();
            personForms.Add(pu6);
            return CheckPU6Forms(personForms);
        }

        /// <summary>
        /// In case of checking lszl only, you will not catch exceptions about rules violation
        /// </summary>
        public bool Check(LSZL lszl)
        {
            var result = CheckPU6Forms(lszl);
            // Form rules run first over every form in the account. Year and quarter then go to the
            // account rules as int.MaxValue and the type as PU6Type.None, because no pack supplies
            // them.
            result = (CheckLSZL(lszl, int.MaxValue, int.MaxValue, PU6Type.None)) && result;
            return result;
        }

        /// <summary>
        /// In case of checking payer only, you won't catch exceptions about rules violation
        /// </summary>
        public bool Check(VELLABEXPayerDTO payer)
        {
            var result = true;
            // Every payer rule runs; there is no Important cut-off here.
            foreach (IRulePayer payerRule in _ruleSet.payerRules)
            {
                if (!payerRule.Check(_validationContext, payer))
                {
                    ErrorMessages.AddRange(payerRule.Messages);
                    result = false;
                }
            }
            return result;
        }

        private bool CheckPU6Forms(IEnumerable<PU6DTO> pu6Forms)
        {
            var result = true;

            // Проверка 1. Валидация формы 1 уровня. Простая форма
            foreach (var pu6 in pu6Forms)
            {
                // A failing Important rule skips the remaining rules for this form only; the next
                // form is checked again from the first rule.
                foreach (IRulePU6 formRule in _ruleSet.pu6Rules)
                {
                    if (!formRule.Check(_validationContext, pu6))
                    {
                        ErrorMessages.AddRange(formRule.Messages);
                        result = false;
                        if (formRule.Important) break;
                    }
                }
            }
            return result;
        }

        private bool CheckPayerPU6Forms(PayerPU6FormsProjection payerFormsProjection)
        {
            // Проверка 2. Проверка по плательщику.
            var result = true;
            foreach (IRuleProjection payerRule in _ruleSet.projectionRules)
            {
                if (!payerRule.Check(_validationContext, payerFormsProjection))
                {
                    ErrorMessages.AddRange(payerRule.Messages);
                    result = false;
                    // Here an Important failure stops every remaining projection rule.
                    if (payerRule.Important) break;
                }
            }
            return result;
        }

        private bool CheckLSZL(LSZL lszl, int year, int quarter, PU6Type pu6Type)
        {
            // Проверка 3. Проверка по ЛС 
            var result = true;
            // All account rules run regardless of earlier failures.
            foreach (IRuleLS lsRule in _ruleSet.lsRules)
            {
                if (!lsRule.Check(_validationContext, lszl, year, quarter, pu6Type))
                {
                    ErrorMessages.AddRange(lsRule.Messages);
                    result = false;
                }
            }
            return result;
        }

        public bool CheckOnlyPackWithoutPU6Forms(PackDTO pack)
        {
            // Проверка 1. Проверка по пачке без форм
            var result = true;
            foreach (IRulePack packRule in _ruleSet.packRules)
            {
                try
                {
                    // A passing rule moves on; a failing rule has its messages stamped with the
                    // pack before they are stored.
                    if (packRule.Check(_validationContext, pack))
                    {
                        continue;
                    }

                    foreach (RuleMessage message in packRule.Messages)
                    {
                        message.Pack = pack;
                        ErrorMessages.Add(message);
                    }
                }
                catch (PersonMissingException ex)
                {
                    // A missing person ends the pack-rule stage at once with false and skips the
                    // remaining pack rules; Check(PackDTO) still goes on to the form rules.
                    AddPersonMissingMessage(pack, ex);

                    return false;
                }

                result = false;
                // An Important failure stops the remaining pack rules.
                if (packRule.Important) break;
            }
            return result;
        }

        private LSZL GetLSZL(List<PU6DTO> personForms)
        {
            // The insurance number and payer are taken from the first form, so personForms must be
            // non-empty and is treated as belonging to one person.
            var pensionerEnsuranceNum = personForms[0].EnsuranceNum;
            var payerId = personForms[0].Payer.PayerId;

            List<PU6DTO> dbForms = null;
            // Without a PU6DB no stored forms are loaded and no previous versions are looked up.
            if (_validationContext.PU6DB != null)
            {
                dbForms = _validationContext.PU6DB.GetPU6Forms(pensionerEnsuranceNum, payerId);
            }
            var lszl = new LSZL(dbForms)
                           // ReSharper disable ImplicitlyCapturedClosure
                           { Payer = personForms[0].Payer };
                           // ReSharper restore ImplicitlyCapturedClosure

            //Puts PackForm into ensurancenum-group of forms
            foreach (var form in personForms)
            {
                PU6DTO prevForm = null;

                if (_validationContext.PU6DB != null)
                {
                    prevForm = _validationContext.PU6DB.GetPrevPU6(form);
                }

                if (prevForm != null)
                {
                    // The stored previous version is removed unless the form is a debt repayment
                    // for a different year than that version, in which case both stay.
                    if (!form.IsDebtRepayments || (form.IsDebtRepayments && prevForm.Year == form.Year))
                    {
                        lszl.RemoveForm(lszl.FirstOrDefault(f => f.PU6Id == prevForm.PU6Id));
                    }
                }

                // Rejection forms remove their predecessor but are never added themselves.
                if (form.PU6Type != PU6Type.Rejection)
                {
                    lszl.AddForm(form);
                }
            }
            return lszl;
        }

        private static Dictionary<string, List<PU6DTO>> GetPersonFormsInPack(PackDTO pack)
        {
            var pensionerFormsInPack = new Dictionary<string, List<PU6DTO>>();
            foreach (var form in pack.PU6Forms)
            {
                // Groups forms by PUPId rendered with the invariant culture, keeping each group in
                // pack order.
                if (!pensionerFormsInPack.ContainsKey(form.PUPId.ToString(CultureInfo.InvariantCulture)))
                {
                    pensionerFormsInPack.Add(form.PUPId.ToString(CultureInfo.InvariantCulture), new List<PU6DTO>());
                }
                pensionerFormsInPack[form.PUPId.ToString(CultureInfo.InvariantCulture)].Add(form);
            }
            return pensionerFormsInPack;
        }
    }
}
