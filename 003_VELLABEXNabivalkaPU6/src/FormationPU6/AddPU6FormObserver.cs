/*
 * Keeps the dependent lists of the PU-6 entry form up to date. The constructor subscribes to the
 * view model's PropertyChanged event. Each handled property refreshes the next step of the chain:
 * professions, then special marks, activity type codes, tariffs, and finally actual periods and
 * charges. Each refresh rebuilds its list from the view model's database interfaces, or leaves it
 * empty when an earlier selection is missing. It then clears the selection that depends on it and
 * the entered activity periods.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Model;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    /// <summary>
    /// Следит за вводом формы и обновляет зависимые списки по цепочке справочников:
    /// период, тип формы или заключение - профессии; профессия - особые показатели;
    /// особые показатели - коды видов деятельности; код - тарифы; тариф - актуальные периоды и начисления.
    /// Выбор ниже по цепочке при этом сбрасывается.
    /// </summary>
    public class AddPU6FormObserver
    {
        private readonly EditPU6ViewModel viewModel;

        /// <summary>
        /// Конструктор: подписка на изменения модели
        /// </summary>
        public AddPU6FormObserver(EditPU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Properties are matched by name as strings, so renaming a view model property
            // silently stops its refresh.
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Properties not listed here are ignored.
            switch (e.PropertyName)
            {
                case "Year":
                case "Quarter":
                case "PU6Type":
                case "IsFormByConclusion":
                    RefreshProfessions();
                    break;
                case "Profession":
                    RefreshSpecialMarks();
                    break;
                case "SpecialMark":
                    RefreshActivityTypeCodes();
                    break;
                case "ActivityTypeCode":
                    RefreshTariffs();
                    break;
                case "Tariff":
                    RefreshActualPeriods();
                    break;
            }
        }

        /// <summary>
        /// Профессии за отчетный период по принятым перечням; по заключению профессия выбирается отдельно
        /// </summary>
        private void RefreshProfessions()
        {
            List<PU6ProfessionModel> professions = new List<PU6ProfessionModel>();
            // The period counts as set only with a positive year and quarter and a chosen form
            // type; otherwise the profession list stays empty.
            bool isPeriodSet = viewModel.Year > 0 && viewModel.Quarter > 0 && viewModel.PU6Type != PU6Type.None;
            // In conclusion mode this list is left empty on purpose; RefreshSpecialMarks adds the
            // profession chosen for the conclusion.
            if (isPeriodSet && !viewModel.IsConclusionEnabled)
            {
                switch (viewModel.PU6Type)
                {
                    case PU6Type.Initial:
                    case PU6Type.Correction:
                    case PU6Type.PensionAssignment:
                        // Initial, correction and pension assignment forms get the professions
                        // valid within the quarter dates; every other form type uses the rejection
                        // list, which takes no period.
                        professions = viewModel.ProfessionCodeDB.GetActualProfession(viewModel.StartQuarterDateTime, viewModel.EndQuarterDateTime);
                        break;
                    default:
                        professions = viewModel.ProfessionCodeDB.GetActualProfessionForRejectionForm();
                        break;
                }
            }
            viewModel.RefreshProfessionsDataSource(professions);
            viewModel.HintProfessions.Clear();
            foreach (ProfessionViewModel professionViewModel in viewModel.ProfessionCodeDataSource)
            {
                viewModel.HintProfessions.Add(professionViewModel.ToString());
            }
            // Resetting the profession clears everything chosen below it in the chain.
            viewModel.Profession = null;
            // The message appears only when a query actually ran and returned nothing; an unset
            // period or conclusion mode produces no message.
            if (isPeriodSet && !viewModel.IsConclusionEnabled && professions.Count == 0)
            {
                viewModel.RaiseViewModelInfo("Profession", "В принятых перечнях нет профессий за выбранный период.");
            }
        }

        /// <summary>
        /// Особые показатели выбранной профессии; записи о стаже прежней профессии удаляются
        /// </summary>
        private void RefreshSpecialMarks()
        {
            PU6ProfessionModel profession = viewModel.Profession;
            List<PU6SpecialMarkModel> specialMarks = new List<PU6SpecialMarkModel>();
            if (profession != null)
            {
                if (viewModel.IsConclusionEnabled)
                {
                    // профессия по заключению выбрана в отдельном окне: в списке только она
                    if (viewModel.ProfessionCodeDataSource.Count == 0)
                    {
                        // The profession is added only when the list is empty, so running this
                        // refresh again does not add it twice.
                        viewModel.AddProfessions(new List<PU6ProfessionModel> { profession });
                    }
                    // The form-type branches below mirror RefreshProfessions, so the marks match
                    // the list the profession was chosen from.
                    specialMarks = viewModel.SpecialMarkDB.GetConclusionSpecialMarks(profession, viewModel.Year, viewModel.Quarter);
                }
                else if (viewModel.PU6Type == PU6Type.Initial || viewModel.PU6Type == PU6Type.Correction || viewModel.PU6Type == PU6Type.PensionAssignment)
                {
                    specialMarks = viewModel.SpecialMarkDB.GetActualSpecialMark(viewModel.StartQuarterDateTime, viewModel.EndQuarterDateTime, profession);
                }
                else
                {
                    specialMarks = viewModel.SpecialMarkDB.GetActualSpecialMarkForRejectionForm(profession);
                }
            }
            viewModel.RefreshSpecialMarkDataSource(specialMarks);
            viewModel.HintSpecialMarkCodes.Clear();
            foreach (SpecialMarkViewModel specialMarkViewModel in viewModel.SpecialMarkDataSource)
            {
                viewModel.HintSpecialMarkCodes.Add(specialMarkViewModel.SpecialMark.GetToolTipText());
            }
            viewModel.SpecialMark = null;
            // очистка записей о стаже обновляет и доступность полей формы
            viewModel.ActivityPeriods.Clear();
        }

        /// <summary>
        /// Коды видов деятельности с тарифами для выбранных профессии и особых показателей
        /// </summary>
        private void RefreshActivityTypeCodes()
        {
            PU6ProfessionModel profession = viewModel.Profession;
            PU6SpecialMarkModel specialMark = viewModel.SpecialMark;
            List<ActivityTypeCode_Tariff> codes = new List<ActivityTypeCode_Tariff>();
            // Both selections are needed; otherwise the empty list clears the codes.
            if (profession != null && specialMark != null)
            {
                if (viewModel.IsConclusionEnabled)
                {
                    codes = viewModel.ActivityTypeCodeDB.GetConclusionActivityTypeCodes(profession, specialMark, viewModel.Year, viewModel.Quarter);
                }
                else if (viewModel.PU6Type == PU6Type.Initial || viewModel.PU6Type == PU6Type.Correction || viewModel.PU6Type == PU6Type.PensionAssignment)
                {
                    codes = viewModel.ActivityTypeCodeDB.GetActivityTypeCodes(viewModel.StartQuarterDateTime, viewModel.EndQuarterDateTime, profession, specialMark);
                }
                else
                {
                    codes = viewModel.ActivityTypeCodeDB.GetActivityTypeCodesForRejectionForm(profession, specialMark);
                }
            }
            // The list is refilled in place before the data source is rebuilt from it; rebuilding
            // first would show the old codes.
            viewModel.ActivityTypeCodes_Tariffs.Clear();
            viewModel.ActivityTypeCodes_Tariffs.AddRange(codes);
            viewModel.RefreshActivityTypeCodesDataSource();
            viewModel.ActivityTypeCode = null;
            // Activity periods entered for the previous code are discarded, as in the other
            // refresh steps.
            viewModel.ActivityPeriods.Clear();
        }

        /// <summary>
        /// Тарифы выбранного кода и коды, допустимые в записях о стаже
        /// </summary>
        private void RefreshTariffs()
        {
            // Tariffs come from the code already selected in the view model, so this refresh takes
            // no query arguments here.
            viewModel.RefreshTariffsDataSource();
            viewModel.FillChoosedActivityTypeCodes();
            viewModel.Tariff = null;
            viewModel.ActivityPeriods.Clear();
        }

        /// <summary>
        /// Актуальные периоды профессии по перечням для проверки записей о стаже; пересчет начислений по тарифу
        /// </summary>
        private void RefreshActualPeriods()
        {
            // actualPeriods stays null unless all four selections are present, and that null value
            // is what the view model receives.
            List<Period> actualPeriods = null;
            if (viewModel.Profession != null && viewModel.SpecialMark != null && viewModel.ActivityTypeCode != null && viewModel.Tariff != null)
            {
                ProfessionDTO professionDTO = viewModel.Profession.Profession;
                PU6SpecialMarkModel specialMark = viewModel.SpecialMark;
                // A missing first or second special mark is passed as BaseDTO.String_NullValue in
                // place of its code.
                List<Period> periods = new PeriodDB().GetPeriods(viewModel.ActivityTypeCode, viewModel.Tariff.Tariff, professionDTO.OKRBCode,
                    professionDTO.IsOKRBProfession, professionDTO.Subcode,
                    specialMark.SpecialMark1 == null ? BaseDTO.String_NullValue : specialMark.SpecialMark1.SpecialMarkCode,
                    specialMark.SpecialMark2 == null ? BaseDTO.String_NullValue : specialMark.SpecialMark2.SpecialMarkCode,
                    professionDTO.ComplexDoctorCode, professionDTO.ProfessionDetailCode, professionDTO.ProfessionDetailTypeCode);
                // The periods read for these selections go through PeriodsCombiner.Combine, and
                // the result is stored as a list.
                actualPeriods = PeriodsCombiner.Combine(periods).ToList();
            }
            viewModel.ActualPeriods = actualPeriods;
            // Charges are recalculated and the activities validated even when actualPeriods is
            // null, so clearing the tariff also refreshes both.
            viewModel.UpdateCharges();
            viewModel.ValidateActivities();
        }
    }
}
