/*
 * Template filter that turns a month number string into the Russian month name for printed forms.
 */
using Templater20.Filters;

namespace VELLABEX.Nabivalka.PU6.Printing.Templater20Filters
{
    public class MonthNumToMonthName : ITemplaterFilter
    {
        public string Filter(string value)
        {
            // Only the exact strings 1 to 12 match. Anything else, such as 01, 13 or null, is
            // returned unchanged.
            switch (value)
            {
                case "1": value = "Январь";
                    break;
                case "2": value = "Февраль";
                    break;
                case "3": value = "Март"; break;
                case "4": value = "Апрель"; break;
                case "5": value = "Май"; break;
                case "6": value = "Июнь"; break;
                case "7": value = "Июль"; break;
                case "8": value = "Август"; break;
                case "9": value = "Сентябрь"; break;
                case "10": value = "Октябрь"; break;
                case "11": value = "Ноябрь"; break;
                case "12": value = "Декабрь"; break;
            }
            return value;
        }
    }
}
