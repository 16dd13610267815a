using System.Data.SQLite;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public partial class ExpCertificateDb : BaseDB, IExpCertificateDb
    {
    }
}
