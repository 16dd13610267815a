using System;
using System.Globalization;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    public class DoubleConverter
    {
        /// <summary>
        /// Операция, обратная методу ToString().
        /// </summary>
        /// <param name="doubleString">Строковое представление числа (в качестве разделителя целой и дробной части может выступать как точка - ".", так и запятая - "," ).</param>
        /// <returns>Число типа decimal.</returns>
        public static decimal GetFilterTariff(string doubleString)
        {
            if (string.IsNullOrEmpty(doubleString))
                return 0;
            string stringReplacedChar = null;
            switch (CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator)
            {
                case ".":
                    stringReplacedChar = doubleString.Replace(',', '.');
                    break;
                case ",":
                    stringReplacedChar = doubleString.Replace('.', ',');
                    break;
            }
            decimal result;
            if(decimal.TryParse(stringReplacedChar, out result))
                return result;
            return 0;
        }
    }
}
