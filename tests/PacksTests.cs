/*
 * Exercises pack forming. PreviewPacks groups the operative forms into numbered packs, one per
 * form type, and FormatePacks forms and saves them. The tests then check the archive, the pack
 * text, the printed pack and deletion. InsertForms seeds two forms of type И and one of type К for
 * the same quarter, plus an optional transfers row that packs of type И need. Transfer records and
 * pack renumbering are covered too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Printing;
using VELLABEX.Nabivalka.PU6.ViewModel;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class PacksTests
    {
        /// <summary>
        /// The payer, forms 1 and 2 of type И and form 3 of type К for 2024 Q1, each with a period and a month.
        /// </summary>
        private static void InsertForms(TestDatabase db, bool transfers = true)
        {
            // Form 2 has no patronymic and no special mark, and its paid Contribution 170 is below
            // its ContributionSum 180, so the pack's two totals differ.
            db.Execute(@"insert into tblPayer (payerId, unp, cShortName) values (123456789, 190000001, 'ООО РОМАШКА');
                insert into tblPU6 (PU6Id, PU6Type, EnsuranceNum, LName, FName, MName, Year, Quarter, Tariff, PaymentSum, ContributionSum,
                  Contribution, FillDate, ActivityTypeCode, PPSProfessionId, SpecialMark1) values
                (1, 'И', '3010101A001PB1', 'ИВАНОВ', 'ИВАН', 'ИВАНОВИЧ', 2024, 1, 9, 1000, 90, 90, '2024-04-10 00:00:00', 'СП1', 1, '1/1/2/-/-/-/-'),
                (2, 'И', '3020202A002PB2', 'ПЕТРОВ', 'ПЁТР', NULL, 2024, 1, 9, 2000, 180, 170, '2024-04-10 00:00:00', 'СП1', 1, NULL),
                (3, 'К', '3030303A003PB3', 'СИДОРОВ', 'СИДОР', NULL, 2024, 1, 6, 500, 30, 30, '2024-04-10 00:00:00', 'ВОДИТЕЛЬ', 2, NULL);
                insert into tblPU6ActivityPeriod (PU6AId, PU6Id, DeteFrom, DateTo) values (1, 1, '2024-01-01 00:00:00', '2024-03-31 00:00:00'),
                  (2, 2, '2024-02-01 00:00:00', '2024-02-29 00:00:00'), (3, 3, '2024-01-01 00:00:00', '2024-01-31 00:00:00');
                insert into tblPU6Contribution (PU6CId, PU6Id, Year, Month, PaymentSum, ContributionSum, Tariff) values
                  (1, 1, 2024, 1, 1000, 90, 9), (2, 2, 2024, 2, 2000, 180, 9), (3, 3, 2024, 1, 500, 30, 6);");
            if (transfers)
                db.Execute("insert into tblASURPaid (Year, Quarter, PayedYear, Month1, Month2, Month3) values (2024, 1, 10, 20, 30, 40);");
        }

        /// <summary>
        /// The operative forms as the packs menu hands them on: with their periods and monthly sums.
        /// </summary>
        private static FormationPacksViewModel PreviewPacks(long fromPackNum)
        {
            var forms = new PU6DB().GetPU6FormsByOperativeFilter(null, null, 0, 0, null, 0, BaseDTO.DateTime_NullValue, PU6Type.None);
            // Each form is loaded with its periods and contributions, which the pack text lists.
            forms.ForEach(new PU6DB().FillPU6FormWithInnerObjects);
            var viewModel = new FormationPacksViewModel(forms);
            // Numbers are assigned from fromPackNum upward, one pack per form type.
            viewModel.PreviewSplitOnPacks(fromPackNum);
            return viewModel;
        }

        /// <summary>
        /// What FormatePacks does once the folder is chosen, before writing the files: form and save.
        /// </summary>
        private static List<PackDTO> FormatePacks(FormationPacksViewModel viewModel)
        {
            // FormatePack builds the pack DTOs. Nothing is stored until SavePacks, after which the
            // forms are no longer unpacked.
            var packs = new FormationPack().FormatePack(viewModel.Packs.ToList());
            new PackDB().SavePacks(packs);
            return packs;
        }

        [Fact]
        public void FormsOfTwoTypesBecomeTwoPacksWithTheirSumsAndFiles()
        {
            using (var db = new TestDatabase())
            {
                InsertForms(db);
                // With no packs stored, the suggested first number is 1, so type И gets pack 1
                // with two forms and type К pack 2 with one.
                var viewModel = PreviewPacks(new EnterNumberPackViewModel().FromPackNum);
                Assert.Equal(new[] { "И:1:2", "К:2:1" }, viewModel.Packs.Select(p => p.PU6TypeString + ":" + p.NumberPack + ":" + p.PU6Count));

                var packs = FormatePacks(viewModel);

                Assert.Empty(new PU6DB().GetUnpackPU6Forms());
                var archive = new PackDB().GetAllPacks().OrderBy(p => p.PackNum).ToList();
                // Pack 1 has payments 1000 + 2000 = 3000, contributions 90 + 180 = 270, paid 90 +
                // 170 = 260 and transfer month 1 = 20. Pack 2 has 500, 30 and 30, and its blank
                // transfer month is shown as empty.
                Assert.Equal(new[] { "1:И:2:3000:270:260:20", "2:К:1:500:30:30:" },
                    archive.Select(p => string.Join(":", p.PackNum, PU6TypeConverter.ToStr(p.PU6Type), p.PU6Count,
                        p.PaymentSum.ToString("0"), p.ContributionSum.ToString("0"), p.Contribution.ToString("0"),
                        BaseDTO.IsNullValue(p.ASURPaidMonth1) ? "" : p.ASURPaidMonth1.ToString("0"))));

                var today = DateTime.Today.ToString("dd.MM.yyyy");
                // The text is '='-separated with a trailing '=' and CRLF on each line. A header
                // line carries the payer, the pack, sums to two decimals, today's date and the
                // four transfer values, followed by one line per form. Null fields, such as a
                // missing patronymic or special mark, stay empty.
                Assert.Equal("123456789=190000001=ООО РОМАШКА=1=И=2024=1=2=3000.00=270.00=260.00=" + today + "=10.00=20.00=30.00=40.00=\r\n" +
                    "И=3010101A001PB1=ИВАНОВ=ИВАН=ИВАНОВИЧ=2024=1=СП1=9.00==1/1/2/-/-/-/-=1000.00=90.00=90.00=10.04.2024=1=01.01.2024=31.03.2024=1=1=1000.00=90.00=\r\n" +
                    "И=3020202A002PB2=ПЕТРОВ=ПЁТР==2024=1=СП1=9.00===2000.00=180.00=170.00=10.04.2024=1=01.02.2024=29.02.2024=1=2=2000.00=180.00=\r\n",
                    PU6PackConverter.PU6PackToText(packs[0]));
            }
        }
        [Fact]
        public void PackNumbersInUseAreSkippedAndARenumberToThemIsRefused()
        {
            using (var db = new TestDatabase())
            {
                InsertForms(db);
                db.Execute("insert into tblPU6Pack (PU6PackId, PackNum, PU6Type, Year, Quarter) values (5, 5, 'К', 2023, 4);");
                // Pack 5 exists, so the suggested starting number is 6.
                Assert.Equal(6, new EnterNumberPackViewModel().FromPackNum);
                // from 4 the two packs do not fit before pack 5
                var viewModel = PreviewPacks(4);
                // Starting from 4, the two packs cannot both fit because 5 is taken, so they move
                // to 6 and 7.
                Assert.Equal(new int?[] { 6, 7 }, viewModel.Packs.Select(p => p.NumberPack));

                viewModel.CurrentPack = viewModel.Packs[0];
                foreach (int inUse in new[] { 5, 7 })
                {
                    // Number 5 belongs to the archived pack and 7 to the other preview pack, so
                    // RenumberPack returns false for both.
                    viewModel.NewPackNum = inUse;
                    Assert.False(viewModel.RenumberPack());
                }
                viewModel.NewPackNum = 3;
                // Number 3 is free, so the first pack moves there. After saving, the archive holds
                // 3, 5 and 7.
                Assert.True(viewModel.RenumberPack());
                FormatePacks(viewModel);
                Assert.Equal(new long[] { 3, 5, 7 }, new PackDB().GetAllPackNums());
            }
        }

        [Fact]
        public void PackOfTypeИWithoutTransfersOrWithANumberTakenSinceThePreviewIsNotFormed()
        {
            using (var db = new TestDatabase())
            {
                InsertForms(db, transfers: false);
                var viewModel = PreviewPacks(1);
                // The pack of type И is refused because no transfers row exists for its quarter,
                // and no pack is saved.
                Assert.Contains("не указаны данные о перечислениях", Assert.Throws<Exception>(() => FormatePacks(viewModel)).Message);
                Assert.Empty(new PackDB().GetAllPacks());

                // the pack of type К needs no transfers
                viewModel.Packs.RemoveAt(0);
                // Taking number 2 after the preview makes the К pack's number clash, so forming
                // throws until the pack is renumbered to 3.
                db.Execute("insert into tblPU6Pack (PU6PackId, PackNum) values (2, 2);");
                Assert.Throws<Exception>(() => FormatePacks(viewModel));
                viewModel.Packs[0].NumberPack = 3;
                FormatePacks(viewModel);
                // Only form 3 is packed, and forms 1 and 2 stay operative.
                Assert.Equal(new long[] { 1, 2 }, new PU6DB().GetUnpackPU6Forms().Select(f => f.PU6Id));
            }
        }

        [Fact]
        public void TransfersAreAddedEditedAndDeletedOncePerYearAndQuarter()
        {
            using (var db = new TestDatabase())
            {
                var asurPaidDB = new ASURPaidDB();
                // Year and quarter are strings in ASURPaid.
                Assert.True(asurPaidDB.AddASURPaidRecord(new ASURPaid { Year = "2024", Quarter = "1", PayedYear = 10, Month1 = 20, Month2 = 30, Month3 = 40, EditDate = DateTime.Today }));
                var added = Assert.Single(asurPaidDB.GetTransfers());
                // A second record for the same year and quarter throws
                // DuplicatedASURPaidException.
                Assert.Throws<DuplicatedASURPaidException>(() => asurPaidDB.AddASURPaidRecord(new ASURPaid { Year = "2024", Quarter = "1" }));

                // Passing an existing Id turns the add into an edit. The record moves to quarter
                // 2, so quarter 1 has no record left.
                Assert.True(asurPaidDB.AddASURPaidRecord(new ASURPaid { Id = added.Id, Year = "2024", Quarter = "2", PayedYear = 1, Month1 = 2, Month2 = 3, Month3 = 4 }));
                Assert.Null(asurPaidDB.GetASURPaidRecordByYearQuarter(2024, 1));
                Assert.Equal(3m, asurPaidDB.GetASURPaidRecordByYearQuarter(2024, 2).Month2);

                asurPaidDB.DeleteASURPaidRecord(added.Id);
                Assert.Empty(asurPaidDB.GetTransfers());
            }
        }

        [Fact]
        public void ArchivedPackIsUnloadedAgainAndPrintedWithItsForms()
        {
            using (var db = new TestDatabase())
            {
                InsertForms(db);
                var formed = FormatePacks(PreviewPacks(1))[0];

                var packDB = new PackDB();
                var pack = packDB.GetPack(formed.PU6PackId);
                packDB.FillPackWithInnerObjects(pack);
                // The pack reloaded with its inner objects must yield the same text as at forming,
                // so an archived pack can be unloaded again.
                Assert.Equal(PU6PackConverter.PU6PackToText(formed), PU6PackConverter.PU6PackToText(pack));
                var html = new PU6PackRenderer().Render(pack);
                Assert.True(new[] { "Номер пачки 1", "ООО РОМАШКА", "ИВАНОВ", "ПЕТРОВ" }.All(html.Contains));
            }
        }

        [Fact]
        public void DeletingAPackRemovesItsForms()
        {
            using (var db = new TestDatabase())
            {
                InsertForms(db);
                var packs = FormatePacks(PreviewPacks(1));

                // RemovePack deletes the pack and its forms together with their periods and
                // contributions. The count below sums all three tables for forms 1 and 2 and must
                // be 0.
                Assert.True(new PackDB().RemovePack(packs[0].PU6PackId));
                Assert.Null(new PackDB().GetPack(packs[0].PU6PackId));
                // ExecuteScalar returns the SQLite count as a long, hence 0L.
                Assert.Equal(0L, BaseDB.ExecuteScalar(@"select (select count(*) from tblPU6 where PU6Id < 3)
                    + (select count(*) from tblPU6ActivityPeriod where PU6Id < 3) + (select count(*) from tblPU6Contribution where PU6Id < 3)"));
                // The К pack is untouched and still holds form 3.
                Assert.Equal(3, Assert.Single(new PU6DB().GetPU6Forms(packs[1].PU6PackId)).PU6Id);
            }
        }
    }
}
