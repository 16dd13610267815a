/*
 * Holds male and female pension ages in years and finds the first day of a person's pension age.
 * The ages come either from the caller or from IPensionAgeDB, with First as male and Second as
 * female.
 */
using System;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public class PensionAge
    {
        private IPensionAgeDB pensionAgeDB;

        public decimal PensionAgeMaleYears { get; set; }
        public decimal PensionAgeFemaleYears { get; set; }

        public PensionAge(decimal pensionAgeMaleYear, decimal pensionAgeFemaleYears)
        {
            PensionAgeMaleYears = pensionAgeMaleYear;
            PensionAgeFemaleYears = pensionAgeFemaleYears;
        }

        public PensionAge(IPensionAgeDB pensionAgeDB)
        {
            this.pensionAgeDB = pensionAgeDB;
            var pa = this.pensionAgeDB.GetPensionAge();
            PensionAgeMaleYears = pa.First;
            PensionAgeFemaleYears = pa.Second;
        }

        /// <summary>
        /// Returns the day after the last day before OUPV that the database gives, e.g. the 15th
        /// when that last day is the 14th. Only the constructor taking IPensionAgeDB sets the
        /// database this call uses.
        /// </summary>
        public DateTime GetOUPVDate(DateTime birthDate, PersonSex sex)
        {
            DateTime oupvDateTime = pensionAgeDB.GetLastDayBeforeOUPV(sex, birthDate);
            oupvDateTime = oupvDateTime.AddDays(1);

            return oupvDateTime;
        }
    }
}
