using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// Заключения экспертизы ведутся на сервере: в базе программы их нет
    /// </summary>
    public partial class ExpCertificateDb
    {
        public List<ExpCertificateRecord> LoadExpCertificatesFor(long pupid)
        {
            return new List<ExpCertificateRecord>();
        }
    }
}
