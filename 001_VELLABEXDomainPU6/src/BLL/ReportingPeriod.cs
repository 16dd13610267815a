/*
 * Describes a reporting period by begin and end dates plus year and quarter. All of them are set
 * in the constructor and cannot be changed from outside.
 */
using System;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    [System.Diagnostics.DebuggerDisplay("year={ReportYear}, quarter={ReportQuarter}, begin={BeginDate}, end={EndDate}")]
    public class ReportingPeriod : IReportingPeriod2
    {
        public DateTime BeginDate { get; private set; }
        public DateTime EndDate { get; private set; }

        public DateTime CalendarBeginDate { get; private set; }
        public DateTime CalendarEndDate { get; private set; }

        public int ReportYear { get; private set; }
        public int ReportQuarter { get; private set; }

        /// <summary>
        /// A single number for ordering periods. Year Y quarter 4 gives Y*4+4 and year Y+1 quarter
        /// 1 gives Y*4+5, so consecutive quarters differ by one even across years.
        /// </summary>
        public int ReportYQ => ReportYear * 4 + ReportQuarter;

        public ReportingPeriod() { }

        public ReportingPeriod(DateTime beginDate, DateTime endDate, int reportYear, int reportQuarter)
        {
            // Time of day is dropped so comparisons work on whole days.
            BeginDate = beginDate.Date;
            EndDate = endDate.Date;
            ReportYear = reportYear;
            ReportQuarter = reportQuarter;
        }
    }
}
