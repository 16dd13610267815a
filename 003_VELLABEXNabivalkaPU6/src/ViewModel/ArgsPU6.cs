/*
 * Event arguments that pair a property name with a message, and a year wrapper whose ToString
 * gives its display text.
 */
using System;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class PU6InfoEventArgs : EventArgs
    {
        public string PropertyName { get; set; }
        public string Message { get; set; }
        public PU6InfoEventArgs(string propertyName, string message)
        {
            PropertyName = propertyName;
            Message = message;
        }
    }

    public class YearViewModel
    {
        public int Year { get; set; }

        public override string ToString()
        {
            // Zero or negative years display as empty, so 2015 shows "2015 год" but 0 shows
            // nothing.
            if (Year > 0)
            {
                return string.Format("{0} год", Year);
            }
            return string.Empty;
        }
    }
}
