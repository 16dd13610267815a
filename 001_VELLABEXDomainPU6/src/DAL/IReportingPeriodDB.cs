using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL;

namespace VELLABEX.Domain.PU6.DAL
{
    /// <summary>
    /// Интерфейс доступа к данным - классу ReportingPeriod - отчетные периоды 
    /// </summary>
    public interface IReportingPeriodDB
    {
        /// <summary>
        /// Загружает из базы данных список отчетных периодов
        /// </summary>
        /// <returns></returns>
        List<ReportingPeriod> LoadReportingPeriods();
    }
}
