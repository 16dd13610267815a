/*
 * A date range with inclusive ends and value equality on both ends. Combine is the only member
 * that changes the ends after construction: it widens this instance in place, so its hash code
 * changes after a merge. The month helpers work within a single calendar year and return an empty
 * list when the range spans years. GetStringFromMonthList and GetQuarter turn month numbers into
 * text and quarters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELLABEX.Domain.PU6.DTO
{
    public class Period
    {
        /// <summary>
        /// Stores both ends as given, with no check that dateFrom is not after dateTo.
        /// </summary>
        public Period(DateTime dateFrom, DateTime dateTo)
        {
            DateFrom = dateFrom;
            DateTo = dateTo;
        }

        public DateTime DateFrom { get; private set; }
        public DateTime DateTo { get; private set; }

        /// <summary>
        /// Compares the full DateTime values, time of day included, so two ranges that differ only
        /// in their times are unequal.
        /// </summary>
        protected bool Equals(Period other)
        {
            return DateFrom.Equals(other.DateFrom) && DateTo.Equals(other.DateTo);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Requires the exact same runtime type, so a derived instance never equals a plain
            // Period.
            if (obj.GetType() != GetType()) return false;
            return Equals((Period)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // unchecked lets the multiplication wrap on overflow instead of throwing. The
                // multiplier makes swapped ends hash differently.
                return (DateFrom.GetHashCode() * 397) ^ DateTo.GetHashCode();
            }
        }

        /// <summary>
        /// Two null references are equal, and null never equals an instance; otherwise this defers
        /// to Equals.
        /// </summary>
        public static bool operator ==(Period x, Period y)
        {
            if (ReferenceEquals(x, null))
                return ReferenceEquals(y, null);
            return x.Equals(y);
        }

        public static bool operator !=(Period x, Period y)
        {
            if (ReferenceEquals(x, null))
                return !ReferenceEquals(y, null);
            return !x.Equals(y);
        }

        /// <summary>
        /// Объединяет два периода в один, если смежные или пересекающиеся
        /// </summary>
        /// <param name="other">Другой период</param>
        /// <returns>True - если получилось объединить, иначе - false</returns>
        public bool Combine(Period other)
        {
            // Проверки на > и < вынесены в отдельные переменные для отключения ворнингов из-за того, что компилятор считает, что DateTime никогда не может равняться null
            var isNotLastDate = !DateTo.Equals(DateTime.MaxValue);
            // These flags keep AddDays off the DateTime limits, where a one-day step would throw
            // ArgumentOutOfRangeException.
            var isNotFirstDate = !DateFrom.Equals(DateTime.MinValue);

            // В качестве дат, являющихся смежными для данного периода, кроме своего конца (или начала для other) берём:
            var end = isNotLastDate ? DateTo.Date.AddDays(1) : DateTime.MaxValue;
            // For 10.01–20.01, end is 21.01 and begin is 09.01, one day outside each boundary.
            var begin = isNotFirstDate ? DateFrom.Date.AddDays(-1) : DateTime.MinValue;

            // Проверка на то, что периоды пересекаются
            // или 
            // проверка на то, что после прибавления к текущим границам одного дня они будут соприкасаться с другим периодом
            if (DateFrom.Date <= other.DateFrom.Date && other.DateFrom.Date <= end.Date ||
                begin.Date <= other.DateTo.Date && other.DateTo.Date <= DateTo.Date ||
                other.DateFrom.Date <= DateFrom.Date && DateTo.Date <= other.DateTo.Date)
            {
                // A merge happens when other starts inside this range or on the next day, ends
                // inside it or on the previous day, or encloses it. For example, 10.01–20.01 with
                // 21.01–31.01 passes the first test and becomes 10.01–31.01, while 01.01–05.01
                // passes none and leaves this unchanged. The Min and Max here use the full values,
                // so times of day carry over.
                DateFrom = Min(DateFrom, other.DateFrom);
                DateTo = Max(DateTo, other.DateTo);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Максимальная из двух дат
        /// </summary>
        /// <param name="dt1">Дата 1</param>
        /// <param name="dt2">Дата 2</param>
        /// <returns>Максимальная дата</returns>
        public static DateTime Max(DateTime dt1, DateTime dt2)
        {
            return dt1 > dt2 ? dt1 : dt2;
        }

        /// <summary>
        /// Минимальная из двух дат
        /// </summary>
        /// <param name="dt1">Дата 1</param>
        /// <param name="dt2">Дата 2</param>
        /// <returns>Минимальная дата</returns>
        public static DateTime Min(DateTime dt1, DateTime dt2)
        {
            return dt1 < dt2 ? dt1 : dt2;
        }

        /// <summary>
        /// Проверка на включение заданного периода в данный
        /// </summary>
        /// <param name="period">Период</param>
        /// <returns>True - если включен, иначе - false</returns>
        public bool Contains(Period period)
        {
            // Both ends of period must lie within this range, bounds included and compared with
            // their times of day.
            var result = true;

            if (period.DateFrom < DateFrom || period.DateFrom > DateTo)
                result = false;

            if (period.DateTo < DateFrom || period.DateTo > DateTo)
                result = false;

            return result;
        }

        /// <summary>
        /// Проверка на включение заданной даты в промежуток
        /// </summary>
        /// <param name="date">Дата</param>
        /// <returns>True - если включена, иначе - false</returns>
        public bool Contains(DateTime date)
        {
            // Inclusive at both ends.
            return DateFrom <= date && date <= DateTo;
        }

        public bool IsCross(Period period)
        {
            return IsCross(period, this);
        }

        public static bool IsCross(Period period1, Period period2)
        {
            // An overlap of a single instant counts as crossing. Ranges on consecutive days, such
            // as 10.01–20.01 and 21.01–31.01, do not cross, although Combine would merge them.
            return period2.DateTo >= period1.DateFrom && period2.DateFrom <= period1.DateTo;
        }

        public override string ToString()
        {
            // Shows only day, month and year; the time of day is dropped.
            return
                $"({DateFrom:dd.MM.yyyy} - {DateTo:dd.MM.yyyy})";
        }

        /// <summary>
        /// Список всех месяцев, входящих в период
        /// </summary>
        public static List<int> MonthsListInPeriod(DateTime dateFrom, DateTime dateTo)
        {
            // Выбирать только месяца, при условии, что dateFrom и dateTo указывают только на месяц
            var months = new List<int>();

            // A range spanning two years yields an empty list.
            if (dateFrom.Year != dateTo.Year)
            {
                return months;
            }
            for (var i = 1; i <= 12; ++i)
            {
                // Only the month numbers are compared, so 15.03–02.05 gives 3, 4 and 5.
                if (i >= dateFrom.Month && i <= dateTo.Month)
                {
                    months.Add(i);
                }
            }

            return months;
        }

        public static List<int> MonthsListInPeriod(Period period)
        {
            return MonthsListInPeriod(period.DateFrom, period.DateTo);
        }

        public List<int> MonthsListInPeriod()
        {
            return MonthsListInPeriod(DateFrom, DateTo);
        }

        public static int DaysInPeriod(DateTime dateFrom, DateTime dateTo)
        {
            // Counts the days inclusively, so 01.01–31.01 gives 30 + 1 = 31. Convert.ToInt32
            // rounds fractional days from times of day to the nearest whole number, and ties go to
            // even.
            return Convert.ToInt32((dateTo - dateFrom).TotalDays + 1);
        }

        public static int DaysInPeriod(Period period)
        {
            return Convert.ToInt32((period.DateTo - period.DateFrom).TotalDays + 1);
        }

        public int DaysInPeriod()
        {
            return Convert.ToInt32((DateTo - DateFrom).TotalDays + 1);
        }

        /// <summary>
        /// Получает список целых месяцев, входящих в период
        /// </summary>
        /// <returns>Список месяцев</returns>
        public List<int> GetFullMonths()
        {
            var months = new List<int>();
            if (DateFrom.Year != DateTo.Year)
            {
                return months;
            }

            var year = DateFrom.Year;
            for (var month = DateFrom.Month; month <= DateTo.Month; month++)
            {
                // Each candidate month runs from day 1 to its last day, both at midnight.
                var startDate = new DateTime(year, month, 1);
                var endDate = new DateTime(year, month, DateTime.DaysInMonth(year, month));

                Period fullMonthPeriod = new Period(startDate, endDate);

                // A month counts only if it lies wholly inside the range, so 15.01–31.03 gives 2
                // and 3.
                if (Contains(fullMonthPeriod))
                    months.Add(month);
            }

            return months;
        }


        /// <summary>
        /// Получает строку в формате "x, y, z" со списком
        /// </summary>
        /// <param name="months">Список</param>
        /// <returns>Строка со списком</returns>
        public static string GetStringFromMonthList(List<int> months)
        {
            var sb = new StringBuilder();

            // Sorts the caller's list in place, so the caller sees the new order.
            months.Sort();

            for (var i = 0; i < months.Count(); i++)
            {
                // Puts a comma without a space between items, so [3, 1, 2] becomes "1,2,3". An
                // empty list gives an empty string.
                if (i < months.Count - 1)
                    sb.Append($"{months[i]},");
                else
                    sb.Append(months[i]);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Метод для получения квартала по месяцу
        /// </summary>
        /// <param name="month">Месяц</param>
        /// <returns>Квартал (число от 1 до 4)</returns>
        public static int GetQuarter(int month)
        {
            // Months 1–3, 4–6, 7–9 and 10–12 map to quarters 1–4. Any other value throws
            // ApplicationException.
            switch (month)
            {
                case 1:
                case 2:
                case 3:
                    return 1;
                case 4:
                case 5:
                case 6:
                    return 2;
                case 7:
                case 8:
                case 9:
                    return 3;
                case 10:
                case 11:
                case 12:
                    return 4;
                default:
                    throw new ApplicationException("Некорректный номер месяца");
            }
        }
    }
}
