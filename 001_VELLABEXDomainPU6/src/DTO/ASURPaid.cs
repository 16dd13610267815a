/*
 * Holds amounts paid for a year and quarter: a total for earlier periods and one amount for each
 * month of the quarter, each with a formatted text form. The month text properties put a month
 * label, built from Quarter and the month's position, in front of the amount, so Quarter must hold
 * digits for them to work. The constructor starts every field at the base class's null marker, and
 * IsNew counts a record as unsaved when Id is zero or that marker.
 */
using System;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class ASURPaid : BaseDTO
    {
        #region IDs

        /// <summary>
        /// Код
        /// </summary>
        public int Id { get; set; }

        #endregion       

        /// <summary>
        /// Год
        /// </summary>
        public string Year { get; set; }

        /// <summary>
        /// Квартал
        /// </summary>
        public string Quarter { get; set; }

        /// <summary>
        /// Оплачено за предыдущие периоды (года)
        /// </summary>
        public decimal PayedYear { get; set; }

        public string PayedYear_Text
        {
            get
            {
                return string.Format("{0}", PayedYear.ToString("N2"));
            }
        }

        
        /// <summary>
        /// Первый месяц квартала
        /// </summary>
        public decimal Month1 { get; set; }        

        public string Month1_Text
        {            
            // The amount is right-aligned in 11 characters; a longer formatted amount is kept
            // whole, not cut.
            get { return GetConcreteMonth(1) + Month1.ToString("N2").PadLeft(11, ' '); }            
        }

        /// <summary>
        /// Второй месяц квартала
        /// </summary>
        public decimal Month2 { get; set; }

        public string Month2_Text
        {            
            get { return (GetConcreteMonth(2) + Month2.ToString("N2").PadLeft(11, ' ')); }            
        }

        /// <summary>
        /// Третий месяц квартала
        /// </summary> 
        public decimal Month3 { get; set; }
        public string Month3_Text
        {            
            get { return GetConcreteMonth(3) + Month3.ToString("N2").PadLeft(11, ' '); }            
        }  

        /// <summary>
        /// Дата заполнения
        /// </summary>
        private DateTime _editDate;
        public DateTime EditDate
        {
            // Only the date part is returned, so a time set through the setter never comes back
            // out.
            get { return _editDate.Date; }
            set { _editDate = value; }
        }   

               

        #region constructors

        public ASURPaid()
        {
            Id = GetNullValue(Id);
            Year = GetNullValue(Year);
            Quarter = GetNullValue(Quarter);            
            PayedYear = GetNullValue(PayedYear);
            Month1 = GetNullValue(Month1);
            Month2 = GetNullValue(Month2);
            Month3 = GetNullValue(Month3);
            EditDate = GetNullValue(EditDate);            
        }

        #endregion

        public bool IsNew()
        {
            return Id == 0 || IsNullValue(Id);
        }

        /// <summary>
        /// Функция возвращает строку с названием месяца по его номеру от 1 до 3
        /// </summary>
        private string GetConcreteMonth(int monthNumber)
        {            
            // Quarter and monthNumber are joined as strings before parsing: Quarter "2" with month
            // 3 gives "23", so 23. A Quarter with non-digit characters makes Convert.ToInt32 throw
            // a FormatException.
            int tt = Convert.ToInt32(Quarter + monthNumber);
            // An integer that is not a defined Months member prints as the number itself. The name
            // is padded to 8 characters so the colons line up across the three month lines.
            string ss = ((Months)tt).ToString().PadRight(8) + ": ";
            return ss;
        }
    }
}
