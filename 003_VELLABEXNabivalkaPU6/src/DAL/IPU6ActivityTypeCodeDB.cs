/*
 * Defines three ways to get activity type codes with tariffs for a chosen profession and special
 * mark. AddPU6FormObserver picks one of them by form mode: quarter dates for initial, correction
 * and pension forms, no period for rejection forms, and year and quarter for forms by conclusion.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.DAL
{
    /// <summary>
    /// Коды видов работ с тарифами, доступные профессии и особому показателю формы ПУ-6
    /// </summary>
    public interface IPU6ActivityTypeCodeDB
    {
        List<ActivityTypeCode_Tariff> GetActivityTypeCodes(DateTime startDate, DateTime endDate, PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel);
        List<ActivityTypeCode_Tariff> GetActivityTypeCodesForRejectionForm(PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel);
        /// <summary>
        /// Unlike the other two methods, this one takes the reporting year and quarter as numbers
        /// rather than a date range.
        /// </summary>
        List<ActivityTypeCode_Tariff> GetConclusionActivityTypeCodes(PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel, int inYear, int inQuarter);
    }
}
