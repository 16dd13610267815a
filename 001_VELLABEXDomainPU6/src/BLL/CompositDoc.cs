/*
 * Chooses the year and quarter a PU6 form is reported in, returned as a (year, quarter) tuple.
 * Pension-assignment forms, including the debt kind, keep their own period. A rejection dated
 * after the current reporting period also keeps its own period. Every other case takes the current
 * period.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public class CompositDoc
    {
        public Tuple<int, int> ReportYearQuarterForPU6(PackDTO pu6pack, ReportingPeriod currentReportingPeriod)
        {
            return ReportYearQuarterForPU6(pu6pack.PU6Type, pu6pack.Year, pu6pack.Quarter, currentReportingPeriod);
        }

        public Tuple<int, int> ReportYearQuarterForPU6(PU6Type pu6Type, int pu6Year, int pu6Quarter, ReportingPeriod currentReportingPeriod)
        {
            int reportYear;
            int reportQuarter;

            if (pu6Type == PU6Type.PensionAssignment || pu6Type == PU6Type.PensionAssignmentDebt)
            {
                reportYear = pu6Year;
                reportQuarter = pu6Quarter;
            }
            else
            {
                reportYear = currentReportingPeriod.ReportYear;
                reportQuarter = currentReportingPeriod.ReportQuarter;
            }

            // Periods are compared as year*4+quarter. With current year Y quarter 2, a rejection
            // for Y quarter 3 gives Y*4+3 > Y*4+2, so the form's own period wins; a rejection for
            // Y quarter 2 or earlier takes the current period.
            if (pu6Type == PU6Type.Rejection && pu6Year * 4 + pu6Quarter > currentReportingPeriod.ReportYear * 4 + currentReportingPeriod.ReportQuarter)
            {
                reportYear = pu6Year;
                reportQuarter = pu6Quarter;
            }

            return new Tuple<int, int>(reportYear, reportQuarter);
        }
    }
}
