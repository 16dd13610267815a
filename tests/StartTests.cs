/*
 * Checks first start: a database present only under the install file name is turned into the
 * working pu6.sqlite3 by DatabaseChecking.UpgradeToNewVersion. The operative, pack and archive
 * list queries then read from it, each with its filters left empty.
 */
using System.IO;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class StartTests
    {
        [Fact]
        public void InstallDatabaseBecomesTheDatabaseAndTheListsReadIt()
        {
            // The database is created under the install name, in a folder that becomes the current
            // directory.
            using (var db = new TestDatabase("pu6_install.sqlite3"))
            {
                DatabaseChecking.UpgradeToNewVersion();

                Assert.False(File.Exists("pu6_install.sqlite3"));
                Assert.True(File.Exists("pu6.sqlite3"));
                // TestDatabase.Execute always opens pu6.sqlite3, so these inserts work only
                // because the install file was renamed. The stored type 'ИЗ' reads back as
                // InitialDebt and 'К' as Correction.
                db.Execute(@"insert into tblPU6Pack (PU6PackId, PackNum, PU6Type, Year, Quarter, PU6Count) values (7, 7, 'К', 2025, 1, 1);
                    insert into tblPU6 (PU6Id, PU6PackId, PU6Type, EnsuranceNum, LName, Year, Quarter, Tariff, FillDate) values
                    (1, NULL, 'ИЗ', '3010190A001PB1', 'ИВАНОВ', 2025, 3, 9.0, '2025-10-05 00:00:00'),
                    (2, 7, 'К', '3020290B002PB2', 'ПЕТРОВ', 2025, 1, 6.0, '2025-04-05 00:00:00');");

                // Null, zero and None arguments apply no filter, yet only the unpacked form comes
                // back, so the operative list leaves out packed forms.
                var operative = new PU6DB().GetPU6FormsByOperativeFilter(null, null, 0, 0, null, 0, BaseDTO.DateTime_NullValue, PU6Type.None);
                var packs = new PackDB().GetPacksByFilter(2025, 0, PU6Type.None, 0, null, null, null, 0);
                // The archive query for pack 7 returns just that pack's form.
                var packForms = new PU6DB().GetPU6FormsByArchiveFilter(7, null, null, null, 0);

                Assert.Equal("ИВАНОВ", Assert.Single(operative).LName);
                Assert.Equal(PU6Type.InitialDebt, operative[0].PU6Type);
                Assert.True(BaseDTO.IsNullValue(operative[0].PU6PackId));
                Assert.Equal(PU6Type.Correction, Assert.Single(packs).PU6Type);
                Assert.Equal("ПЕТРОВ", Assert.Single(packForms).LName);
            }
        }
    }
}
