/*
 * Holds the list of reporting periods and a reference date with its time of day removed, and
 * answers period queries against them: the period that contains that date, the period for a year
 * and quarter, the period before a given one, and whether the date falls in the last month of the
 * current period. Every lookup is a linear LINQ search over the list it was given, and the stored
 * list is the caller's own instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Domain.PU6.BLL
{
    public class ReportingPeriodsManager : IReportingPeriodsManager, IValidationContextItem
    {
        public DateTime NowDate { get; }
        public List<ReportingPeriod> Periods { get; }

        public ReportingPeriod CurrentRepotingPeriod
        {
            // Recomputed on every access. First throws InvalidOperationException when no period's
            // inclusive BeginDate..EndDate range contains NowDate, and
            // IsNowReportingPeriodForIForms inherits that behaviour.
            get { return Periods.First(a => a.BeginDate <= NowDate && NowDate <= a.EndDate); }
        }

        public ReportingPeriodsManager(DateTime nowDate, List<ReportingPeriod> reportingPeriodRecords)
        {
            // Only the date part is kept, so NowDate is midnight of that day when it is compared
            // with period bounds.
            NowDate = nowDate.Date;
            Periods = reportingPeriodRecords;
        }

        public ReportingPeriod GetReportingPeriod(int reportYear, int reportQuarter)
        {
            // Returns null when no period matches. If several periods match, the first one in list
            // order wins.
            return Periods.FirstOrDefault(p => p.ReportYear == reportYear && p.ReportQuarter == reportQuarter);
        }

        public ReportingPeriod GetPrevReportingPeriod(ReportingPeriod reportingPeriod)
        {
            if (reportingPeriod == null)
            {
                return null;
            }
            var prevReportQuarter = reportingPeriod.ReportQuarter - 1;
            var prevReportYear = reportingPeriod.ReportYear;
            // Quarter 1 wraps to quarter 4 of the previous year, so year Y quarter 1 yields year
            // Y-1 quarter 4. Any other quarter just decreases by one.
            if (prevReportQuarter == 0)
            {
                prevReportQuarter = 4;
                prevReportYear -= 1;
            }
            return GetReportingPeriod(prevReportYear, prevReportQuarter);
        }

        public bool IsNowReportingPeriodForIForms()
        {
            // date1 is the first day of the month that holds the current period's EndDate. The
            // result is therefore true only from that day through EndDate inclusive.
            var date1 = new DateTime(CurrentRepotingPeriod.EndDate.Year, CurrentRepotingPeriod.EndDate.Month, 1);
            var date2 = CurrentRepotingPeriod.EndDate;
            return (date1 <= NowDate) && (NowDate <= date2);
        }
    }
}
