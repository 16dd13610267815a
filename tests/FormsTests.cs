/*
 * Drives the form view models the way the wizard does and checks what PU6DB saves and reads back.
 * CreateDatabase seeds one payer, an accepted report with a single row and one person, so each
 * first-step data source offers exactly one choice. FillNewForm fills that step with two
 * third-quarter periods, FillCharges enters the monthly payments, and CheckAsOnSave runs the
 * save-time validator over the resulting DTO. The tests cover adding, reopening, read-only
 * display, deletion and the first-step error messages.
 */
using System;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.BLL.ValidationRule.ValidationRuleSet;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.FormationPU6;
using VELLABEX.Nabivalka.PU6.ViewModel;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class FormsTests
    {
        /// <summary>
        /// A payer, an accepted report with one row (welder, special mark 1/1/2, СП1 at 9 %) and a person
        /// </summary>
        private static TestDatabase CreateDatabase()
        {
            // The caller owns and disposes the returned database, which is why every test wraps
            // CreateDatabase in using.
            var db = new TestDatabase();
            // The report row's validity covers the whole quarter used below. One test later
            // shortens its end date so that the periods fall outside it.
            db.Execute(@"insert into tblPayer (payerId, unp, cShortName, FSZNREGDATE, CREGDATE, DONOTCHECKREGANDLIQDATES, CPAYERSTATECODE, isConclusion)
                  values (100200300, 190000001, 'ООО ТЕСТ', '2010-01-01 00:00:00', '2010-01-01 00:00:00', 0, 1, 0);
                insert into tblVELLABEXReport (vellabexReportId, payerId, startDate, vellabexReportNum) values (1, 100200300, '2020-01-01 00:00:00', 1);
                insert into tblVELLABEXReply (vellabexReplyId, vellabexReportId, vellabexStatus, payerId) values (1, 1, 5, 100200300);
                insert into tblVELLABEXReportAddition (vellabexReportId, importDate) values (1, '2020-02-01 00:00:00');
                insert into tblVELLABEXReportRow (vellabexReportRowId, orderNum, okrbCode, specialMark, activityTypeCode, tariff,
                  vellabexProfessionId, vellabexReportId, vellabexProfessionName, payerId, subCode, beginDate, endDate, rowType, isOKRBProfession)
                  values (1, 1, 7212, '1/1/2/-/-/-/-', 'СП1', 9.0, 1, 1, 'Электрогазосварщик, занятый на резке и ручной сварке',
                  100200300, 1, '2020-01-01 00:00:00', '2030-12-31 00:00:00', 'NEW', 0);
                insert into tblPU6Person (EnsuranceNum, LName, FName, MName) values ('3010190A001PB1', 'ИВАНОВ', 'ИВАН', 'ИВАНОВИЧ');");
            return db;
        }

        /// <summary>
        /// The first step as the wizard fills it for a new form (manager defaults, then the user's choices)
        /// </summary>
        private static EditPU6ViewModel FillNewForm()
        {
            var viewModel = new EditPU6ViewModel();
            // The observer is created before any property is set, as in the wizard, so it sees
            // every change made below.
            new AddPU6FormObserver(viewModel);
            viewModel.FillDate = new DateTime(2025, 10, 5);
            viewModel.Year = 2025;
            viewModel.Quarter = 3;
            viewModel.PU6Type = PU6Type.Initial;
            viewModel.Phone = "80171234567";
            viewModel.EnsuranceNumber = "3010190A001PB1";
            // Each data source must hold exactly one entry, taken from the single report row;
            // Assert.Single fails if the seed offers more.
            viewModel.Profession = Assert.Single(viewModel.ProfessionCodeDataSource).Profession;
            viewModel.SpecialMark = Assert.Single(viewModel.SpecialMarkDataSource).SpecialMark;
            viewModel.ActivityTypeCode = Assert.Single(viewModel.ActivityTypeCodeDataSource).ActivityTypeCode;
            viewModel.Tariff = Assert.Single(viewModel.TariffDataSource).Tariff;
            // The two periods leave a gap between them. The error test later stretches the first
            // period into the second to cause an overlap.
            viewModel.AddActivityPeriod();
            viewModel.ActivityPeriods[0].DateFrom = new DateTime(2025, 7, 1);
            viewModel.ActivityPeriods[0].DateTo = new DateTime(2025, 8, 15);
            viewModel.AddActivityPeriod();
            viewModel.ActivityPeriods[1].DateFrom = new DateTime(2025, 8, 20);
            viewModel.ActivityPeriods[1].DateTo = new DateTime(2025, 9, 30);
            return viewModel;
        }

        /// <summary>
        /// The second step: the months of the periods, their payments and the total paid
        /// </summary>
        private static void FillCharges(EditPU6ViewModel viewModel, decimal payment)
        {
            // The status update and the zeroing come before the payments, as in the second step.
            // Charges is indexed from zero, so month m sits at m - 1.
            viewModel.UpdateStatusCharges();
            viewModel.SetZeroContributionInCharges();
            for (int month = 7; month <= 9; month++)
            {
                viewModel.Charges[month - 1].PaymentSum = payment;
            }
            // The paid total is set to the computed ContributionSum, so the save check finds no
            // difference between the two.
            viewModel.Contribution = viewModel.ContributionSum;
        }

        /// <summary>
        /// The check on saving, with the context the manager builds
        /// </summary>
        private static PU6ValidatorNabivalka CheckAsOnSave(PU6DTO dto)
        {
            // int.MinValue is the blank int, as BaseDTOTests shows, so no specific payer id is
            // passed.
            dto.Payer = new PayerDB().GetPayer(int.MinValue);
            var context = new PU6ValidationContextBase(new PU6DB(), new SpecialMarkDB(), new ActivityTypeCodeDB(), new ProfessionDB(),
                new ProfessionDetailDB(), new VELLABEXRowDB(), new AverageSalaryDB(), new PersonDB(), new Version(3, 0), new RecontrolExclusionsDb());
            // Whether registration and liquidation dates are checked follows the payer's
            // IsCheckRegAndLiqDates flag.
            var validator = new PU6ValidatorNabivalka(context, new RuleSetNabivalka(dto.Payer.IsCheckRegAndLiqDates));
            validator.Check(dto);
            return validator;
        }

        [Fact]
        public void FormAddedThroughTheWizardModelIsSavedWithItsPeriodsAndContributions()
        {
            using (CreateDatabase())
            {
                var viewModel = FillNewForm();
                Assert.Equal("ИВАНОВ", viewModel.LastName);
                Assert.True(viewModel.CheckPosibilityGoToChargeStep(), viewModel.GetAllErrors());
                FillCharges(viewModel, 1000.50m);
                // At 9 %, each month of 1000.50 gives 90.045, which rounds to 90.05; three months
                // give 270.15.
                Assert.Equal(270.15m, viewModel.ContributionSum);
                var validator = CheckAsOnSave(viewModel.GetDTO());
                // The validator must report no messages; on failure the joined message texts are
                // shown.
                Assert.True(validator.ErrorMessages.Count == 0, string.Join("\n", validator.ErrorMessages.Select(m => m.Text)));

                // GetDTO is called again for the save, and Save returns a DTO carrying the new
                // PU6Id.
                long id = new PU6DB().Save(viewModel.GetDTO()).PU6Id;
                var saved = new PU6DB().GetPU6Form(id);

                // The periods keep their order, and each gets the report row's code and sub-code
                // as "7212.1".
                Assert.Equal(new[] { new DateTime(2025, 7, 1), new DateTime(2025, 8, 20) }, saved.ActivityPeriods.Select(p => p.DateFrom));
                Assert.All(saved.ActivityPeriods, p => Assert.Equal("7212.1", p.ProfessionCodeText));
                Assert.Equal(new[] { 7, 8, 9 }, saved.Contributions.Select(c => c.Month).OrderBy(m => m));
                Assert.All(saved.Contributions, c => Assert.Equal(90.05m, c.ContributionSum));
                // Payments total 3 × 1000.50 = 3001.50. The pack id stays blank because a newly
                // saved form is operative.
                Assert.Equal(3001.50m, saved.PaymentSum);
                Assert.Equal(270.15m, saved.Contribution);
                Assert.Equal("1/1/2/-/-/-/-", saved.SpecialMark1);
                Assert.True(BaseDTO.IsNullValue(saved.PU6PackId));
            }
        }

        [Fact]
        public void EditedFormOpensWithItsValuesAndIsUpdatedInPlace()
        {
            using (CreateDatabase())
            {
                var added = FillNewForm();
                FillCharges(added, 1000m);
                long id = new PU6DB().Save(added.GetDTO()).PU6Id;

                // An existing form is opened through the constructor that takes a DTO, with the
                // observer attached afterwards. The special mark, activity code and tariff must
                // come back selected.
                var viewModel = new EditPU6ViewModel(new PU6DB().GetPU6Form(id));
                new AddPU6FormObserver(viewModel);
                Assert.Equal("1/1/2/-/-/-/-", viewModel.SpecialMark.SpecialMark1.SpecialMarkCode);
                Assert.Equal("СП1", viewModel.ActivityTypeCode);
                Assert.Equal(9m, viewModel.Tariff.Tariff);
                Assert.Equal(2, viewModel.ActivityPeriods.Count);
                Assert.True(viewModel.CheckPosibilityGoToChargeStep(), viewModel.GetAllErrors());
                FillCharges(viewModel, 2000m);
                // Saving a DTO with an existing PU6Id updates that form. One unpacked form
                // remains, its payments are 3 × 2000 = 6000, and it has three contribution rows,
                // not six.
                new PU6DB().Save(viewModel.GetDTO());

                var saved = Assert.Single(new PU6DB().GetUnpackedPU6Forms());
                Assert.Equal(id, saved.PU6Id);
                Assert.Equal(6000m, saved.PaymentSum);
                Assert.Equal(3, new PU6DB().GetPU6Form(id).Contributions.Count);
            }
        }

        [Fact]
        public void ReadOnlyModelShowsTheSavedForm()
        {
            using (CreateDatabase())
            {
                var added = FillNewForm();
                FillCharges(added, 1000m);
                long id = new PU6DB().Save(added.GetDTO()).PU6Id;

                var viewModel = new PU6ViewModel(new PU6DB().GetPU6Form(id));

                Assert.False(viewModel is EditPU6ViewModel);
                Assert.Equal("3010190A001PB1", viewModel.EnsuranceNumber);
                Assert.Equal(2, viewModel.ActivityPeriods.Count);
                // Index 8 is the ninth month. Index 12 holds the quarter totals: 3 × 1000 of
                // payments and 3 × 90 of contributions.
                Assert.Equal(1000m, viewModel.Charges[8].PaymentSum);
                Assert.Equal(3000m, viewModel.Charges[12].PaymentSum);
                Assert.Equal(270m, viewModel.Charges[12].ContributionSum);
                // The read-only model still returns a DTO that carries the saved id.
                Assert.Equal(id, viewModel.GetDTO().PU6Id);
            }
        }

        [Fact]
        public void SelectedFormsAreDeletedAndGetTheirFillDate()
        {
            using (CreateDatabase())
            {
                var pu6DB = new PU6DB();
                var added = FillNewForm();
                FillCharges(added, 1000m);
                long first = pu6DB.Save(added.GetDTO()).PU6Id;
                // Saving twice from the same new model creates two separate forms.
                long second = pu6DB.Save(added.GetDTO()).PU6Id;

                // UpdateFillDate takes the whole id list. The new date must still be on the form
                // that is not removed.
                pu6DB.UpdateFillDate(new[] { first, second }.ToList(), new DateTime(2025, 11, 1));
                // Remove returns true and also clears the form's activity periods and
                // contributions, as the checks below confirm.
                Assert.True(pu6DB.Remove(first));

                Assert.Null(pu6DB.GetPU6Form(first));
                Assert.Empty(new ActivityPeriodDB().GetActivityPeriods(new PU6DTO { PU6Id = first }));
                Assert.Empty(new ContributionDB().GetContributions(first));
                Assert.Equal(new DateTime(2025, 11, 1), Assert.Single(pu6DB.GetUnpackedPU6Forms()).FillDate);
            }
        }

        [Fact]
        public void FirstStepIsRefusedWithTheModelsMessages()
        {
            using (CreateDatabase())
            {
                var viewModel = FillNewForm();
                // Three faults are set up: the first period now ends after the second begins, an
                // empty third period is added, and the phone is too short. GetAllErrors must
                // report all three at once.
                viewModel.ActivityPeriods[0].DateTo = new DateTime(2025, 8, 25);
                viewModel.AddActivityPeriod();
                viewModel.Phone = "12";

                Assert.False(viewModel.CheckPosibilityGoToChargeStep());
                string errors = viewModel.GetAllErrors();
                Assert.Contains("Окончание периода работы должно быть заполнено.", errors);
                Assert.Contains("Пересечение с другим периодом деятельности.", errors);
                Assert.Contains("Неверный формат номера телефона.", errors);

                // An insurance number missing from the person journal also blocks the step.
                viewModel.EnsuranceNumber = "3999999X999PB9";
                Assert.False(viewModel.CheckPosibilityGoToChargeStep());
                Assert.Contains("в журнале ЗЛ не найден", viewModel.GetAllErrors());

                // A period that begins in an earlier quarter is refused.
                viewModel.ActivityPeriods[1].DateFrom = new DateTime(2025, 3, 1);
                Assert.False(viewModel.CheckPosibilityGoToChargeStep());
                Assert.Contains("Период деятельности выходит за границы текущего квартала.", viewModel.GetAllErrors());
            }
        }

        [Fact]
        public void CheckOnSaveRejectsAPeriodOutsideTheReportRowAndConclusionListsRead()
        {
            using (var db = CreateDatabase())
            {
                var viewModel = FillNewForm();
                FillCharges(viewModel, 1000m);
                // Moving the report row's end into the middle of the quarter leaves both periods
                // reaching past it, so the save check reports errors.
                db.Execute("update tblVELLABEXReportRow set endDate = '2025-07-31 00:00:00'");

                Assert.NotEmpty(CheckAsOnSave(viewModel.GetDTO()).ErrorMessages);

                // The conclusion-form profession list for the quarter must contain the OKRB
                // profession 7212 exactly once. Exactly one conclusion special mark must be
                // offered for it.
                var okrbWelder = new Model.PU6ProfessionModel { Profession = new PU6ProfessionDB().GetProfessionsForConclusionForm(2025, 3).Single(p => p.IsOKRBProfession && p.OKRBCode == 7212) };
                Assert.Equal("2/3/1/-/-/-/-", Assert.Single(new PU6SpecialMarkDB().GetConclusionSpecialMarks(okrbWelder, 2025, 3)).SpecialMark1.SpecialMarkCode);
            }
        }
    }
}
