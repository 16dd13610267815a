/*
 * Builds an initData.zip of protobuf-serialized tables in the working directory, runs the same
 * extract-then-write import the program uses, and reads the results back through the client DB
 * classes. Other tests cover a table file that cannot be read, the upgrade that moves an older
 * database into a freshly installed one, and ReportsCopier. ReportsCopier copies accepted reports
 * from another SQLite file and refuses when the payers differ. Each test works inside its own
 * TestDatabase.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Ionic.Zip;
using ProtoBuf;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.Protobuf.ProtoModel;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.DAL.Exceptions;
using VELLABEX.Nabivalka.PU6.Utils;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class DataImportTests
    {
        /// <summary>
        /// One shared day serves as the report start, the reply date and the start of the activity
        /// period, so they all agree.
        /// </summary>
        private static readonly DateTime Day = new DateTime(2025, 1, 1);

        /// <summary>
        /// Each entry is "&lt;name&gt;.bin" holding the rows as one serialized List&lt;T&gt;. An
        /// empty params array still writes an entry, as TBLASURPAID shows, so every table file is
        /// present.
        /// </summary>
        private static void AddTable<T>(ZipFile zip, string name, params T[] rows)
        {
            var stream = new MemoryStream();
            Serializer.Serialize(stream, rows.ToList());
            zip.AddEntry(name + ".bin", stream.ToArray());
        }

        /// <summary>
        /// initData.zip with every table the writer reads; the work-data chunk holds one more form
        /// </summary>
        private static void MakeInitData(Action<ZipFile> replace = null)
        {
            // The archive is saved under a fixed relative name, so each test overwrites the file
            // left by the one before.
            using (var zip = new ZipFile())
            {
                AddTable(zip, "TBLPAYER", new TBLPAYER { PayerId = 100, UNP = 190000001, cShortName = "ОАО ЗАВОД" });
                AddTable(zip, "TBLAVERAGESALARY", new TBLAVERAGESALARY { Year = 2025, Month = 1, Value = 1500.5m });
                AddTable(zip, "TBLPPSREPORT", new TBLPPSREPORT { VELLABEXReportId = 5, PayerId = 100, StartDate = Day });
                AddTable(zip, "TBLPPSREPORTROW", new TBLPPSREPORTROW { VELLABEXReportRowId = 50, OrderNum = 1, VELLABEXReportId = 5, VELLABEXProfessionId = 1, RowType = "NEW", IsOKRBProfession = false, ComplexDoctorCode = "0" });
                AddTable(zip, "TblVELLABEXReply", new TblVELLABEXReply { VELLABEXReplyId = 7, VELLABEXReportId = 5, VELLABEXStatus = 5, PayerId = 100, FormDate = Day });
                AddTable(zip, "TBLPPSREPLYMESSAGE", new TBLPPSREPLYMESSAGE { VELLABEXReplyId = 7, VELLABEXRowId = 50, Message = "А." }, new TBLPPSREPLYMESSAGE { VELLABEXReplyId = 7, VELLABEXRowId = 50, Message = "Б." });
                AddTable(zip, "TBLPU6PACK", new TBLPU6PACK { PU6PackId = 1, PackNum = 1, PayerId = 100, UNN = 190000001, PU6Type = "И", Year = 2024, Quarter = 4, PU6Count = 1 });
                AddTable<TBLASURPAID>(zip, "TBLASURPAID");
                // Form 1 belongs to pack 1 and therefore ends up archived. Form 2 has no pack, a
                // tariff with two decimals and a profession id, and it owns the period and
                // contribution below.
                AddTable(zip, "tblPU6",
                    new tblPU6 { PU6Id = 1, PU6PackId = 1, PU6Type = "И", PayerId = 100, EnsuranceNum = "3010190A001PB1", LName = "ИВАНОВ", Year = 2024, Quarter = 4 },
                    new tblPU6 { PU6Id = 2, PU6Type = "И", PayerId = 100, EnsuranceNum = "3010190A001PB1", LName = "ИВАНОВ", Year = 2025, Quarter = 1, Tariff = 9.04m, VELLABEXProfessionId = 1 });
                // The tblPU6_work entry is a second chunk of forms, and its form 3 must join the
                // operative forms next to form 2.
                AddTable(zip, "tblPU6_work", new tblPU6 { PU6Id = 3, PU6Type = "К", PayerId = 100, EnsuranceNum = "3020290B002PB2", LName = "ПЕТРОВ", Year = 2025, Quarter = 1 });
                AddTable(zip, "TBLPU6ACTIVITYPERIOD", new TBLPU6ACTIVITYPERIOD { PU6AId = 1, PU6Id = 2, DateFrom = Day, DateTo = Day.AddDays(30), Extra1 = "5" });
                AddTable(zip, "TBLPU6CONTRIBUTION", new TBLPU6CONTRIBUTION { PU6CId = 1, PU6Id = 2, Year = 2025, Month = 1, PaymentSum = 1000m, ContributionSum = 90m, Tariff = 9m });
                AddTable(zip, "TBLPU6PERSON", new TBLPU6PERSON { PersonId = 1, EnsuranceNum = "3010190A001PB1", LName = "ИВАНОВ", FName = "ИВАН" });
                // The callback runs after every entry exists, so a test can swap one with
                // UpdateEntry before the file is written.
                replace?.Invoke(zip);
                zip.Save("initData.zip");
            }
        }

        private static void Import()
        {
            // The zip is unpacked first. WriteDataToSqlite takes no path and works from what the
            // extraction left.
            ZipBuddy.ExtractZipToTempFolder("initData.zip");
            new SqLiteDataWriter().WriteDataToSqlite();
        }

        [Fact]
        public void InitDataIsWrittenIntoTheDatabase()
        {
            using (new TestDatabase())
            {
                MakeInitData();
                Import();

                var payer = new PayerDB().GetPayer();
                // Null and zero filters, the blank DateTime and PU6Type.None select every
                // operative form.
                var operative = new PU6DB().GetPU6FormsByOperativeFilter(null, null, 0, 0, null, 0, BaseDTO.DateTime_NullValue, PU6Type.None);
                var form = new PU6DB().GetPU6Form(2);

                Assert.Equal(100, payer.PayerId);
                Assert.Equal("ОАО ЗАВОД", payer.ShortName);
                // Form 1 is missing because it has a pack, and form 3 comes from the work chunk.
                Assert.Equal(new long[] { 2, 3 }, operative.Select(f => f.PU6Id).OrderBy(id => id));
                Assert.False(operative.Single(f => f.PU6Id == 2).IsOKRB);
                // Form 3 carried no profession id and reads back as OKRB, while form 2, with
                // profession 1, does not.
                Assert.True(operative.Single(f => f.PU6Id == 3).IsOKRB);
                // The tariff was stored as 9.04 and reads back as 9.0, so the import keeps one
                // decimal place.
                Assert.Equal(9.0m, form.Tariff);
                Assert.Equal(90m, Assert.Single(form.Contributions).ContributionSum);
                Assert.Single(new PackDB().GetPacksByFilter(2024, 0, PU6Type.None, 0, null, null, null, 0));
                Assert.Equal("ИВАН", Assert.Single(new PersonDB().GetPersons()).FirstName);
                Assert.Equal(5, Assert.Single(new ReportDB().GetReports()).ReportId);
                // The reply's two messages for the same report row are concatenated in their
                // serialized order.
                Assert.Equal("А.Б.", new VELLABEXReplyDB().LoadFromDB(5).Messages[1]);
            }
        }

        [Fact]
        public void ATableFileThatDoesNotMatchStopsTheImport()
        {
            using (var db = new TestDatabase())
            {
                db.Execute("insert into tblPayer (payerId, unp, cShortName) values (1, 2, 'СТАРЫЙ')");
                // The payer entry is replaced with bytes that do not deserialize as the table.
                MakeInitData(zip => zip.UpdateEntry("TBLPAYER.bin", new byte[] { 0xFF, 0xFF, 0xFF }));

                // The import fails with a plain Exception that carries a message. The payer
                // written beforehand is still there, so the payer table is left as it was.
                var error = Assert.Throws<Exception>(() => Import());

                Assert.False(string.IsNullOrEmpty(error.Message));
                Assert.Equal("СТАРЫЙ", new PayerDB().GetPayer().ShortName);
            }
        }

        [Fact]
        public void AnOldDatabaseIsMovedIntoTheNewInstallDatabase()
        {
            using (var db = new TestDatabase())
            {
                // a 3.x database: its pack table has not got the columns that came with 4.0
                db.Execute(@"update tblPU6Param set softwareVersion = '3.5';
                    alter table tblPU6Pack drop column ASURPaidMonth1; alter table tblPU6Pack drop column PayedYear;
                    insert into tblPayer (payerId, unp, cShortName) values (100, 190000001, 'ОАО ЗАВОД');
                    insert into tblPU6Pack (PU6PackId, PackNum, PU6Type, Year, Quarter, PU6Count) values (7, 7, 'К', 2025, 1, 1);
                    insert into tblPU6 (PU6Id, PU6PackId, PU6Type, EnsuranceNum, LName, Year, Quarter, Tariff) values
                    (1, NULL, 'И', '3010190A001PB1', 'ИВАНОВ', 2025, 3, 9.0), (2, 7, 'К', '3020290B002PB2', 'ПЕТРОВ', 2025, 1, 6.0);");
                // The install database is created inside the test folder. After the upgrade, no
                // pu6_install.sqlite3 remains in the working directory.
                TestDatabase.Create(Path.Combine(db.Folder, "pu6_install.sqlite3"));
                // an old copy and its backup left by earlier upgrades
                File.WriteAllText("pu6_old.sqlite3", "");
                // These are empty leftovers from earlier runs. The upgrade must cope with an
                // existing old copy, and afterwards pu6_old.sqlite3 is gone.
                File.WriteAllText("pu6_old.sqlite3.bak", "");

                DatabaseChecking.UpgradeToNewVersion();

                Assert.False(File.Exists("pu6_install.sqlite3"));
                Assert.False(File.Exists("pu6_old.sqlite3"));
                // The unpacked form reads back as operative and form 2 as part of archived pack 7.
                // Both pack links and the pack row survive the move, even though two pack columns
                // were dropped.
                Assert.Equal("ИВАНОВ", Assert.Single(new PU6DB().GetPU6FormsByOperativeFilter(null, null, 0, 0, null, 0, BaseDTO.DateTime_NullValue, PU6Type.None)).LName);
                Assert.Equal("ПЕТРОВ", Assert.Single(new PU6DB().GetPU6FormsByArchiveFilter(7, null, null, null, 0)).LName);
                Assert.Equal("ОАО ЗАВОД", new PayerDB().GetPayer().ShortName);
                // The version row ends up at the current version, not the 3.5 set above.
                Assert.Equal("6.4.1", BaseDB.ExecuteScalar("select softwareVersion from tblPU6Param"));
            }
        }

        [Fact]
        public void AcceptedReportsOfTheSamePayerAreCopiedWithNewerDictionaries()
        {
            using (var db = new TestDatabase())
            {
                // This is the source for ReportsCopier: a second database of the same schema plus
                // a tblReportParam table holding the dictionaries version. Row 51 is inserted
                // before row 50 even though it has the higher order number.
                string file = Path.Combine(db.Folder, "reports.sqlite3");
                TestDatabase.Create(file);
                using (var reports = new System.Data.SQLite.SQLiteConnection("Data Source=" + file).OpenAndReturn())
                using (var command = new System.Data.SQLite.SQLiteCommand(@"
                    create table tblReportParam (dictionariesVersion INTEGER, NABIRALKAVERSION TEXT);
                    insert into tblReportParam values (2, '6.4.1');
                    insert into tblTariff (tariffId, part1) values (4, 12.0);
                    insert into tblPayer (payerId, unp, cShortName) values (100, 190000001, 'ОАО ЗАВОД');
                    insert into tblVELLABEXReport (vellabexReportId, payerId, startDate) values (5, 100, '2025-01-10 00:00:00'), (6, 100, '2025-02-10 00:00:00');
                    insert into tblVELLABEXReply (vellabexReplyId, vellabexReportId, vellabexStatus, payerId, formDate) values
                      (1, 5, 5, 100, '2025-01-15 00:00:00'), (2, 6, 2, 100, '2025-02-15 00:00:00');
                    insert into tblVELLABEXReportRow (vellabexReportRowId, orderNum, vellabexReportId, vellabexProfessionId, rowType, okrbCode, subCode, tariff, beginDate, endDate) values
                      (51, 2, 5, 2, 'NEW', 8322, 2, 6.0, '2025-01-01 00:00:00', '2025-12-31 00:00:00'),
                      (50, 1, 5, 1, 'NEW', 7212, 1, 9.0, '2025-01-01 00:00:00', '2025-12-31 00:00:00'),
                      (60, 1, 6, 1, 'NEW', 7212, 1, 9.0, '2025-01-01 00:00:00', '2025-12-31 00:00:00');", reports))
                    command.ExecuteNonQuery();

                // The target now holds payer 101 while the source holds payer 100, so the copier
                // must refuse with DifferentPayersException.
                db.Execute("insert into tblPayer (payerId, unp, cShortName) values (101, 190000001, 'ДРУГОЙ')");
                Assert.Throws<DifferentPayersException>(() =>
                {
                    using (var copier = new ReportsCopier(file))
                        copier.CopyReports(out _, out _);
                });
                // Setting every payer id to 100 makes the payers match for the real copy.
                db.Execute("update tblPayer set payerId = 100");

                // Both counts come out as 1: only report 5 is taken. Its reply has status 5, which
                // loads as ReplyStatusEnum.OK, while report 6's reply has status 2.
                int inSource, loaded;
                using (var copier = new ReportsCopier(file))
                    copier.CopyReports(out inSource, out loaded);

                var report = Assert.Single(new ReportDB().GetReports());
                var rows = new VELLABEXRowDB().LoadReportRows(report.ReportId);
                Assert.Equal(new[] { 1, 1 }, new[] { inSource, loaded });
                Assert.Equal(new DateTime(2025, 1, 10), report.StartDate);
                // Both rows of report 5 arrive whatever their insert order. Row 60 belongs to
                // report 6 and is left out.
                Assert.Equal(new[] { 50, 51 }, rows.Select(r => r.ReportRowId).OrderBy(id => id));
                Assert.Equal(ReplyStatusEnum.OK, new VELLABEXReplyDB().LoadFromDB(5).Status);
                // The source's tariff 12.0 lands in the target's tblTariff, coming from the source
                // that declares dictionaries version 2.
                Assert.Equal(12.0m, Convert.ToDecimal(BaseDB.ExecuteScalar("select part1 from tblTariff where tariffId = 4")));
            }
        }
    }
}
