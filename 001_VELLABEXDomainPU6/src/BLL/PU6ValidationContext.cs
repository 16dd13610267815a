/*
 * Gathers the data sources, settings, logger, period under control and rule objects that PU6
 * validation rules read. Constructors give defaults and a location, and SetContextItem or the
 * public setters fill in the rest. ToBase repackages a subset of these sources into a
 * PU6ValidationContextBase for rules that work against that interface. ValidationLocation records
 * where the check runs: SERVER by default, CLIENT or CLIENTDENO from the parameterized
 * constructors.
 */
using System;
using log4net;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DAL.Cache;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
	public class PU6ValidationContext
	{
		public ValidationLocation ValidationLocation { get; protected set; }
		public IProfessionDB ProfessionDB { get; protected set; }
		public IProfessionDetailDB ProfessionDetailDB { get; protected set; }
		public ISpecialMarkDB SpecialMarkDB { get; protected set; }
		public IActivityTypeCodeDB ActivityTypeCodeDB { get; protected set; }
		public IPPSRowDB VELLABEXRowDB { get; protected set; }
		public IPersonDB PersonDB { get; protected set; }
		public IClientPersonDB ClientPersonDB { get; protected set; }
		public IPU2Db PU2Db { get; protected set; }
		public IPU6DB PU6DB { get; protected set; }
		public IPackDB PackDB { get; protected set; }
		public IAverageSalaryDB AverageSalaryDB { get; protected set; }
		public IPU6LockDB PU6LockDB { get; protected set; }
		public IInspectionDB InspectionDb { get; protected set; }
		public ISchoolYearDB SchoolYearDB { get; protected set; }
		public IPU3DB PU3DB { get; protected set; }
		public IPayerDB PayerDB { get; protected set; }
		public IPensionAgeDB PensionAgeDB { get; protected set; }
		public ISettings Settings { get; protected set; }

		public IASURBankDb ASURBankDb { get; protected set; }
		public ICompositDocDb CompositDocDb { get; protected set; }
		public ILSDB LSDB { get; protected set; }

		public IReportingPeriodsManager ReportingPeriods { get; protected set; }
		/// <summary>
		/// A public field rather than a property; it stays null until SetLogger or a caller assigns
		/// it.
		/// </summary>
		public ILog Log;

		public PackingRuleSet DataPU6vsPU3Rule { get; protected set; }
		public DataPU6BankRule DataPU6BankRule { get; protected set; }

		/// <summary>
		/// Unlike the data sources, these setters are public, and no constructor sets them, so the
		/// year and quarter stay 0 unless the caller assigns them.
		/// </summary>
		public PayerPU6FormsProjection PayerPU6StateProjection { get; set; }

		public int ControlledYear { get; set; }
		public int ControlledQuarter { get; set; }

		public PU6Type Pu6Type { get; set; }

		public CacheDb CacheDb { get; set; }

		public PU6ValidationContext()
		{
			// Gives the rule objects non-null defaults, so rules can read them before any
			// configuration.
			DataPU6vsPU3Rule = new PackingRuleSet();
			// Starts the bank rule with all three amounts at zero.
			DataPU6BankRule = new DataPU6BankRule(0m, 0m, 0m);
			ValidationLocation = ValidationLocation.SERVER;
			// Each context gets its own fresh cache instance.
			CacheDb = new CacheDb();
		}

		/// <summary>
		/// Тот же контекст для правил, которые проверяют через IPU6ValidationContextBase
		/// </summary>
		public IPU6ValidationContextBase ToBase()
		{
			// Carries over only these seven sources and passes null as the last argument, so
			// PersonDB, PackDB and the other sources are absent from the base context.
			// IsCheckFromRecontrol is read from the static PU6Validator at call time.
			return new PU6ValidationContextBase(PU6DB, SpecialMarkDB, ActivityTypeCodeDB, ProfessionDB, ProfessionDetailDB, VELLABEXRowDB, AverageSalaryDB, ClientPersonDB, null)
			{
				ValidationLocation = ValidationLocation,
				IsCheckFromRecontrol = PU6Validator.IsCheckFromRecontrol
			};
		}

		public void SetLogger(ILog log)
		{
			Log = log;
		}

		/// <summary>
		/// Each check is independent, with no else, so one object that implements several of these
		/// interfaces fills every matching property in a single call. A later item of the same
		/// interface overwrites the earlier one. An item matching none of them, or a null, changes
		/// nothing because `is` is false for null.
		/// </summary>
		public void SetContextItem<T>(T contextItem) where T : IValidationContextItem
		{
			if (contextItem is IProfessionDB)
			{
				ProfessionDB = contextItem as IProfessionDB;
			}
			if (contextItem is IProfessionDetailDB)
			{
				ProfessionDetailDB = contextItem as IProfessionDetailDB;
			}
			if (contextItem is ISpecialMarkDB)
			{
				SpecialMarkDB = contextItem as ISpecialMarkDB;
			}
			if (contextItem is IActivityTypeCodeDB)
			{
				ActivityTypeCodeDB = contextItem as IActivityTypeCodeDB;
			}
			if (contextItem is IPPSRowDB)
			{
				VELLABEXRowDB = contextItem as IPPSRowDB;
			}
			if (contextItem is IPersonDB)
			{
				PersonDB = contextItem as IPersonDB;
			}
			if (contextItem is IClientPersonDB)
			{
				ClientPersonDB = contextItem as IClientPersonDB;
			}
			if (contextItem is IPU2Db)
			{
				PU2Db = contextItem as IPU2Db;
			}
			if (contextItem is IPU6DB)
			{
				PU6DB = contextItem as IPU6DB;
			}
			if (contextItem is IPackDB)
			{
				PackDB = contextItem as IPackDB;
			}
			if (contextItem is IAverageSalaryDB)
			{
				AverageSalaryDB = contextItem as IAverageSalaryDB;
			}
			if (contextItem is IPU6LockDB)
			{
				PU6LockDB = contextItem as IPU6LockDB;
			}
			if (contextItem is IInspectionDB)
			{
				InspectionDb = contextItem as IInspectionDB;
			}
			if (contextItem is ISchoolYearDB)
			{
				SchoolYearDB = contextItem as ISchoolYearDB;
			}
			if (contextItem is IPU3DB)
			{
				PU3DB = contextItem as IPU3DB;
			}
			if (contextItem is IPayerDB)
			{
				PayerDB = contextItem as IPayerDB;
			}
			if (contextItem is IASURBankDb)
			{
				ASURBankDb = contextItem as IASURBankDb;
			}
			if (contextItem is ICompositDocDb)
			{
				CompositDocDb = contextItem as ICompositDocDb;
			}
			if (contextItem is ILSDB)
			{
				LSDB = contextItem as ILSDB;
			}
			if (contextItem is IPensionAgeDB)
			{
				PensionAgeDB = contextItem as IPensionAgeDB;
			}
            if (contextItem is ISettings)
            {
                Settings = contextItem as ISettings;
            }
			if (contextItem is IReportingPeriodsManager)
			{
				ReportingPeriods = contextItem as IReportingPeriodsManager;
			}
		}

		/// <summary>
		/// Runs the default constructor first, so the rule defaults and cache exist, then sets
		/// seven sources and switches the location to CLIENT. The remaining sources stay null until
		/// SetContextItem supplies them.
		/// </summary>
		public PU6ValidationContext(ISpecialMarkDB specialMarkDB, IActivityTypeCodeDB activityTypeCodeDB, IProfessionDB professionDB, IProfessionDetailDB professionDetailDB, IPPSRowDB vellabexRowDB,
			IAverageSalaryDB averageSalaryDB, IClientPersonDB clientPersonDB)
			: this()
		{
			ActivityTypeCodeDB = activityTypeCodeDB;
			ProfessionDB = professionDB;
			ProfessionDetailDB = professionDetailDB;
			SpecialMarkDB = specialMarkDB;
			VELLABEXRowDB = vellabexRowDB;
			AverageSalaryDB = averageSalaryDB;
			ClientPersonDB = clientPersonDB;
			ValidationLocation = ValidationLocation.CLIENT;
		}

		/// <summary>
		/// Makes the same seven assignments as the constructor above; only the resulting location,
		/// CLIENTDENO, differs.
		/// </summary>
		public PU6ValidationContext(ISpecialMarkDB specialMarkDB, IActivityTypeCodeDB activityTypeCodeDB, IProfessionDB professionDB, IProfessionDetailDB professionDetailDB, 
			IPPSRowDB vellabexRowDB, IAverageSalaryDB averageSalaryDB, IClientPersonDB clientPersonDB, Version vsnNumber)
			: this()
		{
			ActivityTypeCodeDB = activityTypeCodeDB;
			ProfessionDB = professionDB;
			ProfessionDetailDB = professionDetailDB;
			SpecialMarkDB = specialMarkDB;
			VELLABEXRowDB = vellabexRowDB;
			AverageSalaryDB = averageSalaryDB;
			ClientPersonDB = clientPersonDB;
			ValidationLocation = ValidationLocation.CLIENTDENO;
		}
	}
}
