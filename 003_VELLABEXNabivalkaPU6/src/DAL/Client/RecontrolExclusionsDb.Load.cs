using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// Повторный контроль выполняется только на сервере: в базе программы исключений нет
    /// </summary>
    public partial class RecontrolExclusionsDb
    {
        public List<RecontrolExclusionRecord> LoadExclusionsFor(int errorCode, long pupid)
        {
            return new List<RecontrolExclusionRecord>();
        }

        public List<RecontrolExclusionRecord> LoadExclusionsFor(int errorCode, long pupid, int year)
        {
            return new List<RecontrolExclusionRecord>();
        }
    }
}
