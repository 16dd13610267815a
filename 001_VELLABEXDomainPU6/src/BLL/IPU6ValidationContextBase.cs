/*
 * Declares the settable bundle that every rule receives: where validation runs, data-access
 * lookups for reference tables, persons, payers, earlier forms and recontrol exclusions, and a
 * flag marking a recontrol run. Rules read their dependencies from this object instead of holding
 * their own.
 */
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Domain.PU6.BLL {
	public interface IPU6ValidationContextBase
	{
		ValidationLocation ValidationLocation { get; set; }
		IActivityTypeCodeDB ActivityTypeCodeDB { get; set; }
		IProfessionDB ProfessionDB { get; set; }
		IProfessionDetailDB ProfessionDetailDB { get; set; }
		ISpecialMarkDB SpecialMarkDB { get; set; }
		IPPSRowDB VELLABEXRowDB { get; set; }
		IAverageSalaryDB AverageSalaryDB { get; set; }
		IClientPersonDB ClientPersonDB { get; set; }
		IRecontrolExclusionsDb RecontrolExclusionsDb { get; set; } 
		IPU6DBBase PU6DBBase { get; set; }
		IPayerDBBase PayerDBBase { get; set; }
		bool IsCheckFromRecontrol { get; set; }
	}
}
