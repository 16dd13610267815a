/*
 * Concrete validation context that stores the injected data-access objects and fixes the
 * validation location when it is built. The two constructors take the same lookups and differ only
 * in the location they set: CLIENT for the first, CLIENTDENO for the one that also takes a
 * Version. Because ClientRule10Days passes either client location and RulePU6SexToSpecMarkRelation
 * compares only at SERVER, choosing a constructor decides which of those checks can fail, unless a
 * caller later changes ValidationLocation.
 */
using System;
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Domain.PU6.BLL {
	public class PU6ValidationContextBase : IPU6ValidationContextBase
	{
		public ValidationLocation ValidationLocation { get; set; }
		public IActivityTypeCodeDB ActivityTypeCodeDB { get; set; }
		public IProfessionDB ProfessionDB { get; set; }
		public IProfessionDetailDB ProfessionDetailDB { get; set; }
		public ISpecialMarkDB SpecialMarkDB { get; set; }
		public IPPSRowDB VELLABEXRowDB { get; set; }
		public IAverageSalaryDB AverageSalaryDB { get; set; }
		public IClientPersonDB ClientPersonDB { get; set; }
		public IRecontrolExclusionsDb RecontrolExclusionsDb { get; set; }
		public IPU6DBBase PU6DBBase { get; set; }
		public IPayerDBBase PayerDBBase { get; set; }
		public bool IsCheckFromRecontrol { get; set; }

		/// <summary>
		/// Sets every lookup except PayerDBBase. PayerDBBase stays null and IsCheckFromRecontrol
		/// stays false until a caller sets them through their setters.
		/// </summary>
		public PU6ValidationContextBase(IPU6DBBase pu6DbBase,ISpecialMarkDB specialMarkDB, IActivityTypeCodeDB activityTypeCodeDB, IProfessionDB professionDB, IProfessionDetailDB professionDetailDB, IPPSRowDB vellabexRowDB, IAverageSalaryDB averageSalaryDB, IClientPersonDB clientPersonDB, IRecontrolExclusionsDb recontrolExclusionsDb)
		{
			PU6DBBase = pu6DbBase;
			ActivityTypeCodeDB = activityTypeCodeDB;
			ProfessionDB = professionDB;
			ProfessionDetailDB = professionDetailDB;
			SpecialMarkDB = specialMarkDB;
			VELLABEXRowDB = vellabexRowDB;
			AverageSalaryDB = averageSalaryDB;
			ClientPersonDB = clientPersonDB;
			RecontrolExclusionsDb = recontrolExclusionsDb;
			// With CLIENT, RulePU6SexToSpecMarkRelation does no comparison, because that rule
			// compares only when the location is SERVER.
			ValidationLocation = ValidationLocation.CLIENT;
		}

		public PU6ValidationContextBase(IPU6DBBase pu6DbBase, ISpecialMarkDB specialMarkDB, IActivityTypeCodeDB activityTypeCodeDB, IProfessionDB professionDB, IProfessionDetailDB professionDetailDB, IPPSRowDB vellabexRowDB, IAverageSalaryDB averageSalaryDB, IClientPersonDB clientPersonDB, Version vsnNumber, IRecontrolExclusionsDb recontrolExclusionsDb)
		{
			PU6DBBase = pu6DbBase;
			ActivityTypeCodeDB = activityTypeCodeDB;
			ProfessionDB = professionDB;
			ProfessionDetailDB = professionDetailDB;
			SpecialMarkDB = specialMarkDB;
			VELLABEXRowDB = vellabexRowDB;
			AverageSalaryDB = averageSalaryDB;
			ClientPersonDB = clientPersonDB;
			RecontrolExclusionsDb = recontrolExclusionsDb;
			// ClientRule10Days treats CLIENTDENO the same as CLIENT, so in that rule a period
			// check that fails is still reported as passed.
			ValidationLocation = ValidationLocation.CLIENTDENO;
		}
	}
}
