/*
 * Tests of the service screens: payer data, program settings, the last-quarter summary, average
 * salaries and version display. Each test works on a fresh database, and most read values back
 * through a new view model or DB object, so a pass shows the data went through the database and
 * was not only kept in memory.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.FormationPU6;
using VELLABEX.Nabivalka.PU6.ViewModel;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class ServiceTests
    {
        [Fact]
        public void PayerIsSavedReadBackAndChangedOnlyAfterConfirmationClearingPacks()
        {
            using (var db = new TestDatabase())
            {
                // The lower-case company name is stored upper-cased, as the read-back below shows.
                var payer = new PayerDataViewModel { PayerId = "190000001", UNP = "100000001", PayerName = "ООО ромашка",
                    GosRegDate = new DateTime(2010, 5, 4), IsCheckRegAndLiqDates = true };
                Assert.True(payer.SaveEnabled);
                Assert.True(payer.SavePayer());

                // A fresh model loads the saved payer on construction, with no explicit load call.
                var read = new PayerDataViewModel();
                Assert.Equal(new[] { "190000001", "100000001", "ООО РОМАШКА" }, new[] { read.PayerId, read.UNP, read.PayerName });
                Assert.Equal(new DateTime(2010, 5, 4), read.GosRegDate);
                Assert.True(read.IsCheckRegAndLiqDates);

                // Form 1 sits in pack 7 and form 2 in no pack; these show what a payer ID change
                // removes.
                db.Execute("insert into tblPU6Pack (PU6PackId, PackNum) values (7, 7); insert into tblPU6 (PU6Id, PU6PackId) values (1, 7), (2, NULL);");
                read.PayerId = "190000002";
                // Changing the payer ID raises NewPayerIdSaving; setting Continue to false cancels
                // the save, so SavePayer returns false and the old ID stays in the database.
                read.NewPayerIdSaving += (s, a) => a.Continue = false;
                Assert.False(read.SavePayer());
                Assert.Equal(190000001, new PayerDB().GetPayer().PayerId);

                var changed = new PayerDataViewModel { PayerId = "190000002" };
                int oldId = 0;
                // The event argument carries the ID being replaced.
                changed.NewPayerIdSaving += (s, a) => oldId = a.OldPayerId;
                Assert.True(changed.SavePayer());
                Assert.Equal(190000001, oldId);
                Assert.Equal(190000002, new PayerDB().GetPayer().PayerId);
                // After a confirmed change every pack is gone, and the PU6Id sum of 2 (not 1 + 2 =
                // 3) shows form 1, which was in a pack, was deleted while the unpacked form 2
                // survived.
                Assert.Empty(new PackDB().GetAllPackIds());
                Assert.Equal(2L, BaseDB.ExecuteScalar("select sum(PU6Id) from tblPU6"));
            }
        }

        [Fact]
        public void PayerDatesGiveStateAndCheckFlagAndBadDataBlocksSaving()
        {
            using (new TestDatabase())
            {
                var payer = new PayerDataViewModel { PayerId = "190000001", UNP = "100000001", PayerName = "ОАО ЛУЧ",
                    LiqSolutionDate = new DateTime(2025, 2, 3) };
                Assert.True(payer.SavePayer());
                VELLABEXPayerDTO saved = new PayerDB().GetPayer();
                Assert.True(saved.IsLiquidated);
                Assert.False(saved.IsCheckRegAndLiqDates);
                Assert.True(BaseDTO.IsNullValue(saved.GosRegDate));

                // Clearing the liquidation date changes the stored state code to 1 and stores the
                // date as null.
                payer.LiqSolutionDate = BaseDTO.DateTime_NullValue;
                Assert.True(payer.SavePayer());
                saved = new PayerDB().GetPayer();
                Assert.Equal(1, saved.PayerStateCode);
                Assert.True(BaseDTO.IsNullValue(saved.LiqSolutionDate));

                // Rejected names: empty, containing a semicolon, starting with a space, holding a
                // double space, or a hyphen followed by a space.
                foreach (var bad in new[] { "", "ОАО;ЛУЧ", " ОАО ЛУЧ", "ОАО  ЛУЧ", "ОАО- ЛУЧ" })
                {
                    payer.PayerName = bad;
                    Assert.False(payer.SaveEnabled, bad);
                    Assert.NotEmpty(payer["PayerName"]);
                }
                // A hyphen followed by a digit is allowed.
                payer.PayerName = "ОАО ЛУЧ-2";
                Assert.True(payer.SaveEnabled);
                // Eight digits are one too few for a payer ID.
                payer.PayerId = "19000000";
                Assert.False(payer.SaveEnabled);
                payer.PayerId = "190000001";
                // A letter in the UNP blocks saving and gives an error text for that field.
                payer.UNP = "10000000A";
                Assert.False(payer.SaveEnabled);
                Assert.NotEmpty(payer["UNP"]);
            }
        }

        [Fact]
        public void SettingsAreSavedReadBackAndGiveANewFormItsDefaults()
        {
            using (new TestDatabase())
            {
                var settingsDB = new PU6SettingsDB();
                Assert.True(settingsDB.Save(new PU6ParamsDTO { ChiefFIO = "Иванов И.И.", Phone = "80171234567",
                    DefaultYear = 2025, DefaultQuarter = 3, DefaultPU6Type = PU6Type.Correction }));

                PU6ParamsDTO settings = settingsDB.GetSettings();
                Assert.Equal("Иванов И.И. 80171234567", settings.ChiefFIO + " " + settings.Phone);
                // An Add manager builds a new form model from the saved settings; its private
                // viewModel field is read by reflection because the test needs its defaults.
                var manager = new FormationPU6FormManager(ChangeType.Add, null);
                var newForm = (EditPU6ViewModel)typeof(FormationPU6FormManager)
                    .GetField("viewModel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(manager);
                Assert.Equal(new[] { 2025, 3 }, new[] { newForm.Year, newForm.Quarter });
                Assert.Equal(PU6Type.Correction, newForm.PU6Type);

                // Saving an empty settings object clears every value: text becomes null, the year
                // the null value, and the form type None.
                Assert.True(settingsDB.Save(new PU6ParamsDTO()));
                settings = settingsDB.GetSettings();
                Assert.Null(settings.ChiefFIO);
                Assert.True(BaseDTO.IsNullValue(settings.DefaultYear));
                Assert.Equal(PU6Type.None, settings.DefaultPU6Type);
            }
        }

        [Fact]
        public void LastQuarterSummarySumsTheOperativeFormsOfTheLastQuarterAndFiltersByTariff()
        {
            using (var db = new TestDatabase())
            {
                // Forms 1 and 2 are unpacked in 2025 Q3, form 3 is in Q2, and form 4 is in Q4 but
                // inside pack 7.
                db.Execute(@"insert into tblPU6 (PU6Id, PU6PackId, Year, Quarter, Tariff, PaymentSum, ContributionSum, Contribution) values
                    (1, NULL, 2025, 3, 9.0, 1000.25, 90.02, 90.02), (2, NULL, 2025, 3, 6.0, 500.25, 30.01, 0),
                    (3, NULL, 2025, 2, 9.0, 700, 63, 63), (4, 7, 2025, 4, 9.0, 800, 72, 72);");

                // The summary takes 2025 Q3 and ignores packed form 4, even though it is in a
                // later quarter. Sums: 1000,25 + 500,25 = 1500,50, 90,02 + 30,01 = 120,03, and
                // 90,02 + 0 = 90,02.
                var summary = new LastQuarterInfoViewModel();
                Assert.Equal(new[] { "2025", "3", "2", "1500,50", "120,03", "90,02" },
                    new[] { summary.Year, summary.Quarter, summary.FormsCount, summary.PaymentSum, summary.ContributionSum, summary.Contribution });

                // With the 6.0 tariff filter only form 2 remains; the tariff is shown with one
                // decimal as 6,0.
                summary.FilterTariff = 6.0m;
                summary.Calculate();
                Assert.Equal(new[] { "6,0", "1", "500,25" }, new[] { summary.Tariff, summary.FormsCount, summary.PaymentSum });
            }
        }

        [Fact]
        public void AverageSalaryIsSavedByYearAndReadBack()
        {
            using (new TestDatabase())
            {
                var salaryDB = new AverageSalaryDB();
                salaryDB.SaveAverageSalary(2024, new List<AverageSalaryDTO> { new AverageSalaryDTO { Month = 1, Value = 1500.5m } });
                salaryDB.SaveAverageSalary(2025, new List<AverageSalaryDTO> { new AverageSalaryDTO { Month = 1, Value = 1700m } });
                // A second save for 2024 replaces that year's months, so January 2024 is gone and
                // only March remains.
                salaryDB.SaveAverageSalary(2024, new List<AverageSalaryDTO> { new AverageSalaryDTO { Month = 3, Value = 1800.75m } });

                AverageSalaryDTO salary = Assert.Single(salaryDB.GetAverageSalaries(2024));
                Assert.Equal(new object[] { 2024, 3, 1800.75m }, new object[] { salary.Year, salary.Month, salary.Value });
                Assert.Equal(new[] { 2024, 2025 }, salaryDB.GetMinAndMaxYear());
                Assert.Equal(1700m, salaryDB.GetAverageSalary(2025, 1));
                // A month with no stored salary gives long.MaxValue rather than an error.
                Assert.Equal(long.MaxValue, salaryDB.GetAverageSalary(2024, 1));
            }
        }

        [Fact]
        public void VersionsAreReadFromTheDatabase()
        {
            using (var db = new TestDatabase())
            {
                db.Execute("update tblPU6Param set softwareVersion = '6.5.0', dictionariesVersion = 3");
                var version = new PU6Version();
                // The code version 6.4.1 is not touched by the update; only the database and
                // dictionaries versions come from tblPU6Param.
                Assert.Equal(new[] { "6.4.1", "6.5.0", "3" }, new[] { version.CodeVersion, version.DbVersion, version.DictionariesVersion });
            }
        }
    }
}
