/*
 * Encodes each month as its quarter and its position within the quarter. Also declares the
 * reporting-period service, which exposes the current date, the list of periods, lookups by year
 * and quarter, and the previous period.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Domain.PU6
{
    /// <summary>
    /// Месяцы, закодированные номером квартала и номером месяца в квартале:
    /// 11,12,13,21,22,23...,33,41,42,43.
    /// </summary>
    public enum Months
    {
        Январь = 11,
        Февраль = 12,
        Март = 13,
        Апрель = 21,
        Май = 22,
        Июнь = 23,
        Июль = 31,
        /// <summary>
        /// Example: 32 means quarter 3, month 2, so the calendar month is (3-1)*3+2 = 8.
        /// </summary>
        Август = 32,
        Сентябрь = 33,
        Октябрь = 41,
        Ноябрь = 42,
        Декабрь = 43
    }
}

namespace VELLABEX.Domain.PU6.BLL
{
    public interface IReportingPeriodsManager
    {
        DateTime NowDate { get; }
        List<ReportingPeriod> Periods { get; }
        ReportingPeriod CurrentRepotingPeriod { get; }
        ReportingPeriod GetReportingPeriod(int reportYear, int reportQuarter);
        ReportingPeriod GetPrevReportingPeriod(ReportingPeriod reportingPeriod);
        bool IsNowReportingPeriodForIForms();
    }

}
