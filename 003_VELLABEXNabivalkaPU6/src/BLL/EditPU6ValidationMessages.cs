/*
 * Holds user-facing validation and input-prompt texts, in Russian, for editing PU6 forms. They
 * cover insured-person lookup, contribution totals, activity-period counts, dates, overlaps,
 * activity codes, the additional indicators and phone format. Being public const, each value is
 * copied into calling assemblies at compile time, so changed text takes effect only after those
 * callers are rebuilt.
 */
namespace VELLABEX.Nabivalka.PU6.BLL
{
	public class EditPU6ValidationMessages
	{
		public const string EnsuranceNumberError = "Страховой номер и ФИО в журнале ЗЛ не найден. Добавьте сначала его в журнал ЗЛ.";
		public const string ContributionEmptyError = "Итого уплачено должно быть пустым.";
		public const string ContributionFillError = "Итого уплачено должно быть заполнено.";
		/// <summary>
		/// One text covers the rejection form type and another covers a debt form type. Both limit
		/// the form to a single activity-period record.
		/// </summary>
		public const string ActivityPeriodCountInRejectionError = "В отменяющей форме может быть только одна запись о стаже.";
		public const string ActivityPeriodCountInDebtError = "В данном типе формы может быть только одна запись о стаже.";
		public const string ActivityPeriodEmptyStartDateInRejectionError = "Для типа формы отменяющая дата начала не заполняется.";
		public const string ActivityPeriodEmptyEndDateInRejectionError = "Для типа формы отменяющая дата окончания не заполняется.";
		public const string ActivityPeriodDatesOutOfQuarterError = "Период деятельности выходит за границы текущего квартала.";
		public const string ActivityPeriodDateMustBeEmpty = "Данное поле должно быть пустым.";
		public const string ActivityPeriodCrossingError = "Пересечение с другим периодом деятельности.";
		public const string ActivityPeriodStartDateGreaterThanEndDateError = "Начало периода позже конца периода.";
		public const string ActivityPeriodFillStartDateError = "Начало периода работы должно быть заполнено.";
		public const string ActivityPeriodFillEndDateError = "Окончание периода работы должно быть заполнено.";
		/// <summary>
		/// ActivityPeriodActualPeriodInfo ends with a colon, so it reads as a lead-in for a period
		/// value placed after it.
		/// </summary>
		public const string ActivityPeriodWithReportRowError = "Данный период не соответствует актуальному периоду профессии по перечню.";
		public const string ActivityPeriodActualPeriodInfo = "Актуальный период профессии по перечню равен:";
		public const string ActivityPeriodFillExtra1Error = "Дополнительный показатель 2.1 должен быть заполнен.";
		public const string ActivityPeriodFillExtra2Error = "Дополнительный показатель 2.2 должен быть заполнен.";
		public const string ActivityPeriodInvalidExtra1Error = "Недопустимое значение дополнительного показателя 2.1.";
		public const string ActivityPeriodFillActivityTypeCodeError = "Код вида деятельности должен быть заполнен.";
		public const string ActivityPeriodCompatibleActivityTypeCodeError = "В одной форме не могут одновременно содержаться данные коды вида деятельности.";
		public const string PhoneInvalidError = "Неверный формат номера телефона.";

		/// <summary>
		/// The prompts below state input ranges in their text: hours up to 999, a route of 1 or 2,
		/// and minutes from 0 to 59. These strings do not enforce the ranges themselves.
		/// </summary>
		public const string ActivityPeriodFillExtra1Hour = "Необходимо ввести количество часов(не более 999).";

		public const string ActivityPeriodFillExtra1Day = "Необходимо ввести количество дней.";

		public const string ActivityPeriodFillExtra1Route = "Необходимо ввести 1 или 2(1 - городской маршрут, 2 - пригородный маршрут).";

		public const string ActivityPeriodFillExtra2Minute = "Необходимо ввести количество минут от 0 до 59.";
	}
}
