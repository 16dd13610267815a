/*
 * Declares the contracts shared by validation rules: one Check signature per scope (single form,
 * person account with its period and form type, payer, pack, payer projection), the common
 * Messages and Important members, the message categories and where validation runs.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;


namespace VELLABEX.Domain.PU6.BLL
{
    public enum ValidationLocation
    {
        /// <summary>
        /// Values start at 1, so a field left at the default 0 matches no member.
        /// </summary>
        CLIENT = 1,
        SERVER = 2,
        CLIENTDENO = 3
    }
}

namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    public interface IRule
    {
        /// <summary>
        /// The rules shown here reset this list at the start of Check and return true only when it
        /// ends up empty.
        /// </summary>
        List<RuleMessage> Messages { get; set; }
        bool Important { get; set; }
    }

    public interface IRulePU6 : IRule
    {
        bool Check(PU6ValidationContext validationContext, PU6DTO pu6);
    }

    public interface IRuleLS : IRule
    {
        bool Check(PU6ValidationContext validationContext, LSZL lszl, int year, int quarter, PU6Type pu6Type);
    }

    public interface IRulePayer : IRule
    {
        bool Check(PU6ValidationContext validationContext, VELLABEXPayerDTO payer);
    }

    public interface IRulePack : IRule
    {
        bool Check(PU6ValidationContext validationContext, PackDTO pack);
    }
 

    public interface IRuleProjection : IRule
    {
        bool Check(PU6ValidationContext validationContext, PayerPU6FormsProjection formsProjectionToCheck);

}

    public interface IReportingPeriod2
    {
        int ReportYear { get; }
        int ReportQuarter { get; }
    }

    public enum RuleMessageType
    {
        PU2,
        VELLABEXReport,
        LS,
        Other,
        All
    }
}
