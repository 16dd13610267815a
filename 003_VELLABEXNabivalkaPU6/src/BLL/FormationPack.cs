/*
 * Groups PU6 forms into packs and assigns their numbers, then converts the grouped view models
 * into PackDTOs. A preview call buckets forms by type string, year and quarter, with at most 200
 * forms per pack. It numbers the packs consecutively from the first free gap among the numbers
 * already stored. IsRenumberPackNum checks a user-chosen number against both the preview list and
 * the database. FormatePack validates every pack, then fills each DTO with payer data, monthly
 * advance figures and summed totals.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace VELLABEX.Nabivalka.PU6.BLL
{
	public class FormationPack
	{
		/// <summary>
		/// Gives access to the stored pack numbers used by numbering, renumber checks and
		/// validation.
		/// </summary>
		private readonly PackDB packDB = new PackDB();

		private const int MaxCountFormInPack = 200;

		/// <summary>
		/// All packs are validated before any DTO is built, so one bad pack throws and nothing is
		/// returned. The checks are a missing number, a number already stored, and types И/П
		/// without an ASURPaid record for their year and quarter.
		/// </summary>
		public List<PackDTO> FormatePack(List<DgvFormationPackViewModel> packs)
		{
			List<long> packNunList = packDB.GetAllPackNums();
			ASURPaidDB asurPaidDb = new ASURPaidDB();
			foreach (DgvFormationPackViewModel packViewModel in packs)
			{
				#region Проверка номеров пакетов и данных о перечислениях

				if (!packViewModel.NumberPack.HasValue) throw new Exception("Number pack must be determinated");
				if (packNunList.Contains(packViewModel.NumberPack.Value)) throw new Exception("Invalid Pack Number");
				if (packViewModel.PU6TypeString == "И" || packViewModel.PU6TypeString == "П")
				{
					if (asurPaidDb.GetASURPaidRecordByYearQuarter(Convert.ToInt32(packViewModel.Year),
						Convert.ToInt32(packViewModel.Quarter)) == null) throw new Exception("Для выбранного периода (год, квартал) не указаны данные о перечислениях.");
				}
				#endregion	
			}

			List<PackDTO> returnPacksDTO = new List<PackDTO>();

			PayerDB payerDb = new PayerDB();
			// The payer is read once, with int.MinValue as the id, and the same object is assigned
			// to every pack and form.
			var payer = payerDb.GetPayer(int.MinValue);

			#region Определение данных пакетов
			foreach (DgvFormationPackViewModel packViewModel in packs)
			{
				PackDTO formationPack = new PackDTO();


				// Получение авансовых выплат за указанные кварталы
				if (packViewModel.PU6TypeString == "И" || packViewModel.PU6TypeString == "П")
				{
					// This record cannot be null here, because the first loop threw for this year
					// and quarter otherwise.
					var asurPaid = asurPaidDb.GetASURPaidRecordByYearQuarter(Convert.ToInt32(packViewModel.Year),
						Convert.ToInt32(packViewModel.Quarter));

					formationPack.ASURPaidMonth1 = Convert.ToDecimal(asurPaid.Month1);
					formationPack.ASURPaidMonth2 = Convert.ToDecimal(asurPaid.Month2);
					formationPack.ASURPaidMonth3 = Convert.ToDecimal(asurPaid.Month3);

					formationPack.PayedYear = Convert.ToDecimal(asurPaid.PayedYear);

				}
				else
				{
					formationPack.ASURPaidMonth1 = BaseDTO.Decimal_NullValue;
					formationPack.ASURPaidMonth2 = BaseDTO.Decimal_NullValue;
					formationPack.ASURPaidMonth3 = BaseDTO.Decimal_NullValue;
					formationPack.PayedYear = BaseDTO.Decimal_NullValue;
				}



				formationPack.Payer = payer;
				formationPack.PayerId = payer.PayerId;
				formationPack.UNN = payer.UNP.ToString(CultureInfo.InvariantCulture);
				formationPack.PayerName = payer.ShortName;
				formationPack.PackNum = (long)packViewModel.NumberPack;
				formationPack.PU6PackId = (long)packViewModel.NumberPack;
				formationPack.Year = packViewModel.Year.GetValueOrDefault();
				formationPack.PU6Type = packViewModel.PU6Type;
				formationPack.Quarter = packViewModel.Quarter.GetValueOrDefault();
				formationPack.CreationDate = DateTime.Today;
				int countPu6Forms = 0;
				// Each total starts as the null marker and becomes 0 only when the first non-null
				// value appears. This way a pack whose forms are all null reports null rather than
				// 0. Example: null, 5, 7 sums to 12; null, null stays Decimal_NullValue.
				decimal paymentSum = BaseDTO.Decimal_NullValue,
					contributionSum = BaseDTO.Decimal_NullValue,
					contribution = BaseDTO.Decimal_NullValue;
				foreach (var pu6Form in packViewModel.PU6Forms)
				{
					PU6DTO formatedPU6 = pu6Form;
					formatedPU6.Payer = payer;
					formatedPU6.PayerId = payer.PayerId;
					if (!BaseDTO.IsNullValue(formatedPU6.PaymentSum) &&
						BaseDTO.IsNullValue(paymentSum)) paymentSum = 0;
					if (!BaseDTO.IsNullValue(formatedPU6.PaymentSum)) paymentSum += formatedPU6.PaymentSum;
					if (!BaseDTO.IsNullValue(formatedPU6.ContributionSum) &&
						BaseDTO.IsNullValue(contributionSum)) contributionSum = 0;
					if (!BaseDTO.IsNullValue(formatedPU6.ContributionSum)) contributionSum += formatedPU6.ContributionSum;
					if (!BaseDTO.IsNullValue(formatedPU6.Contribution) &&
						BaseDTO.IsNullValue(contribution)) contribution = 0;
					if (!BaseDTO.IsNullValue(formatedPU6.Contribution)) contribution += formatedPU6.Contribution;
					countPu6Forms++;
					formationPack.AddPU6(formatedPU6);
				}
				formationPack.PU6Count = countPu6Forms;
				formationPack.CreationDate = DateTime.Today;
				formationPack.Contribution = contribution;
				formationPack.ContributionSum = contributionSum;
				formationPack.PaymentSum = paymentSum;
				returnPacksDTO.Add(formationPack);
			}
			#endregion
			return returnPacksDTO;
		}

		/// <summary>
		/// Returns false when newPackNum is already used by a pack in the list or by a stored pack,
		/// and true otherwise.
		/// </summary>
		public bool IsRenumberPackNum(int oldPackNum, int newPackNum, List<DgvFormationPackViewModel> packs)
		{
			bool result = true;

			var pack = packs.Find(delegate(DgvFormationPackViewModel packDgv)
			{
				return packDgv.NumberPack == newPackNum;
			});
			if (pack != null)
			{
				result = false;
			}
			if (packDB.IsExistPack(newPackNum))
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// Each form goes into the first pack with the same type string, year and quarter that
		/// still holds fewer than 200 forms. Otherwise a new pack is started. Example: 450 matching
		/// forms give packs of 200, 200 and 50.
		/// </summary>
		public List<DgvFormationPackViewModel> GetPreviewSplitOnPacks(long fromPackNum, List<PU6DTO> pu6ListForPacking)
		{
			var dgvFormationPacks = new List<DgvFormationPackViewModel>();
			foreach (PU6DTO pu6form in pu6ListForPacking)
			{
				var pack = GetPackForPU6Form(dgvFormationPacks, pu6form);
				if (pack != null)
				{
					pack.PU6Count = pack.PU6Count + 1;
				}
				else
				{
					pack = new DgvFormationPackViewModel { PU6Count = 1, PU6Type = pu6form.PU6Type,
					Year = pu6form.Year, Quarter = pu6form.Quarter};
					dgvFormationPacks.Add(pack);
				}
				pack.PU6Forms.Add(pu6form);
			}
			int necessaryCountPack = dgvFormationPacks.Count;
			fromPackNum = GetFirstPackNum(fromPackNum, necessaryCountPack);
			foreach (DgvFormationPackViewModel dgvFormationPack in dgvFormationPacks)
			{
				// Numbers are handed out consecutively from the start of the window found by
				// GetFirstPackNum.
				dgvFormationPack.NumberPack = (int)fromPackNum;
				fromPackNum++;
			}
			return dgvFormationPacks;
		}

		private static DgvFormationPackViewModel GetPackForPU6Form(IEnumerable<DgvFormationPackViewModel> packs, PU6DTO pu6DTO)
		{
			foreach (DgvFormationPackViewModel pack in packs)
			{
				if (IsIncludePU6TypeInOnePack(pack.PU6Type, pu6DTO.PU6Type) &&
				    pack.Year == pu6DTO.Year && pack.Quarter == pu6DTO.Quarter &&
						(pack.PU6Count < MaxCountFormInPack))
				{
					return pack;
				}
			}
			return null;
		}

		private static bool IsIncludePU6TypeInOnePack(PU6Type packType, PU6Type formType)
		{
			// Types are compared by their string form, so any types that map to the same string
			// share a pack.
			return PU6TypeConverter.ToStr(packType) == PU6TypeConverter.ToStr(formType);
		}

		/// <summary>
		/// Sorts the stored numbers and brackets them with 0 and Int32.MaxValue, then walks the
		/// gaps for at least necessaryCountPack free numbers at or above fromPackNum. It returns -1
		/// if no gap fits. Example: stored {3,4,10}, from 1, need 3. The gap below 3 offers only 1
		/// and 2, and the start is moved past 3 and then past 4 to 5. Since 10-5 is at least 3, it
		/// returns 5.
		/// </summary>
		private long GetFirstPackNum(long fromPackNum, int necessaryCountPack)
		{
			List<long> existingPackNumbers = packDB.GetAllPackNums();
			existingPackNumbers.Sort();
			existingPackNumbers.Insert(0, 0);
			existingPackNumbers.Insert(existingPackNumbers.Count, Int32.MaxValue);

			bool findFreeWindow = false;
			for (int i = 0; i < existingPackNumbers.Count-1; i++)
			{
				if (fromPackNum <= existingPackNumbers[i])
				{
					fromPackNum = existingPackNumbers[i] + 1;
				}

				if (existingPackNumbers[i + 1] - fromPackNum >= necessaryCountPack)
				{
					findFreeWindow = true;
					break; 
				}
			}

			if (findFreeWindow)
			{
				return fromPackNum;
			}
			return -1;
		}
	}
}
