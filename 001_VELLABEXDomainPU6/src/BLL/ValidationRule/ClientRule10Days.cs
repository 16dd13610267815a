using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule {
	/// <summary>
	///  2) Что начисления по страховым взносам и оплате труда не нулевые. Если хоть одна 'Сумма начислений по страховым взносам' или
	///  'Сумма начислений по оплате труда практики' нулевая или пустая, то ... (ошибка) 
	///  3) Разрешенный вид деятельности - ТОЛЬКО:
	///   * Летная деятельность, связанная с производством полетов 144 часа в год. 
	///   * Летная деятельность, связанная с производством полетов 240 часов в год. 
	///   * Летно-испытательная работа (ЛИС)
	///   * Инструкторская деятельность
	///   * Деятельность, связанная с производством полетов на инженерно-техническом составе 120 часов в год 
	///   * Деятельность, связанная с производством полетов на инженерно-техническом составе, физкультурно-спортивной направленности 60 часов в год
	///   * Деятельность, связанная с работой в обычных условиях на инженерно-техническом составе (50 работников)
	///   * Деятельность, связанная с работой в обычных условиях на инженерно-техническом составе (25 работников)
	///   * Деятельность, связанная с подготовкой к полетам бортового состава воздушных судов гражданской авиации (20 работников)
	///   * Деятельность, связанная с подготовкой к полетам бортового состава воздушных судов гражданской авиации (12 работников)
	///   * Деятельность инженерно-технического состава, связанная с подготовкой произ-ва полетов на борту воздушных судов
	///   Если вид деятельности не подходит под условия, то ... (ошибка)
	/// 
	/// 
	/// 105008	На карточке производится расчет пособия, но вид деятельности не может иметь в наличии страховые взносы.
	/// </summary>
	public class ClientRule10Days : IRulePU6Base {
		public List<RuleMessage> Messages { get; set; }
		public bool Important { get; set; }

		private IPU6ValidationContextBase context;

		public ClientRule10Days()
		{
			Important = false;
		}

		public bool Check(IPU6ValidationContextBase validationContext, PU6DTO pu6)
		{
			Messages = new List<RuleMessage>();
			context = validationContext;
			// если в пункте 'Оплата труда и страховые взносы' ПУ-6 нет начислений страховых взносов
			if (pu6.Contributions == null)
				return true;

			// если у всех пунктов Сумма начислений по страховым взносам не нулевое значение
			// и
			// у всех пунктов Сумма начислений по оплате труда не нулевое значение, то выходим
			if (pu6.Contributions.All(a => a.ContributionSum != 0)
			&& pu6.Contributions.All(a => a.PaymentSum != 0))
				return true;

			if (pu6.PU6Type == PU6Type.Rejection)
				return true;

			if (pu6.ActivityPeriodCount == 0)
				return true;

			if (pu6.ActivityPeriods == null)
				return true;

			// 'Летная деятельность, связанная с производством полетов 144 часа' - ЛЕТСОСТ144
			// 'Летная деятельность, связанная с производством полетов 240 часов' - ЛЕТСОСТ240
			// 'Летно-испытательная работа' - ЛЕТИСПЫТ
			// 'Инструкторская деятельность' - ИНСПЕКТИР
			// 'Деятельность, связанная с производством полетов на инженерно-техническом составе 120 часов в год' - ИТСИСП120
			// 'Деятельность, связанная с производством полетов на инженерно-техническом составе, физкультурно-спортивной направленности 60 часов в год'
			// 'Деятельность, связанная с работой в обычных условиях на инженерно-техническом составе (50 работников)' - ИТСИСП50
			// 'Деятельность, связанная с работой в обычных условиях на инженерно-техническом составе (25 работников)' - ИТСВЕР25
			// 'Деятельность, связанная с подготовкой к полетам бортового состава воздушных судов гражданской авиации (20 работников)' - БОРТОПЕР20
			// 'Деятельность, связанная с подготовкой к полетам бортового состава воздушных судов гражданской авиации (12 работников)' - БОРТОПЕР12
			// 'Деятельность инженерно-технического состава, связанная с подготовкой произ-ва полетов на борту воздушных судов' - БОРТПРОВ
			if (
					pu6.ActivityTypeCode == "ЛЕТСОСТ144" ||
					pu6.ActivityTypeCode == "ЛЕТСОСТ240" ||
					pu6.ActivityTypeCode == "ЛЕТИСПЫТ" ||
					pu6.ActivityTypeCode == "ИНСПЕКТИР" ||
					pu6.ActivityTypeCode == "ИТСИСП120" ||
					pu6.ActivityTypeCode == "ИТСВЕР60" ||
					pu6.ActivityTypeCode == "ИТСИСП50" ||
					pu6.ActivityTypeCode == "ИТСВЕР25" ||
					pu6.ActivityTypeCode == "БОРТОПЕР20" ||
					pu6.ActivityTypeCode == "БОРТОПЕР12" ||
					pu6.ActivityTypeCode == "БОРТПРОВ"
					)
				return true;
			if (!DoCheck(pu6))
				Messages.Add(new RuleMessage_105008().Get(SeverityLevel.E1, pu6, -1));
			return Messages.Count == 0;
		}
		private bool DoCheck(PU6DTO pu6)
		{
			var result = PeriodsValid(pu6.Payer, pu6.ActivityPeriods.Select(a => new Period(a.DateFrom, a.DateTo)), pu6.Contributions);
			if (!result) {
				if (context.ValidationLocation == ValidationLocation.CLIENT ||  
					context.ValidationLocation == ValidationLocation.CLIENTDENO)
					return true;
			}

			return result;
		}

		public bool PeriodsValid(VELLABEXPayerDTO payer, IEnumerable<Period> periods, List<ContributionDTO> contributions)
		{
			foreach (var period in periods) {
				var monthFrom = period.DateFrom.Month;
				var monthTo = period.DateTo.Month;

				for (var monthId = monthFrom; monthId <= monthTo; monthId++)
				{
					int dayFrom;
					if (monthId == monthFrom)
						dayFrom = period.DateFrom.Day;
					else
						dayFrom = 1;
					int dayTo;
					if (monthId == monthTo)
						dayTo = period.DateTo.Day;
					else
						dayTo = DateTime.DaysInMonth(period.DateFrom.Year, monthId);

					var isOkText = true;
					var contributionRecord = contributions.Find(c => c.Month == monthId);
					if (contributionRecord == null)
						isOkText = false;
					else
						if (contributionRecord.ContributionSum == decimal.Zero || contributionRecord.PaymentSum == decimal.Zero)
							isOkText = false;
					if (isOkText)
						continue;

					if (dayTo - dayFrom >= 10)
						return false;

					if (context.ValidationLocation == ValidationLocation.CLIENT || context.ValidationLocation == ValidationLocation.CLIENTDENO)
						return true;
					var gosRegDate = new DateTime(1900, 1, 1);
					if (payer != null)
						gosRegDate = payer.GosRegDate;
					if (dayFrom != 1 && gosRegDate != period.DateFrom)
						return false;
				};
			}

			return true;
		}
	}
}
