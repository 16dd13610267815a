/*
 * Defines how to get the special marks a profession can take. AddPU6FormObserver chooses the
 * variant by form mode: a date range, a rejection form with no period, or a conclusion by year and
 * quarter.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.DAL
{
    /// <summary>
    /// Особые показатели, доступные профессии формы ПУ-6
    /// </summary>
    public interface IPU6SpecialMarkDB
    {
        List<PU6SpecialMarkModel> GetActualSpecialMark(DateTime startDate, DateTime endDate, PU6ProfessionModel pu6ProfessionModel);
        List<PU6SpecialMarkModel> GetActualSpecialMarkForRejectionForm(PU6ProfessionModel pu6ProfessionModel);
        List<PU6SpecialMarkModel> GetConclusionSpecialMarks(PU6ProfessionModel pu6ProfessionModel, int inYear, int inQuarter);
    }
}
