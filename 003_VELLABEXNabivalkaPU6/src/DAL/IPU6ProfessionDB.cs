using System;
using System.Collections.Generic;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.DAL
{
    /// <summary>
    /// Профессии, доступные форме ПУ-6 за период
    /// </summary>
    public interface IPU6ProfessionDB
    {
        List<PU6ProfessionModel> GetActualProfession(DateTime startDate, DateTime endDate);
        List<PU6ProfessionModel> GetActualProfessionForRejectionForm();
    }
}
