/*
 * Template filters that format raw field text for the printed forms: dates, decimals and integers,
 * plus a form-type flag. Values that stand for an empty field print as the &nbsp spacer.
 */
using System;
using System.Globalization;
using Templater20.Filters;

namespace VELLABEX.Nabivalka.PU6.Printing.Templater20Filters
{
    public class ToDate : ITemplaterFilter
    {
        public string Filter(string value)
        {
            var resDate = value;
            DateTime data;

            // Only these two invariant formats are accepted. Any other text, including an already
            // short date, passes through unchanged.
            if (DateTime.TryParseExact(value, new[] { "dd.MM.yyyy H:mm:ss", "dd.MM.yyyy HH:mm:ss" }, 
                                        CultureInfo.InvariantCulture, DateTimeStyles.None, out data))
            {
                // DateTime.MinValue and the 01.01.1900 value both print as a blank cell.
                if (data == DateTime.MinValue || value == "01.01.1900 0:00:00")  // null date
                    resDate = "&nbsp";
                else
                    resDate = data.ToShortDateString();
            }

            return resDate;        
        }
    }

    public class ToDecimal : ITemplaterFilter
    {
        public string Filter(string value)
        {
            // Dots become commas before parsing with ru-RU, so 1234.5 reads as 1234,5 and prints
            // with two decimals in ru-RU format, for example 1 234,50.
            var   numberValue = Convert.ToDecimal(value.Replace(".", ","), CultureInfo.CreateSpecificCulture("ru-RU"));

            return numberValue == decimal.MinValue ? "&nbsp" :
                     numberValue.ToString("N2", CultureInfo.CreateSpecificCulture("ru-RU"));

        }
     }

    class ToInt : ITemplaterFilter
    {
        public string Filter(string value)
        {
            Int32 intValue = Convert.ToInt32(value);
   
            // int.MinValue prints as a blank, as decimal.MinValue does in ToDecimal.
            return intValue == int.MinValue ? "&nbsp" :
                     intValue.ToString();
        }

    }

    /// <summary>
    /// Фильтр для функдии А (признак кода типа формы) Сведения по работающим ЗЛ
    /// с типами реализации или назначения пенсий
    /// </summary>
    public class ToPU6Type : ITemplaterFilter
    {
        public string Filter(string value)
        {
            // Codes 1, 2, 4, 5, 6 and 7 print X; code 3 and any other value print the spacer.
            var whatToPrint = "&nbsp"; 
            if (value == "1" || value == "5") // исходная
                whatToPrint = "X";
            if (value == "2" || value == "7") // корректирующая
                whatToPrint = "X";
            if (value == "4" || value == "6") // назначение пенсий
                whatToPrint = "X";

            return whatToPrint;
        }
    }
}
