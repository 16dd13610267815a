/*
 * Defines the sentinel values that DTOs store to mean "no value" for int, long, decimal, DateTime
 * and string. It also has static checks and Nvl substitutes built on them, and extension methods
 * that forward to those statics. Each numeric sentinel is its type's MinValue, so a real MinValue
 * can't be told apart from an empty field.
 */
using System;

namespace VELLABEX.Domain.Base
{
    /// <summary>
    /// Базовый класс DTO: значения, которыми обозначается отсутствие значения поля
    /// </summary>
    [Serializable]
    public class BaseDTO
    {
        public static readonly int Int_NullValue = int.MinValue;
        public static readonly long Long_NullValue = long.MinValue;
        public static readonly decimal Decimal_NullValue = decimal.MinValue;
        public static readonly string String_NullValue = null;
        /// <summary>
        /// 01.01.1900: хранится в БД как обычная дата и остается меньше любой реальной даты
        /// </summary>
        public static readonly DateTime DateTime_NullValue = new DateTime(1900, 1, 1);

        /// <summary>
        /// Пустое значение для типа аргумента; само значение аргумента не используется
        /// </summary>
        public static T GetNullValue<T>(T value)
        {
            // Starts from default(T), so any type other than the four below gets default, which
            // for string is null and matches String_NullValue. Example: GetNullValue(5) returns
            // int.MinValue.
            object result = default(T);
            if (typeof(T) == typeof(int)) result = Int_NullValue;
            else if (typeof(T) == typeof(long)) result = Long_NullValue;
            else if (typeof(T) == typeof(decimal)) result = Decimal_NullValue;
            else if (typeof(T) == typeof(DateTime)) result = DateTime_NullValue;
            return (T)result;
        }

        public static bool IsNullValue(int value) { return value == Int_NullValue; }
        public static bool IsNullValue(long value) { return value == Long_NullValue; }
        public static bool IsNullValue(decimal value) { return value == Decimal_NullValue; }
        /// <summary>
        /// Also accepts DateTime.MinValue, the value of a DateTime never assigned, so both it and
        /// 01.01.1900 count as empty.
        /// </summary>
        public static bool IsNullValue(DateTime value) { return value == DateTime_NullValue || value == DateTime.MinValue; }
        /// <summary>
        /// Only null counts as empty here; an empty string does not.
        /// </summary>
        public static bool IsNullValue(string value) { return value == String_NullValue; }

        /// <summary>
        /// Example: Nvl(int.MinValue, 0) gives 0, while Nvl(7, 0) gives 7.
        /// </summary>
        public static int Nvl(int value, int defaultValue) { return IsNullValue(value) ? defaultValue : value; }
        public static decimal Nvl(decimal value, decimal defaultValue) { return IsNullValue(value) ? defaultValue : value; }
    }

    public static class BaseDTOExtensions
    {
        public static bool IsNullValue(this int value) { return BaseDTO.IsNullValue(value); }
        public static bool IsNullValue(this decimal value) { return BaseDTO.IsNullValue(value); }
        public static bool IsNullValue(this DateTime value) { return BaseDTO.IsNullValue(value); }
        /// <summary>
        /// Without a second argument the substitute is 0; this class has no long or string forms.
        /// </summary>
        public static int Nvl(this int value, int defaultValue = 0) { return BaseDTO.Nvl(value, defaultValue); }
        public static decimal Nvl(this decimal value, decimal defaultValue = 0) { return BaseDTO.Nvl(value, defaultValue); }
    }
}
