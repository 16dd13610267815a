/*
 * Declares the data-access contracts used by PU-6 validation and storage: packs, forms, payers and
 * subdivisions, PU-2 and PU-3 data, locks, account sums, bank payments, pension age, salaries and
 * composit documents. Rules reach them through PU6ValidationContext, as in
 * validationContext.PU3DB.GetPU3Forms. IPU6DB, IASURBankDb and ICompositDocDb also extend
 * IValidationContextItem. Several contracts pair lookups with a cache warm-up, either for one
 * payer or for everything.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.DTO.PU3Form;
using VELLABEX.Domain.PU6.DAL.Cache;

namespace VELLABEX.Domain.PU6.DAL {
    public interface IPU6Projection {
        /// <summary>
        /// Builds a payer's form state from a pack and the validation context; the result has the
        /// type that IRuleProjection.Check receives.
        /// </summary>
        PayerPU6FormsProjection PreBuildPU6StateForPayer(PackDTO pack, BLL.PU6ValidationContext validationContext);
    }

    public interface IPayerSubdivisionDB {
        DateTime GetOrgStatusBeginDate(int subdivisionId);
        DateTime GetOrgStatusEndDate(int subdivisionId);
        PayerSubdivisionDTO GetPayerSubdivisionById(int subdivisionId);
    }

    public interface IPackDB {
        PackDTO GetPack(long packId);
        List<PackDTO> GetAllPacks();
        
        bool IsPackNumExists(int payerId, long packNumber);
        bool RemovePack(long packId);
    }

    public interface IPPSRowDB {
        /// <summary>
        /// Both overloads sort ascending unless ascSort is passed as false; the second also takes a
        /// payerId.
        /// </summary>
        List<VELLABEXRowDTO> LoadAllRows(bool ascSort = true);
        List<VELLABEXRowDTO> LoadAllRows(int payerId, bool ascSort = true);

        /// <summary>
        /// Takes the full form key: activity type, tariff, profession code and sub-code, OKRB flag,
        /// both special marks, complex doctor code and the profession detail codes. The old-form
        /// variant below takes only payer, activity type and an optional profession code.
        /// </summary>
        List<Period> LoadActualPeriods(int payerId, string activityTypeCode, decimal tariff,
                                       int professionCode, bool isOkrb, int professionSubCode, string specialMark1,
                                       string specialMark2, int complexDoctorCode, int professionDetailCode,
                                       int professionDetailTypeCode);

        List<Period> LoadActualPeriodsForOldPU6(int payerId, string activityTypeCode, int? professionCode);
        List<Period> LoadActualPeriods(int payerId);

        bool IsExistReportRow(int payerId);
    }

    public interface IPPSPayerDB {
        /// <summary>
        /// Each status-date lookup, and GetPayer, comes in two overloads: one without a payer
        /// argument and one with an explicit payerId.
        /// </summary>
        DateTime GetOrgStatusBeginDate(DateTime actualDate);
        DateTime GetOrgStatusEndDate(DateTime actualDate);
        DateTime GetPayerStatusBeginDate(DateTime actualDate);
        DateTime GetPayerStatusEndDate(DateTime actualDate);
        VELLABEXPayerDTO GetPayer();
        DateTime GetOrgStatusBeginDate(DateTime actualDate, int payerId);
        DateTime GetOrgStatusEndDate(DateTime actualDate, int payerId);
        DateTime GetPayerStatusBeginDate(DateTime actualDate, int payerId);
        DateTime GetPayerStatusEndDate(DateTime actualDate, int payerId);
        VELLABEXPayerDTO GetPayer(int payerId);
    }

    public interface IPayerDB {
        VELLABEXPayerDTO GetPayer(int payerId);
        List<VELLABEXPayerDTO> GetPersonPayers(string ensuranceNum);
        VELLABEXPayerDTO GetPreviousPayer(VELLABEXPayerDTO payer, PersonDTO person);
    }

    public interface IPU6DB : IValidationContextItem, IPU6DBBase {
        PU6DTO Save(PU6DTO pu6);
        PU6DTO GetPU6Form(long pu6Id);
        /// <summary>
        /// The new modifier hides a same-signature GetPrevPU6 inherited from a base interface. Per
        /// the comment, the returned form's reporting period must be earlier than the given form's.
        /// </summary>
        new PU6DTO GetPrevPU6(PU6DTO pu6);//отчетный период предыдущих пу6 должен быть ранее переданного пу6.
        List<PU6DTO> GetUnpackedPU6Forms();
        List<PU6DTO> GetPU6Forms(long packId);
        /// <summary>
        /// These overloads look up a person's forms by payer and year, by payer only, or by
        /// insurance number alone.
        /// </summary>
        List<PU6DTO> GetPU6Forms(string ensuranceNum, int payerid, int year);
        List<PU6DTO> GetPU6Forms(string ensuranceNum,int payerid);
        List<PU6DTO> GetPU6Forms(string ensuranceNum);
        List<PU6DTO> GetPU6FormsByPayer(int payerId);
        List<PU6DTO> GetPU6FormsByPayerAndPersons(int payerId, List<PU6DTO> pu6PackForms); 
        List<PU6DTO> GetPU6FormsByPayerWithYear(int payerId, int year);
        List<PU6DTO> GetPU6FormsTotalPersonInYear(string ensuranceNum, int year);
        Dictionary<int, decimal> GetPU6ContributionsForPayerByYearsWithRewind(int payerId, int reportYear, int reportQuarter);
        decimal GetTotalCurrentContributionForPayer(int payerId);
        bool Remove(long pu6Id);
    }

    public interface IPU2Db {
        List<Period> GetPU2(string ensuranceNum, int payerId);
        /// <summary>
        /// SetCache installs a prepared PU2Cache, while WarmCache builds one for a payer and
        /// returns it.
        /// </summary>
        void SetCache(PU2Cache pu2Cache);
        PU2Cache WarmCache(int payerId);
    }

    public interface IPU3DB {
        /// <summary>
        /// RulePU3Required calls this and keeps only the forms with KKZL 01 or 02 whose
        /// year*4+quarter is not later than that of the PU-6 form.
        /// </summary>
        List<PU3Form> GetPU3Forms(PersonDTO person, int payerId);
    }

    public interface IPU6LockDB {
        List<PU6Lock> GetPU6Locks(int payerId);
    }

    public interface ILSDB {
        decimal GetIncome(long pupid);
        decimal GetCompensation(long pupid);
        decimal GetPayedPension(long pupid);
    }

    public interface IAverageSalaryDB {
        decimal GetAverageSalary(int year, int month);
    }

    public interface IActivityTypeCodeDB {
        List<ActivityTypeCodeDTO> GetActivityTypeCodes(string activityTypeCode);
    }

    public interface IPU6ContributionDB {
        List<ContributionDTO> GetContributions(long pu6Id);
        List<ContributionDTO> GetContributions(int payerId, string ensNum);
        /// <summary>
        /// Warms the contribution cache for one payer; IActivityTypeCodeDbCache.WarmCache below
        /// takes no payer.
        /// </summary>
        void WarmCache(int payerId);
    }

    public interface IASURBankDb : IValidationContextItem {
        decimal GetPayedByYearAndQuarter(int payerId, DateTime fromDate, DateTime tillDate);
        List<ASURPaid> GetPayedWithFineByYear(int payerId, int year);
        Dictionary<int, decimal> GetActualBankWithPU6(int payerId);
        Dictionary<int, decimal> GetActualBankFromAsurByYears(int payerId); 
        decimal GetActualBankTillDate(int payerId, DateTime tillDate);
        decimal GetReportFine(int payerId, int year, int quarter);
    }

    public interface IPensionAgeDB {
        /// <summary>
        /// Returns Base.Tuple, not System.Tuple, holding two decimals.
        /// </summary>
        Base.Tuple<decimal, decimal> GetPensionAge();
        DateTime GetLastDayBeforeOUPV(PersonSex sex, DateTime birthDate);
    }

    public interface IPPSUser {
        string getDDepartmentNameBySysUserCode(int sysUserCode);
    }

    public interface IClientPersonDB {
        PersonDTO GetPerson(string ensuranceNum, string lName, string fNameInitial, string mNameInitial);
    }

    public interface IPayerSalaryDB {
        List<PayerSalaryDTO> GetSalaryDays(int payerId);
    }

    public interface ICompositDocDb : IValidationContextItem {
        bool HasCompositCorrsInFuturePeriods(int payerId, long pupid, int reportYear, int reportQuarter);
    }

    public interface IActivityTypeCodeDbCache {
        void WarmCache();
    }
}
