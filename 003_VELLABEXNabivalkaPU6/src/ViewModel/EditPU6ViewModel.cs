/*
 * Drives the edit form for one PU6 record: it holds per-field edit flags, checks the header
 * (insured person, phone, paid total) and the grid of work-period rows, and keeps the monthly
 * charge rows and the extra-indicator totals in step with that grid. The constructor that takes a
 * DTO loads the record and rebuilds the profession, special-mark, activity-code and tariff choice
 * lists from reference data for the form type and quarter. It then re-selects the loaded values by
 * comparing their fields. Once Initialize has subscribed to PropertyChanged and to the two list
 * events, edits flow through EditPU6ViewModel_PropertyChanged, ActivityPeriods_ListChanged and
 * Charges_ListChanged, which re-run validation and UpdateStateModel to open or lock fields in
 * cascade. Row errors are gathered in activityPeriodsDictError by the Validate methods and reach
 * the rows only when ShowErrorInActivityPeriods runs at the end of ValidateActivities, while
 * maskChargeEnabled records which months' charges may be edited.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class EditPU6ViewModel : PU6ViewModel
    {
        /// <summary>
        /// CheckPerson looks up only an insured number of exactly this length. A longer number gets
        /// an error, and a shorter one just blanks the name fields.
        /// </summary>
        private const int EnsuranceNumLength = 14;
        /// <summary>
        /// для данного справочника могут быть коды кратные данному
        /// при этом возможен вариант коды меньше заданого должны браться ещё и со всеми их расширениями
        /// </summary>
        private static readonly Dictionary<string, byte> dictionaryRuleForExtra2 = new Dictionary<string, byte>();
        /// <summary>
        /// Если присутствует код кратый данному либо значение не кратности 2
        /// </summary>
        private static readonly Dictionary<string, List<string>> dictionaryRuleForChooseActivity = new Dictionary<string, List<string>>();
        /// <summary>
        /// Совместные виды деятельности
        /// </summary>
        private static readonly Dictionary<string, List<string>> dictionaryCompatibleActivities = new Dictionary<string, List<string>>();

        //Данный словарь содержит описания ошибок в ActivityPeriods
        //Отображение идёт в методе ShowErrorInActivityPeriods
        private readonly Dictionary<ActivityPeriodViewModel, Dictionary<string, string>> activityPeriodsDictError = new Dictionary<ActivityPeriodViewModel, Dictionary<string, string>>();
        /// <summary>
        /// Copy of the last month mask built by GetMaskChargesEnabled, kept so Charges_ListChanged
        /// can tell whether an edited charge row belongs to an enabled month without rebuilding the
        /// mask. It stays all zero until GetMaskChargesEnabled first runs, so before that no charge
        /// edit is treated as an enabled month.
        /// </summary>
        private readonly byte[] maskChargeEnabled = new byte[13];
        /// <summary>
        /// Activity-type codes for which AddActivityPeriod starts a new row with Extra1 and Extra2
        /// set to 0 instead of leaving them empty. Membership is an exact string match against the
        /// form-level ActivityTypeCode.
        /// </summary>
        private static readonly List<string> listActivityTypeCodeWithFillExtraToZero = new List<string>();

        /// <summary>
        /// Возможность сохранить запись
        /// </summary>
        private bool saveEnabled;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool quarterAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool yearAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool typeFormAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool fillDateAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool ensuranceNumberAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool lastNameAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool firstNameAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool middleNameAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool professionCodeAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool specialMarkAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool activityTypeCodeAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool tariffAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool activityPeriodAccess;
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        private bool contributionAccess;
        /// <summary>
        /// Возможность редактирования 
        /// </summary>
        private bool extra21Access = true;
        /// <summary>
        /// Возможность редактирования 
        /// </summary>
        private bool extra22Access = true;
        /// <summary>
        /// Данное поле выставляется, если
        /// введённый энс,ф,и,о есть в таблице ЗЛ
        /// </summary>
        private bool isRightPerson;
        /// <summary>
        /// Список подсказок профессий
        /// </summary>
        private List<string> hintProfessions = new List<string>();
        /// <summary>
        /// Список подсказок специльных отметок
        /// </summary>
        private List<string> hintSpecialMarkCodes = new List<string>();

        /// <summary>
        /// Replaces the empty dictionaries created at declaration with those exposed by
        /// ActivityTypeCodes, so every instance and the static helpers GetExtra2Type and
        /// GetCompatibleActivityTypeCodes read the same rule tables.
        /// </summary>
        static EditPU6ViewModel()
        {
            dictionaryRuleForExtra2 = ActivityTypeCodes.DictionaryRuleForExtra2;
            dictionaryRuleForChooseActivity = ActivityTypeCodes.DictionaryRuleForChooseActivity;
            dictionaryCompatibleActivities = ActivityTypeCodes.DictionaryCompatibleActivities;

            // The list is filled once per process here. Adding a code makes new rows of that
            // activity type start with zero extras for every form type except rejection and the
            // three debt types.
            listActivityTypeCodeWithFillExtraToZero.Add("ЛЕТСОСТ144");
            listActivityTypeCodeWithFillExtraToZero.Add("ЛЕТСОСТ240");
            listActivityTypeCodeWithFillExtraToZero.Add("БОРТОПЕР20");
            listActivityTypeCodeWithFillExtraToZero.Add("БОРТОПЕР12");
            listActivityTypeCodeWithFillExtraToZero.Add("ВОДОЛАЗ");
            listActivityTypeCodeWithFillExtraToZero.Add("БОРТПРОВ");
            listActivityTypeCodeWithFillExtraToZero.Add("ИНСПЕКТИР");
        }

        /// <summary>
        /// Возможность сохранить запись
        /// </summary>
        public bool SaveEnabled
        {
            get { return saveEnabled; }
            set
            {
                // Notification is raised only when the value really changes, so repeated
                // assignments of the same flag do not refresh bindings. The other access
                // properties below follow the same pattern.
                if (SaveEnabled != value)
                {
                    saveEnabled = value;
                    NotifyPropertyChanged("SaveEnabled");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool QuarterAccess
        {
            get { return quarterAccess; }
            set
            {
                if (QuarterAccess != value)
                {
                    quarterAccess = value;
                    NotifyPropertyChanged("QuarterAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool YearAccess
        {
            get { return yearAccess; }
            set
            {
                if (YearAccess != value)
                {
                    yearAccess = value;
                    NotifyPropertyChanged("YearAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool TypeFormAccess
        {
            get { return typeFormAccess; }
            set
            {
                if (TypeFormAccess != value)
                {
                    typeFormAccess = value;
                    NotifyPropertyChanged("TypeFormAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool FillDateAccess
        {
            get { return fillDateAccess; }
            set
            {
                if (FillDateAccess != value)
                {
                    fillDateAccess = value;
                    NotifyPropertyChanged("FillDateAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool EnsuranceNumberAccess
        {
            get { return ensuranceNumberAccess; }
            set
            {
                if (EnsuranceNumberAccess != value)
                {
                    ensuranceNumberAccess = value;
                    NotifyPropertyChanged("EnsuranceNumberAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool LastNameAccess
        {
            get { return lastNameAccess; }
            set
            {
                if (LastNameAccess != value)
                {
                    lastNameAccess = value;
                    NotifyPropertyChanged("LastNameAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool FirstNameAccess
        {
            get { return firstNameAccess; }
            set
            {
                if (FirstNameAccess != value)
                {
                    firstNameAccess = value;
                    NotifyPropertyChanged("FirstNameAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool MiddleNameAccess
        {
            get { return middleNameAccess; }
            set
            {
                if (MiddleNameAccess != value)
                {
                    middleNameAccess = value;
                    NotifyPropertyChanged("MiddleNameAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool ProfessionCodeAccess
        {
            get { return professionCodeAccess; }
            set
            {
                if (ProfessionCodeAccess != value)
                {
                    professionCodeAccess = value;
                    NotifyPropertyChanged("ProfessionCodeAccess");
                    // Locking the profession cascades to the dependent fields: special mark,
                    // activity type and periods are locked too. Tariff is not touched here, so
                    // UpdateStateModel is what locks it.
                    if (!ProfessionCodeAccess)
                    {
                        SpecialMarkAccess = false;
                        ActivityTypeCodeAccess = false;
                        ActivityPeriodAccess = false;
                    }
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool SpecialMarkAccess
        {
            get { return specialMarkAccess; }
            set
            {
                if (SpecialMarkAccess != value)
                {
                    specialMarkAccess = value;
                    NotifyPropertyChanged("SpecialMarkAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool ActivityTypeCodeAccess
        {
            get { return activityTypeCodeAccess; }
            set
            {
                if (ActivityTypeCodeAccess != value)
                {
                    activityTypeCodeAccess = value;
                    NotifyPropertyChanged("ActivityTypeCodeAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool TariffAccess
        {
            get { return tariffAccess; }
            set
            {
                if (TariffAccess != value)
                {
                    tariffAccess = value;
                    NotifyPropertyChanged("TariffAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool ActivityPeriodAccess
        {
            get
            {
                return activityPeriodAccess;
            }
            set
            {
                if (value != ActivityPeriodAccess)
                {
                    activityPeriodAccess = value;
                    NotifyPropertyChanged("ActivityPeriodAccess");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования данного поля
        /// </summary>
        public bool ContributionAccess
        {
            get
            {
                return contributionAccess;
            }
            set
            {
                if (value != ContributionAccess)
                {
                    contributionAccess = value;
                    NotifyPropertyChanged("ContributionAccess");
                }
            }
        }
        /// <summary>
        /// Тип дополнительных показателей
        /// </summary>
        private Extra2Type Extra2TypeForm { get; set; }
        /// <summary>
        /// Возможность редактирования 
        /// </summary>
        public bool Extra21Access
        {
            get
            {
                return extra21Access;
            }
            set
            {
                if (Extra21Access != value)
                {
                    extra21Access = value;
                    NotifyPropertyChanged("Extra21Access");
                }
            }
        }
        /// <summary>
        /// Возможность редактирования 
        /// </summary>
        public bool Extra22Access
        {
            get
            {
                return extra22Access;
            }
            set
            {
                if (Extra22Access != value)
                {
                    extra22Access = value;
                    NotifyPropertyChanged("Extra22Access");
                }
            }
        }
        /// <summary>
        /// Данное поле выставляется, если
        /// введённый энс,ф,и,о есть в таблице ЗЛ
        /// </summary>
        private bool IsRightPerson
        {
            // Read-only from outside the field. Only CheckPerson sets the backing value, resetting
            // it to false first and setting it to true only after a successful lookup.
            // UpdateStateModel and CheckPosibilityGoToChargeStep read it as the gate for
            // everything below the header.
            get
            {
                return isRightPerson;
            }
        }
        /// <summary>
        /// Список подсказок профессий
        /// </summary>
        public List<string> HintProfessions
        {
            // The constructor clears and refills whatever list is held here, so a list assigned
            // through the setter is itself overwritten on construction.
            get { return hintProfessions; }
            set { hintProfessions = value; }
        }
        /// <summary>
        /// Список подсказок специльных отметок
        /// </summary>
        public List<string> HintSpecialMarkCodes
        {
            get { return hintSpecialMarkCodes; }
            set { hintSpecialMarkCodes = value; }
        }
        /// <summary>
        /// Дата начала квартала
        /// Используется в проверках периода активности записей
        /// </summary>
        public DateTime StartQuarterDateTime { get; set; }
        /// <summary>
        /// Дата окончания квартала
        /// Используется в проверках периода активности записей
        /// </summary>
        public DateTime EndQuarterDateTime { get; set; }

        /// <summary>
        /// Merged periods in which the selected profession and activity are listed as valid, loaded
        /// only by the DTO constructor. While it is null the date validators skip the actual-period
        /// check entirely.
        /// </summary>
        public List<Period> ActualPeriods { get; set; }

        /// <summary>
        /// Конструктор окна
        /// </summary>
        public EditPU6ViewModel()
        {
            // The year list is filled before Initialize, so that subscriptions made in Initialize
            // are not fired by loading the years.
            InitYearsDataSource();
            Initialize();
        }
        /// <summary>
        /// Конструктор окна
        /// </summary>
        /// <param name="pu6">сущность</param>
        public EditPU6ViewModel(PU6DTO pu6)
        {
            //Заполняем данные сущности
            LoadFromPU6(pu6);
            // Initialize runs after LoadFromPU6, so loading the record does not fire
            // EditPU6ViewModel_PropertyChanged and the loaded phone is kept instead of the stored
            // default. The quarter bounds must be filled before the reference lists below are
            // queried by StartQuarterDateTime and EndQuarterDateTime.
            Initialize();
            InitYearsDataSource();
            FillQuarterDateTime();
            CheckPerson();
            SetExtra2Access();
            #region "Заполнение выпадающих списков"
            // The loaded selections are captured before the choice lists are rebuilt. The new
            // lists hold fresh objects, so the old values are matched against them by field values
            // further down rather than by reference.
            PU6ProfessionModel lastProfession = Profession;
            PU6SpecialMarkModel lastSpecialmark = SpecialMark;
            string lastActivityTypeCode = ActivityTypeCode;
            TariffViewModel lastTariff = Tariff;

            if (ProfessionCodeDataSource.Count > 0)
            {
                ProfessionCodeDataSource.RemoveAt(0);
            }
            if (SpecialMarkDataSource.Count > 0)
            {
                SpecialMarkDataSource.RemoveAt(0);
            }
            if (ActivityTypeCodeDataSource.Count > 0)
            {
                ActivityTypeCodeDataSource.RemoveAt(0);
            }
            List<PU6ProfessionModel> actualProfessions = null;
            List<PU6SpecialMarkModel> actualSpecialmarks = null;
            List<ActivityTypeCode_Tariff> actualActivityTypeCodes_Tariffs = null;

            // Under a conclusion the profession list is just the loaded profession, and the
            // special marks and activity codes come from the conclusion queries keyed by year and
            // quarter rather than by the quarter's dates.
            if (IsConclusionEnabled)
            {
                actualProfessions = new List<PU6ProfessionModel> { lastProfession };
                actualSpecialmarks = SpecialMarkDB.GetConclusionSpecialMarks(lastProfession, this.Year, this.Quarter);
                actualActivityTypeCodes_Tariffs = ActivityTypeCodeDB.GetConclusionActivityTypeCodes(lastProfession, lastSpecialmark, this.Year, this.Quarter);
            }
            else
            {
                // Forms with dates (initial, correction, pension) filter reference data by the
                // quarter's start and end. Rejection and the debt forms, which carry a single
                // undated row, use the rejection-form queries that take no dates.
                switch (this.PU6Type)
                {
                    case PU6Type.Initial:
                    case PU6Type.Correction:
                    case PU6Type.PensionAssignment:
                        //1-начальная, 2-корректирующая, 4-пенсионная по начальной
                        actualProfessions = ProfessionCodeDB.GetActualProfession(StartQuarterDateTime, EndQuarterDateTime);
                        actualSpecialmarks = SpecialMarkDB.GetActualSpecialMark(StartQuarterDateTime, EndQuarterDateTime,
                                Profession);
                        actualActivityTypeCodes_Tariffs =
                            ActivityTypeCodeDB.GetActivityTypeCodes(StartQuarterDateTime, EndQuarterDateTime,
                                Profession, SpecialMark);
                        break;
                    case PU6Type.Rejection:
                    case PU6Type.InitialDebt:
                    case PU6Type.PensionAssignmentDebt:
                    case PU6Type.CorrectionDebt:
                        //3-отменяющая, 5, 6, 7 - формы задолженности (одна запись о стаже без дат)
                        actualProfessions = ProfessionCodeDB.GetActualProfessionForRejectionForm();
                        actualSpecialmarks = SpecialMarkDB.GetActualSpecialMarkForRejectionForm(Profession);
                        actualActivityTypeCodes_Tariffs =
                            ActivityTypeCodeDB.GetActivityTypeCodesForRejectionForm(Profession,
                                SpecialMark);
                        break;
                    default:break;
                }
            }
            // The combined code–tariff list is replaced in place, because
            // RefreshActivityTypeCodesDataSource and RefreshTariffsDataSource below both read
            // ActivityTypeCodes_Tariffs.
            ActivityTypeCodes_Tariffs.Clear();
            ActivityTypeCodes_Tariffs.AddRange(actualActivityTypeCodes_Tariffs);

            // A profession counts as the same only when every identifying field matches, including
            // ComplexDoctorCode and the detail record. Two null details match, while a null detail
            // never matches a non-null one, even if their other fields agree.
            PU6ProfessionModel professionModelTemp = actualProfessions.Find(
                current => current.Profession.IsOKRBProfession == lastProfession.Profession.IsOKRBProfession &&
                           current.Profession.OKRBCode == lastProfession.Profession.OKRBCode &&
                           current.Profession.ProfessionID == lastProfession.Profession.ProfessionID &&
                           current.Profession.Subcode == lastProfession.Profession.Subcode &&
                           current.Profession.ProfessionDetailCode == lastProfession.Profession.ProfessionDetailCode &&
                           ((current.Profession.ProfessionDetail == null && lastProfession.Profession.ProfessionDetail == null)
                           || (current.Profession.ProfessionDetail != null && lastProfession.Profession.ProfessionDetail != null && current.Profession.ProfessionDetail.ProfessionDetailID ==
                           lastProfession.Profession.ProfessionDetail.ProfessionDetailID)) &&
                           current.Profession.ComplexDoctorCode == lastProfession.Profession.ComplexDoctorCode
                );

            // Each of the two special-mark slots must match on its own. A null slot in the
            // candidate matches only a null slot in the loaded mark, and a filled slot is compared
            // with Equals.
            PU6SpecialMarkModel specialmarkModelTemp = actualSpecialmarks.Find(current =>
                (current.SpecialMark1 != null ? current.SpecialMark1.Equals(lastSpecialmark.SpecialMark1) : lastSpecialmark.SpecialMark1 == null) &&
                (current.SpecialMark2 != null ? current.SpecialMark2.Equals(lastSpecialmark.SpecialMark2) : lastSpecialmark.SpecialMark2 == null)
            );

            string nameActivityTypeCodes = null;
            // Maps a loaded member code to the key of the group in dictionaryRuleForChooseActivity
            // that lists it, so the group's main code is selected on the form. For example, a
            // loaded code X found in the list under key K makes lastActivityTypeCode K. The code
            // "ЛЕТСОСТ144" is kept as itself even when it sits in another group's list. The first
            // group found wins.
            foreach (KeyValuePair<string, List<string>> keyValue in dictionaryRuleForChooseActivity)
            {
                if (keyValue.Value.Contains(lastActivityTypeCode))
                {
                    nameActivityTypeCodes = keyValue.Key;
                    //делаем исключение для ЛЕТСОСТ240 т.к. он применяется и для ЛЕТСОСТ144
                    if (lastActivityTypeCode == "ЛЕТСОСТ144")
                    {
                        nameActivityTypeCodes = "ЛЕТСОСТ144";
                    }
                    break;
                }
            }
            if (nameActivityTypeCodes != null)
            {
                lastActivityTypeCode = nameActivityTypeCodes;
            }
            // A code–tariff pair is accepted when its code equals the mapped code, or when it is a
            // group key whose list contains that code. Its tariff must also equal the loaded
            // tariff, so a tariff that is no longer current leaves the selection empty.
            ActivityTypeCode_Tariff activityTypeCode_TariffTemp = actualActivityTypeCodes_Tariffs.Find(
                current => (current.ActivityTypeCode == lastActivityTypeCode ||
                            dictionaryRuleForChooseActivity.ContainsKey(current.ActivityTypeCode) &&
                            dictionaryRuleForChooseActivity[current.ActivityTypeCode].Contains(lastActivityTypeCode)) &&
                            current.Tariff == lastTariff.Tariff);

            // Each list is rebuilt before its selection is set, and the lower selections are set
            // only when every selection above them was found. A missing profession therefore
            // clears special mark, activity code and tariff together.
            RefreshProfessionsDataSource(actualProfessions);
            Profession = professionModelTemp;
            RefreshSpecialMarkDataSource(actualSpecialmarks);
            SpecialMark = professionModelTemp != null && specialmarkModelTemp != null ? specialmarkModelTemp : null;
            RefreshActivityTypeCodesDataSource();
            RefreshTariffsDataSource();
            ActivityTypeCode = professionModelTemp != null && specialmarkModelTemp != null &&
                               activityTypeCode_TariffTemp != null
                ? activityTypeCode_TariffTemp.ActivityTypeCode
                : null;
            // The tariff view model is taken from the freshly rebuilt TariffDataSource by value,
            // so the selected object is one that the drop-down actually contains.
            Tariff = professionModelTemp != null && specialmarkModelTemp != null && activityTypeCode_TariffTemp != null
                ? TariffDataSource.First(t => t.Tariff.Tariff == activityTypeCode_TariffTemp.Tariff).Tariff
                : null;
            #endregion
            // When the loaded activity code cannot be restored, the tariff and all period rows are
            // dropped, because the rows were tied to that code.
            if (ActivityTypeCode == null)
            {
                Tariff = null;
                ActivityPeriods.Clear();
            }

            // Tooltips are built only for entries that carry a special mark, while the profession
            // hints take every entry's ToString.
            HintSpecialMarkCodes.Clear();
            foreach (SpecialMarkViewModel smvm in SpecialMarkDataSource)
            {
                if (smvm.SpecialMark != null)
                {
                    HintSpecialMarkCodes.Add(smvm.SpecialMark.GetToolTipText());
                }
            }

            // формирую подсказки по профессиям
            HintProfessions.Clear();
            foreach (ProfessionViewModel pvm in ProfessionCodeDataSource)
            {
                HintProfessions.Add(pvm.ToString());
            }
            //заполняем посиблы закрытия
            FillChoosedActivityTypeCodes();
            // All choice fields are opened here once the selections are restored. Later property
            // and list events recompute them through UpdateStateModel.
            ProfessionCodeAccess = SpecialMarkAccess = ActivityTypeCodeAccess = TariffAccess = true;
            ActivityPeriodAccess = true;

            // Runs after SetExtra2Access has set Extra2TypeForm above, so the 2.1 and 2.2 totals
            // reflect the loaded rows and the loaded activity type.
            UpdateExtra2Information();

            // The actual periods are requested only when a profession and a special mark were
            // restored. A missing tariff is sent as 0, and an empty special-mark slot as
            // BaseDTO.String_NullValue. The combined result is what the date validators compare
            // each row against.
            if (Profession != null && Profession.Profession != null && SpecialMark != null)
            {
                var professionDTO = Profession.Profession;
                var periodDB = new PeriodDB();
                //запрашиваем актуальные периоды по окрб и записи стажа
                var actualPeriods = periodDB.GetPeriods(this.ActivityTypeCode, this.Tariff == null ? 0m : this.Tariff.Tariff, professionDTO.OKRBCode, professionDTO.IsOKRBProfession, professionDTO.Subcode,
                    this.SpecialMark.SpecialMark1 == null ? BaseDTO.String_NullValue : this.SpecialMark.SpecialMark1.SpecialMarkCode, this.SpecialMark.SpecialMark2 == null ? BaseDTO.String_NullValue : this.SpecialMark.SpecialMark2.SpecialMarkCode,
                    professionDTO.ComplexDoctorCode, professionDTO.ProfessionDetailCode, professionDTO.ProfessionDetailTypeCode);
                //сложение периодов
                actualPeriods = PeriodsCombiner.Combine(actualPeriods).ToList();
                //передаём актульные периоды на форму
                this.ActualPeriods = actualPeriods;
            }
        }
        /// <summary>
        /// Удаляем записи стажа
        /// </summary>
        private void DeleteActivityPeriods()
        {
            // Used when the form type switches to rejection or a debt type, whose undated
            // single-row rules conflict with dated rows already entered.
            if (ActivityPeriods != null)
            {
                ActivityPeriods.Clear();
            }
        }
        /// <summary>
        /// Функция инициализации начальных параметров
        /// </summary>
        private void Initialize()
        {
            //Если телефон пустой, то заполняем из настроек
            if (string.IsNullOrEmpty(Phone))
            {
				PU6SettingsDB ps=new PU6SettingsDB();
                Phone = ps.GetPhone();
            }
            //Проверяем телефон на валидность
            CheckPhone();

            // Header fields start editable, while everything from the profession down starts
            // locked until UpdateStateModel opens it step by step. The three list subscriptions
            // below are made once per constructor call.
            QuarterAccess = YearAccess = TypeFormAccess = FillDateAccess = EnsuranceNumberAccess = true;
            FirstNameAccess = LastNameAccess = MiddleNameAccess = true;
            ProfessionCodeAccess = SpecialMarkAccess = ActivityTypeCodeAccess = TariffAccess = false;

            //Подписка на события создания новой записи
            ActivityPeriods.ListChanged += ActivityPeriods_ListChanged;
            //Подписка на события начислений
            Charges.ListChanged += Charges_ListChanged;
            //подписка на события changed PropertyChanged
            PropertyChanged += EditPU6ViewModel_PropertyChanged;
        }
        /// <summary>
        /// Добавление записи в таблицу записей стажа
        /// </summary>
        public void AddActivityPeriod()
        {
            // Relies on AddNew appending at the end, so the last element is the new row.
            ActivityPeriods.AddNew();
            ActivityPeriodViewModel newActivityPeriodModel = ActivityPeriods[ActivityPeriods.Count - 1];
            // Profession and SpecialMark are dereferenced without a check. The grid is only
            // reachable once UpdateStateModel has opened ActivityPeriodAccess, which needs both of
            // them and a tariff.
            newActivityPeriodModel.ProfessionCode = Profession.ToProfessionCodeString();
            newActivityPeriodModel.ProfessionName = Profession.ToProfessionNameString();
            //заполняем вид деятельности по умолчанию
            if (ChoosedActivityTypeCodes.Count == 1)
            {
                //берём первый код вида деятельности, т.к. он является основным для группы
                newActivityPeriodModel.ActivityTypeCode = ChoosedActivityTypeCodes[0].ActivityTypeCode;
            }
            if (SpecialMark.SpecialMark1 != null)
            {
                newActivityPeriodModel.SpecialMark1 = SpecialMark.SpecialMark1.SpecialMarkCode;
            }
            if (SpecialMark.SpecialMark2 != null)
            {
                newActivityPeriodModel.SpecialMark2 = SpecialMark.SpecialMark2.SpecialMarkCode;
            }
            //заполняемый доп показатели в 0
            if (listActivityTypeCodeWithFillExtraToZero.Contains(
                    ActivityTypeCode)
                && PU6Type != PU6Type.Rejection && PU6Type != PU6Type.InitialDebt && PU6Type != PU6Type.PensionAssignmentDebt && PU6Type != PU6Type.CorrectionDebt
                )
            {
                newActivityPeriodModel.Extra1 = 0;
                newActivityPeriodModel.Extra2 = 0;
            }
            // Validates at once so that the required-field errors on the empty new row show in the
            // grid.
            ValidateActivities();
        }
        /// <summary>
        /// Заполняет ChoosedActivityTypeCodes - список кодов видов деятельности, которые можно заносить в грид
        /// сформиованные по правила, составленному ЗС.
        /// (данный комбинированны список ActivityTypeCode_Tariff  ) 
        /// </summary>
        public void FillChoosedActivityTypeCodes()
        {
            // With no form-level code the list of allowed grid codes is left as it was, not
            // cleared. With a code, it becomes the group's member list from
            // GetCompatibleActivityTypeCodes, or just the code itself when it heads no group.
            string activityTypeCode = ActivityTypeCode;
            if (!string.IsNullOrEmpty(activityTypeCode))
            {
                List<string> compatibleActivityTypeCodes = GetCompatibleActivityTypeCodes(activityTypeCode);

                ChoosedActivityTypeCodes.Clear();
                foreach (string currentActivityTypeCode in compatibleActivityTypeCodes)
                {
                    ChoosedActivityTypeCodes.Add(new ActivityTypeCodeViewModel(currentActivityTypeCode));
                }
            }
        }
        /// <summary>
        /// Обновляем статус начислений
        /// </summary>
        public void UpdateStatusCharges()
        {
            // Charges are matched to the mask by position: the charge at position n is editable
            // when month n+1 is covered by some period row. A disabled charge also loses both
            // sums, so amounts from months no longer worked do not reach the totals.
            byte[] maskChargesEnabled = GetMaskChargesEnabled();

            int index = 0;
            foreach (ChargeViewModel charge in Charges)
            {
                if (maskChargesEnabled[index] != 0)
                {
                    charge.IsEdit = true;
                }
                else
                {
                    charge.IsEdit = false;
                    charge.ContributionSum = charge.PaymentSum = null;
                }
                index++;
            }
        }
        /// <summary>
        /// Получить маску начислений
        /// </summary>
        /// <returns></returns>
        private byte[] GetMaskChargesEnabled()
        {
            // Thirteen slots, one per month at index month−1. The months loop can never set index
            // 12, so that slot always stays 0.
            byte[] maskChargesEnabled = new byte[13];
            // A rejection form keeps every month disabled.
            if (PU6Type != PU6Type.Rejection)
            {
                foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                {
                    // Rows missing either date contribute nothing.
                    if (activityPeriod.DateFrom.HasValue && activityPeriod.DateTo.HasValue)
                    {
                        int dateFrom = activityPeriod.DateFrom.Value.Month;
                        int dateTo = activityPeriod.DateTo.Value.Month;

                        // Only the month numbers are used, and every month from the start month to
                        // the end month inclusive is enabled. For example, 10 Feb to 5 Apr gives
                        // months 2, 3 and 4, so indexes 1, 2 and 3 become 1.
                        for (int i = dateFrom; i <= dateTo; i++)
                        {
                            maskChargesEnabled[i - 1] = 1;
                        }
                    }
                }
            }

            // Also copies the mask into the shared field, so every caller refreshes
            // maskChargeEnabled as a side effect.
            for (int i = 0; i < maskChargesEnabled.Length; i++)
            {
                maskChargeEnabled[i] = maskChargesEnabled[i];
            }
            return maskChargesEnabled;
        }
        /// <summary>
        /// Пересчитываем по формуле итоговые данные начислений
        /// </summary>
        public void UpdateCharges()
        {
            // The last charge row serves as the totals row, so the loop stops one short of it and
            // writes the sums into it. Each month row also gets the current tariff, or 0 when none
            // is selected or it holds the null marker.
            Decimal sumAllPaymentSum = 0, sumAllContributionSum = 0;
            var isNullValue = true;
            for (int i = 0; i < Charges.Count - 1; i++)
            {
                ChargeViewModel charge = Charges[i];
                charge.Tariff = Tariff == null || BaseDTO.IsNullValue(Tariff.Tariff) ? 0 : Tariff.Tariff;
                // Whether totals are shown depends only on PaymentSum. If any month has a payment,
                // both totals are produced, and a contribution total over all-empty contributions
                // then comes out as 0 rather than null. For example, payments 100, empty and 50
                // give a total of 150.
                if (charge.PaymentSum != null)
                {
                    isNullValue = false;
                }
                sumAllPaymentSum += charge.PaymentSum ?? 0;
                sumAllContributionSum += charge.ContributionSum ?? 0;
            }
            // The totals are written both to the last charge row and to the form's PaymentSum and
            // ContributionSum.
            Charges[Charges.Count - 1].PaymentSum = PaymentSum = isNullValue ? (decimal?)null : sumAllPaymentSum;
            Charges[Charges.Count - 1].ContributionSum = ContributionSum = isNullValue ? (decimal?)null : sumAllContributionSum;
        }
        /// <summary>
        /// Ищет все незаполненные начисления и заполняет их как нулевые
        /// </summary>
        public void SetZeroContributionInCharges()
        {
            //получаем маску начислений
            byte[] maskChargesEnabled = GetMaskChargesEnabled();
            int index = 0;
            foreach (ChargeViewModel charge in Charges)
            {
                // Only enabled months where both sums are empty are zeroed. A month with one sum
                // filled is left alone, and disabled months stay empty.
                if (maskChargesEnabled[index] != 0 && charge.ContributionSum == null && charge.PaymentSum == null)
                {
                    charge.PaymentSum = 0;
                    charge.ContributionSum = 0;
                }
                index++;
            }
        }
        /// <summary>
        /// Обновление дополнительных показателей 2.1 и 2.2
        /// </summary>
        public void UpdateExtra2Information()
        {
            // Extra2TypeForm, set by SetExtra2Access, decides how the row extras are totalled.
            // Nothing and Route show no totals.
            switch (Extra2TypeForm)
            {
                case Extra2Type.Nothing:
                case Extra2Type.Route:
                    Extra21Sum = null;
                    Extra22Sum = null;
                    break;
                case Extra2Type.HourMinute:
                    int minutes = 0;
                    int hours = 0;
                    foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                    {
                        hours += activityPeriod.Extra1 ?? 0;
                        minutes += activityPeriod.Extra2 ?? 0;
                    }
                    // Minutes are carried into hours. For example, rows of 3 h 50 min and 2 h 40
                    // min give 5 hours and 90 minutes, which becomes 6 hours and 30 minutes. An
                    // all-zero result is shown as empty rather than 0.
                    hours += minutes / 60;
                    minutes = minutes % 60;

                    if (hours != 0 || minutes != 0)
                    {
                        Extra21Sum = hours;
                        Extra22Sum = minutes;
                    }
                    else
                    {
                        Extra21Sum = null;
                        Extra22Sum = null;
                    }
                    break;
                case Extra2Type.Day:
                    // For day counting only Extra1 is summed. The 2.2 total is always empty, and a
                    // zero sum is shown as empty.
                    int iDay = 0;
                    foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                    {
                        iDay += activityPeriod.Extra1 ?? 0;
                    }
                    if (iDay != 0)
                    {
                        Extra21Sum = iDay;
                        Extra22Sum = null;
                    }
                    else
                    {
                        Extra21Sum = null;
                        Extra22Sum = null;
                    }
                    break;
                default: break;
            }
        }

        private void EditPU6ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the properties listed here lead to UpdateStateModel at the end. Any other
            // property returns early, so it never changes field access.
            switch (e.PropertyName)
            {
                case "Year":
                    FillQuarterDateTime();
                    ValidateActivities();
                    break;
                case "Quarter":
                    FillQuarterDateTime();
                    ValidateActivities();
                    break;
                case "PU6Type":
                    // Switching to rejection or a debt type removes the period rows and the paid
                    // total. Other types keep the rows but re-validate them under the new type's
                    // rules, provided an activity code is chosen. In every case the extras access
                    // is recomputed for the new type.
                    if (PU6Type == PU6Type.Rejection || PU6Type == PU6Type.InitialDebt || PU6Type == PU6Type.PensionAssignmentDebt || PU6Type == PU6Type.CorrectionDebt)
                    {
                        DeleteActivityPeriods();
                        Contribution = null;
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(ActivityTypeCode))
                        {
                            ValidateActivities();
                        }
                        Contribution = null;
                    }
                    SetExtra2Access();
                    break;
                case "Phone":
                    CheckPhone();
                    break;
                case "EnsuranceNumber":
                    // Re-runs the person lookup, which may overwrite the name fields and changes
                    // IsRightPerson, the gate used by UpdateStateModel.
                    CheckPerson();
                    //получение текущих даннных из ЗЛ
                    break;
                case "ActivityTypeCode":
                    SetExtra2Access();
                    break;
                // Tariff and IsFormByConclusion have no work of their own, but their cases keep
                // them from returning early, so the access cascade is still recomputed.
                case "Tariff":
                    break;
                case "IsFormByConclusion":
                    break;
                case "Contribution":
                    CheckFillContribution();
                    break;
                default:
                    return;
            }
            UpdateStateModel();
        }
        /// <summary>
        /// Заполняет начало и конец квартала по выбранному году и кварталу
        /// </summary>
        private void FillQuarterDateTime()
        {
            // With no year or quarter both bounds become DateTime.MinValue. In that case every
            // entered date falls outside the quarter in the date validators.
            if (Year > 0 && Quarter >0)
            {
                // Quarter q starts 3·(q−1) months after 1 January and ends the day before 3·q
                // months after it. For year 2020, quarter 3, that gives 1 Jul 2020 to 30 Sep 2020,
                // and the end is a midnight value.
                DateTime startQuartalDateTime = new DateTime(Year, 1, 1).AddMonths(3 * (Quarter - 1));
                DateTime endQuartalDateTime = new DateTime(Year, 1, 1);

                endQuartalDateTime = endQuartalDateTime.AddMonths(3 * Quarter);
                endQuartalDateTime = endQuartalDateTime.AddDays(-1);

                StartQuarterDateTime = startQuartalDateTime;
                EndQuarterDateTime = endQuartalDateTime;
            }
            else
            {
                StartQuarterDateTime = EndQuarterDateTime = DateTime.MinValue;
            }
        }
        /// <summary>
        /// Функция ищет есть ли таковой человек в нашей базе данных
        /// в случае удачи заполняет соответствующие поля
        /// </summary>
        public void CheckPerson()
        {
            // The flag is reset first, so any path that does not find the person leaves the form
            // locked below the header.
            isRightPerson = false;
            if (EnsuranceNumber != null)
            {
                string ensuranceNumberTemp = EnsuranceNumber;
                // The lookup happens only at the exact length, so a number still being typed does
                // not query the database. Until then the name fields are cleared.
                if (EnsuranceNumber.Length == EnsuranceNumLength)
                {
                    // The number is converted to Latin characters and the names to Cyrillic before
                    // lookup. If the Latin conversion yields nothing, the number as typed is used.
                    string ensuranceNumberLatin = LanguageConverter.GetLatinString(EnsuranceNumber);
                    string lastNameWrite = LanguageConverter.TryGetCyrillicStringWithSpecChars(LastName);
                    string middleNameWrite = LanguageConverter.TryGetCyrillicStringWithSpecChars(MiddleName);
                    string firstNameWrite = LanguageConverter.TryGetCyrillicStringWithSpecChars(FirstName);

                    if (!string.IsNullOrEmpty(ensuranceNumberLatin))
                    {
                        ensuranceNumberTemp = ensuranceNumberLatin;
                    }

                    if (!string.IsNullOrEmpty(ensuranceNumberTemp))
                    {
                        PersonDTO person = null;
                        // With no name given, the person is found by number alone. Otherwise the
                        // lookup uses the number, the full last name and only the first letter of
                        // the first and middle names.
                        if (string.IsNullOrEmpty(lastNameWrite) && string.IsNullOrEmpty(middleNameWrite) &&
                            string.IsNullOrEmpty(firstNameWrite))
                        {
                            person = PersonDB.GetPersonByEnsuranceNumber(ensuranceNumberTemp);
                        }
                        else
                        {
                            person = ClientPersonDB.GetPerson(ensuranceNumberTemp, lastNameWrite,
                                !string.IsNullOrEmpty(firstNameWrite) ? firstNameWrite[0].ToString() : null, !string.IsNullOrEmpty(middleNameWrite) ? middleNameWrite[0].ToString() : null);
                        }
 

                        // On success the stored number and names replace what was typed, so the
                        // form shows the register's spelling, and PersonId is taken from the
                        // record.
                        if (person != null)
                        {
                            this.PersonId = person.PersonId;
                            this.EnsuranceNumber = person.EnsuranceNumber;
                            FirstName = person.FirstName;
                            LastName = person.LastName;
                            MiddleName = person.MiddleName;
                            isRightPerson = true;
                        }
                        else
                        {
                            AddError("EnsuranceNumber", "Страховой номер и ФИО в журнале ЗЛ не найден. Добавьте сначала его в журнал ЗЛ.");
                        }
                    }
                    else
                    {
                        MiddleName = LastName = FirstName = string.Empty;
                        AddError("EnsuranceNumber", "Страховой номер и ФИО в журнале ЗЛ не найден. Добавьте сначала его в журнал ЗЛ.");
                    }
                }
                else
                {
                    MiddleName = LastName = FirstName = string.Empty;
                }
                // An over-long number is flagged separately from the length check above, since
                // such a number never reaches the lookup.
                if (EnsuranceNumber.Length > EnsuranceNumLength)
                {
                    AddError("EnsuranceNumber", "Страховой номер в журнале ЗЛ не найден. Добавьте сначала его журнал ЗЛ");
                }
                // The error is removed only after a successful lookup. A number that is just too
                // short neither adds nor removes it.
                if (IsRightPerson)
                {
                    RemoveError("EnsuranceNumber");
                }
            }
        }
        /// <summary>
        /// Проверка телефона
        /// Устанавливает ошибку если формат телефона неправильный
        /// </summary>
        private void CheckPhone()
        {
            if (IsValidPhone())
            {
                //в случае правильного телефона удаляем его ошибки
                RemoveError("Phone");
            }
            else
            {
                AddError("Phone", "Неверный формат номера телефона.");
            }
        }

        protected bool IsValidPhone()
        {
            // An empty phone is invalid without calling the validator.
            return !string.IsNullOrEmpty(Phone) && PhoneNumberValidator.Check(Phone);
        }

        /// <summary>
        /// Проверка возможности перехода к странице ввода начислений
        /// в случае успеха переходит
        /// </summary>
        public bool CheckPosibilityGoToChargeStep()
        {
            // Every check runs, even after one fails, so that all errors are shown at once. A
            // missing person or a missing activity code blocks the step, just as invalid rows or
            // an invalid phone do.
            bool rezult = true;
            ClearErrorsInChargeStep();
            CheckPhone();
            CheckPerson(); //Так-же в случае успеха заполняет поля поиска
            if (!IsRightPerson || ActivityTypeCode == null) //в  случае неудачного поиска выставляется IsRightPerson
            {
                rezult = false;
            }
            
            if (!ValidateActivities())
            {
                rezult = false;
            }
            if (!IsValidPhone())
            {
                rezult = false;
            }

            // The paid total is checked only when everything else passed, and its result does not
            // change the return value. It only opens the field and sets or clears its error.
            if (rezult)
            {
                CheckFillContribution();
            }
            return rezult;
        }
        /// <summary>
        /// Функция проверки сохранения
        /// </summary>
        public bool CheckSave()
        {
            bool rezult = true;
            return rezult;
        }
        /// <summary>
        /// функция проверки заполнения суммы
        /// </summary>
        private bool CheckFillContribution()
        {
            bool result = true;
            // Rejection forces the paid total to empty and locks it. Every other known type opens
            // the field and requires a value. PU6Type.None matches no case and returns true
            // without touching the field.
            switch (PU6Type)
            {
                case PU6Type.Rejection:
                    Contribution = null;
                    ContributionAccess = false;
                    if (Contribution != null)
                    {
                        AddError("Contribution", "Итого уплачено должно быть пустым.");
                        result = false;
                    }
                    else
                    {
                        RemoveError("Contribution");
                    }
                    break;
                case PU6Type.Initial:
                case PU6Type.Correction:
                case PU6Type.PensionAssignment:
                case PU6Type.InitialDebt:
                case PU6Type.PensionAssignmentDebt:
                case PU6Type.CorrectionDebt:
                    ContributionAccess = true;
                    if (Contribution == null)
                    {
                        AddError("Contribution", "Итого уплачено должно быть заполнено.");
                        result = false;
                    }
                    else
                    {
                        RemoveError("Contribution");
                    }
                    break;
            }
            return result;
        }
        /// <summary>
        /// Обновляет доступ к формам
        /// </summary>
        private void UpdateStateModel()
        {
            // The cascade needs, in order: year, quarter, form type, fill date and a found person,
            // then profession, then special mark, then activity code and tariff. For example, with
            // a profession chosen and no special mark, profession and special mark are editable
            // while activity code, tariff and periods are locked.
            if (Year == 0 || Quarter == 0 || PU6Type == PU6Type.None || string.IsNullOrEmpty(FillDate.ToString(CultureInfo.InvariantCulture)) || !IsRightPerson)
            {
                ProfessionCodeAccess = false;
                SpecialMarkAccess = false;
                ActivityTypeCodeAccess = false;
                TariffAccess = false;
                ActivityPeriodAccess = false;
            }
            else
            {
                ProfessionCodeAccess = true;
                if (Profession == null)
                {
                    SpecialMarkAccess = false;
                    ActivityTypeCodeAccess = false;
                    TariffAccess = false;
                    ActivityPeriodAccess = false;
                }
                else
                {
                    SpecialMarkAccess = true;
                    if (SpecialMark == null)
                    {
                        ActivityTypeCodeAccess = false;
                        TariffAccess = false;
                        ActivityPeriodAccess = false;
                    }
                    else
                    {
                        ActivityTypeCodeAccess = true;
                        if (ActivityTypeCode == null)
                        {
                            TariffAccess = false;
                            ActivityPeriodAccess = false;
                        }
                        else
                        {
                            TariffAccess = true;
                        }
                        // Period access depends on the tariff only. A tariff left over while the
                        // activity code is empty still opens the periods, even though the branch
                        // above locks them.
                        if (Tariff == null)
                        {
                            ActivityPeriodAccess = false;
                        }
                        else
                        {
                            ActivityPeriodAccess = true;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Обновляет лист профессий помещая список видов деятельности с актуальными неоторыми значениями профессии
        /// </summary>
        /// <param name="pu6ProfessionModels">список актульных кодов видов деятельности в рамках определённых квартала и года</param>
        public void RefreshProfessionsDataSource(List<PU6ProfessionModel> pu6ProfessionModels)
        {
            // List-change events are suspended during the bulk fill and replaced by a single
            // reset, so bound controls redraw once instead of once per item.
            ProfessionCodeDataSource.RaiseListChangedEvents = false;
            ProfessionCodeDataSource.Clear();

            foreach (PU6ProfessionModel pu6ProfessionModel in pu6ProfessionModels)
            {
                ProfessionViewModel professionViewModel = new ProfessionViewModel
                {
                    Profession = pu6ProfessionModel
                };
                ProfessionCodeDataSource.Add(professionViewModel);
            }

            ProfessionCodeDataSource.RaiseListChangedEvents = true;
            ProfessionCodeDataSource.ResetBindings();
        }

        /// <summary>
        /// Appends to the existing list without clearing it and without suspending events, so each
        /// added profession raises its own change notification.
        /// </summary>
        public void AddProfessions(List<PU6ProfessionModel> pu6ProfessionModels)
        {
            foreach (PU6ProfessionModel pu6ProfessionModel in pu6ProfessionModels)
            {
                ProfessionViewModel professionViewModel = new ProfessionViewModel
                {
                    Profession = pu6ProfessionModel
                };
                ProfessionCodeDataSource.Add(professionViewModel);
            }
        }
        public void RefreshSpecialMarkDataSource(List<PU6SpecialMarkModel> pu6SpecialMarkModels)
        {
            SpecialMarkDataSource.Clear();
            foreach (PU6SpecialMarkModel pu6SpecialMarkModel in pu6SpecialMarkModels)
            {
                SpecialMarkViewModel specialMarkViewModel = new SpecialMarkViewModel
                {
                    SpecialMark = pu6SpecialMarkModel
                };
                SpecialMarkDataSource.Add(specialMarkViewModel);
            }
        }

        public void RefreshActivityTypeCodesDataSource()
        {
            ActivityTypeCodeDataSource.Clear();
            // Several tariffs can share one code, so the codes are de-duplicated before they are
            // shown.
            foreach (string actTypeCode in ActivityTypeCodes_Tariffs.Select(a => a.ActivityTypeCode).Distinct())
            {
                ActivityTypeCodeDataSource.Add(new ActivityTypeCodeViewModel(actTypeCode));
            }
        }

        public void RefreshTariffsDataSource()
        {
            TariffDataSource.Clear();

            // Offers the tariffs of pairs whose code is the current ActivityTypeCode or whose
            // group lists it. For example, with pairs (K,1.5) and (K,2) where group K contains X,
            // selecting X offers 1.5 and 2.
            foreach (decimal tariff in ActivityTypeCodes_Tariffs.Where(a => a.ActivityTypeCode == this.ActivityTypeCode ||
                                                                            dictionaryRuleForChooseActivity.ContainsKey(a.ActivityTypeCode) &&
                                                                            dictionaryRuleForChooseActivity[a.ActivityTypeCode].Contains(this.ActivityTypeCode))
                .Select(a => a.Tariff).Distinct())
            {
                TariffDataSource.Add(new TariffViewModelWrap(tariff));
            }
        }


        /// <summary>
        /// Событие проиходит при изменении значения в списках начислений (плательщиков взносов)
        /// </summary>
        private void Charges_ListChanged(object sender, ListChangedEventArgs e)
        {
            // Only an edited PaymentSum is handled. In an enabled month an emptied payment reverts
            // to 0, and any payment change clears the paid total so that it must be entered again.
            // Totals are recomputed for every list change.
            if (e.ListChangedType == ListChangedType.ItemChanged && e.NewIndex >= 0 && e.PropertyDescriptor.Name == "PaymentSum")
            {
                decimal? paymentSum = Charges[e.NewIndex].PaymentSum;

                if (paymentSum == null && maskChargeEnabled[e.NewIndex] != 0)
                {
                    Charges[e.NewIndex].PaymentSum = 0;
                }
                // A payment edited in a disabled month leaves the paid total as it is.
                if (
                    maskChargeEnabled[e.NewIndex] != 0
                    )
                {
                    Contribution = null;
                }
            }
            UpdateCharges();
        }
        /// <summary>
        /// Событие добавления новой записи
        /// </summary>
        private void ActivityPeriods_ListChanged(object sender, ListChangedEventArgs e)
        {
            // A date change clears the paid total, because the months covered, and so the charges,
            // may have changed. An extra change updates the 2.1 and 2.2 totals. Any row property
            // change with a descriptor re-validates the whole grid.
            if (e.ListChangedType == ListChangedType.ItemChanged)
            {
                if (e.PropertyDescriptor != null)
                {
                    switch (e.PropertyDescriptor.Name)
                    {
                        case "DateFrom":
                        case "DateTo":
                            //если вносится новая запись, заново расчитываем начисления
                            Contribution = null;
                            break;
                        case "Extra1":
                        case "Extra2":
                            UpdateExtra2Information();
                            break;
                    }
                    ValidateActivities();
                }
            }
            // Added or removed rows and full resets also clear the paid total. The access cascade
            // is recomputed for every kind of change.
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded
                || e.ListChangedType == ListChangedType.ItemDeleted ||
                e.ListChangedType == ListChangedType.Reset)
            {
                Contribution = null;
            }
            UpdateStateModel();
        }

        private void SetExtra2Access()
        {
            // With no activity code, Extra2TypeForm and both access flags keep their previous
            // values.
            string activityTypeCode = ActivityTypeCode;
            if (activityTypeCode != null)
            {
                // Rejection locks both extras, but the type is still recorded below so that totals
                // and validation know it.
                if (PU6Type == PU6Type.Rejection)
                {
                    Extra21Access = false;
                    Extra22Access = false;
                }

                // The rule table stores the type as a byte, which is cast to Extra2Type. Debt
                // forms lock hour and day extras, while Route keeps 2.1 open for them, since route
                // validation still applies to debt forms.
                if (dictionaryRuleForExtra2.ContainsKey(activityTypeCode))
                {
                    Extra2Type extra2TypeTemp = (Extra2Type)dictionaryRuleForExtra2[activityTypeCode];
                    Extra2TypeForm = extra2TypeTemp;
                    if (PU6Type != PU6Type.Rejection)
                    {
                        switch (extra2TypeTemp)
                        {
                            case Extra2Type.Nothing:
                                Extra21Access = false;
                                Extra22Access = false;
                                break;
                            case Extra2Type.HourMinute:
                                if (PU6Type != PU6Type.InitialDebt && PU6Type != PU6Type.CorrectionDebt &&
                                    PU6Type != PU6Type.PensionAssignmentDebt)
                                {
                                    Extra21Access = true;
                                    Extra22Access = true;
                                }
                                else
                                {
                                    Extra21Access = false;
                                    Extra22Access = false;
                                }
                                break;
                            case Extra2Type.Route:
                                Extra21Access = true;
                                Extra22Access = false;
                                break;
                            case Extra2Type.Day:
                                if (PU6Type != PU6Type.InitialDebt && PU6Type != PU6Type.CorrectionDebt &&
                                    PU6Type != PU6Type.PensionAssignmentDebt)
                                {
                                    Extra21Access = true;
                                    Extra22Access = false;
                                }
                                else
                                {
                                    Extra21Access = false;
                                    Extra22Access = false;
                                }
                                break;
                            default:break;
                        }
                    }
                }
                else
                {
                    // A code without a rule disables both extras and makes the totals and Extra2
                    // validation treat the form as having none.
                    Extra2TypeForm = Extra2Type.Nothing;
                    Extra21Access = false;
                    Extra22Access = false;
                }
            }
        }

        private void ShowErrorInActivityPeriods()
        {
            // Every row is cleared before the collected errors are reapplied, so a row with no
            // entry in the dictionary ends up with no errors.
            foreach (ActivityPeriodViewModel activityPeriod in this.ActivityPeriods)
            {
                activityPeriod.ClearError();
            }
            foreach (KeyValuePair<ActivityPeriodViewModel, Dictionary<string, string>> keyValue in activityPeriodsDictError)
            {
                foreach (KeyValuePair<string, string> keyValueError in keyValue.Value)
                {
                    keyValue.Key.AddError(keyValueError.Key, keyValueError.Value);
                }
            }
        }

        public bool ValidateActivities()
        {
            // The error dictionary is rebuilt from scratch on every run. Each check runs even
            // after an earlier one fails, so their errors accumulate before they are published to
            // the rows in one go.
            activityPeriodsDictError.Clear();
            bool rezult = true;
            if (!ValidateActivityPeriodsCount())
            {
                rezult = false;
            }
            if (!ValidateActivityPeriodsDates())
            {
                rezult = false;
            }
            if (!ValidateActivityTypeCode())
            {
                rezult = false;
            }
            if (!ValidateExtra2())
            {
                rezult = false;
            }
            ShowErrorInActivityPeriods();

            return rezult;
        }

        private bool ValidateActivityPeriodsDates()
        {
            // The quarter bounds are refreshed first, so the range checks use the current year and
            // quarter.
            FillQuarterDateTime();
            bool rezult = true;
            foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
            {
                // Every row is checked and no loop exits early, so each row gets its own errors.
                bool currentActivityPeriod = AreValidActivityPeriodDates(activityPeriod);
                rezult &= currentActivityPeriod;
            }
            return rezult;
        }


        /// <summary>
        /// Проверка количества записей стажа
        /// В случае ошибнки возвращает false
        /// и то поле активити записи которое нельзя вносить в форму
        /// помечает ошибкой
        /// </summary>
        /// <returns>Результат проверки</returns>
        private bool ValidateActivityPeriodsCount()
        {
            // Initial, correction and pension forms allow any number of rows. Rejection and the
            // debt forms need exactly one. With zero rows the check fails but no row exists to
            // carry the message, and PU6Type.None always fails.
            bool rezult = false;
            switch (PU6Type)
            {
                case PU6Type.Initial:
                case PU6Type.Correction:
                case PU6Type.PensionAssignment:
                    //количество записей не регулируется
                    rezult = true;
                    break;
                case PU6Type.Rejection:
                    if (ActivityPeriods.Count == 1)
                    {
                        rezult = true;
                    }
                    if (!rezult)
                    {
                        foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                        {
                            AddErrorInActivityPeriodsDictionary(activityPeriod, "", "В отменяющей форме может быть только одна запись о стаже.");
                        }
                    }
                    break;
                case PU6Type.InitialDebt:
                case PU6Type.PensionAssignmentDebt:
                case PU6Type.CorrectionDebt:
                    if (ActivityPeriods.Count == 1)
                    {
                        rezult = true;
                    }
                    if (!rezult)
                    {
                        foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                        {
                            AddErrorInActivityPeriodsDictionary(activityPeriod, "", "В данном типе формы может быть только одна запись о стаже.");
                        }
                    }
                    break;
                default:break;
            }
            return rezult;
        }

        /// <summary>
        /// Проверяет записи стажа
        /// </summary>
        /// <param name="activityPeriod">Проверяемая модель</param>
        /// <returns>Результат проверки</returns>
        private bool AreValidActivityPeriodDates(ActivityPeriodViewModel activityPeriod)
        {
            // Picks the date rules by form type. A type not listed here, such as None, fails every
            // row without adding an error.
            bool rezult = false;
            switch (PU6Type)
            {
                case PU6Type.Initial:
                case PU6Type.PensionAssignment:
                    rezult = AreValidActivityPeriodDatesInInitialOrPensionPU6Form(activityPeriod);
                    break;
                case PU6Type.Correction:
                    rezult = AreValidActivityPeriodDatesInCorrectionPU6Form(activityPeriod);
                    break;
                case PU6Type.Rejection:
                case PU6Type.InitialDebt:
                case PU6Type.PensionAssignmentDebt:
                case PU6Type.CorrectionDebt:
                    //валидация для отменяющей формы
                    rezult = AreValidActivityPeriodDatesInRejectionPU6Form(activityPeriod);
                    break;
            }
            return rezult;
        }

        private bool AreValidActivityPeriodDatesInRejectionPU6Form(ActivityPeriodViewModel currentActivityPeriod)
        {
            bool rezult = true;
            // For rejection and debt forms a row must have no dates. The message differs only in
            // wording between rejection and the debt types.
            if (currentActivityPeriod.DateFrom != null)
            {
                if (PU6Type == PU6Type.Rejection)
                {
                    AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Для типа формы отменяющая дата начала не заполняется.");
                }
                else
                {
                    AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Данное поле должно быть пустым.");
                }
                rezult = false;
            }
            if (currentActivityPeriod.DateTo != null)
            {
                if (PU6Type == PU6Type.Rejection)
                {
                    AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Для типа формы отменяющая дата окончания не заполняется.");
                }
                else
                {
                    AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Данное поле должно быть пустым.");
                }
                rezult = false;
            }

            return rezult;
        }

        /// <summary>
        /// Проверяет записи в форме начальной или пенсионной по начальной ПУ6
        /// Так же запоняет ошибки в список
        /// activityPeriodsDictError
        /// </summary>
        /// <param name="currentActivityPeriod">запись для проверки</param>
        /// <returns>Результат проверки</returns>
        private bool AreValidActivityPeriodDatesInInitialOrPensionPU6Form(ActivityPeriodViewModel currentActivityPeriod)
        {
            bool rezult  = true;
            // Initial and pension rows must have both dates.
            if (currentActivityPeriod.DateFrom == null)
            {
                AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Начало периода работы должно быть заполнено.");
                rezult = false;
            }
            if (currentActivityPeriod.DateTo == null)
            {
                AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Окончание периода работы должно быть заполнено.");
                rezult = false;
            }
            //Проверка записи стажа
            //должна быть в границах квартала
            if (currentActivityPeriod.DateFrom < this.StartQuarterDateTime || currentActivityPeriod.DateFrom > this.EndQuarterDateTime)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Период деятельности выходит за границы текущего квартала.");
                rezult = false;
            }
            if (currentActivityPeriod.DateTo < this.StartQuarterDateTime || currentActivityPeriod.DateTo > this.EndQuarterDateTime)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Период деятельности выходит за границы текущего квартала.");
                rezult = false;
            }
            // Comparisons with a null date evaluate to false, so a missing date triggers only its
            // required-field error above and none of the range or order errors.
            if (currentActivityPeriod.DateFrom > currentActivityPeriod.DateTo)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Начало периода позже конца периода.");
                rezult = false;
            }

            // Rows overlap when either end of the current row falls inside another complete row.
            // For example, 5–20 Jan against 15–31 Jan overlaps, since 15 Jan lies within 5–20 Jan.
            // Both rows are flagged, because each one is checked against the other in turn.
            if (ActivityPeriods.Count > 1)
            {
                foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                {
                    if (currentActivityPeriod == activityPeriod)
                    {
                        continue;
                    }

                    if (
                        currentActivityPeriod.DateFrom != null && currentActivityPeriod.DateTo != null &&
                        activityPeriod.DateFrom != null
                        && activityPeriod.DateTo != null
                        && (currentActivityPeriod.DateFrom >= activityPeriod.DateFrom &&
                        currentActivityPeriod.DateFrom <= activityPeriod.DateTo
                        || currentActivityPeriod.DateTo >= activityPeriod.DateFrom &&
                        currentActivityPeriod.DateTo <= activityPeriod.DateTo)
                        )
                    {
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Пересечение с другим периодом деятельности.");
                        rezult = false;
                    }
                }
                
            }
            #region Проверка попадает ли наш период в актуальный период по профессии
            // Checked only when actual periods were loaded and the row has both dates. The row
            // passes if one actual period contains the whole row. Otherwise it fails unless the
            // form is filed under a conclusion.
            if (ActualPeriods != null)
            {
                Period currentQuarter = new Period(this.StartQuarterDateTime, this.EndQuarterDateTime);
                List<Period> crossActivityPeriods = new List<Period>();
                bool cross = false;
                if (currentActivityPeriod.DateFrom != null && currentActivityPeriod.DateTo != null)
                {
                    DateTime dateFrom = currentActivityPeriod.DateFrom ?? DateTime.MinValue;
                    DateTime dateTo = currentActivityPeriod.DateTo ?? DateTime.MinValue;
                    foreach (Period activePeriod in ActualPeriods)
                    {
                        if (activePeriod.Contains(new Period(dateFrom, dateTo)))
                        {
                            cross = true;
                            break;
                        }
                        else
                        {
                            // Actual periods that cross the current quarter are gathered for the
                            // message. Only the periods tested before a containing one is found
                            // get gathered, but a failing row tests them all.
                            if (activePeriod.IsCross(currentQuarter))
                            {
                                crossActivityPeriods.Add(activePeriod);
                            }
                        }
                    }
                    if (!cross && !IsConclusionEnabled)
                    {
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Данный период не соответствует актуальному периоду профессии по перечню.");
                        StringBuilder allCrossPeriods = new StringBuilder("Актуальный период профессии по перечню равен:");
                        foreach (Period crossActivityPeriod in crossActivityPeriods)
                        {
                            allCrossPeriods.Append(crossActivityPeriod.ToString());
                            allCrossPeriods.Append(",");
                        }
                        // The last character is dropped before the full stop is added. With no
                        // crossing periods this removes the colon of the heading itself.
                        allCrossPeriods.Remove(allCrossPeriods.Length - 1, 1);
                        allCrossPeriods.Append(".");
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", allCrossPeriods.ToString());
                        rezult = false;
                    }
                }
            }
            #endregion
            return rezult;
        }

        /// <summary>
        /// Проверяет записи в корректирующей форме ПУ6
        /// Так же запоняет ошибки в список
        /// activityPeriodsDictError
        /// </summary>
        /// <param name="currentActivityPeriod">запись для проверки</param>
        /// <returns>Результат проверки</returns>
        private bool AreValidActivityPeriodDatesInCorrectionPU6Form(ActivityPeriodViewModel currentActivityPeriod)
        {
            bool rezult = true;
            // In a correction form a single row may have both dates empty. Once one date is
            // filled, or there is more than one row, both become required. The remaining checks
            // match the initial form.
            if (currentActivityPeriod.DateFrom == null && (currentActivityPeriod.DateTo != null || ActivityPeriods.Count > 1))
            {
                AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Начало периода работы должно быть заполнено.");
                rezult = false;
            }
            if (currentActivityPeriod.DateTo == null && (currentActivityPeriod.DateFrom != null || ActivityPeriods.Count > 1))
            {
                AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Окончание периода работы должно быть заполнено.");
                rezult = false;
            }
            //Проверка записи стажа
            //должна быть в границах квартала
            if (currentActivityPeriod.DateFrom < this.StartQuarterDateTime || currentActivityPeriod.DateFrom > this.EndQuarterDateTime)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateFrom", "Период деятельности выходит за границы текущего квартала.");
                rezult = false;
            }
            if (currentActivityPeriod.DateTo < this.StartQuarterDateTime || currentActivityPeriod.DateTo > this.EndQuarterDateTime)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "DateTo", "Период деятельности выходит за границы текущего квартала.");
                rezult = false;
            }
            if (currentActivityPeriod.DateFrom > currentActivityPeriod.DateTo)
            {
                this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Начало периода позже конца периода.");
                rezult = false;
            }

            // Overlap test identical to the initial form: an endpoint of the current row inside
            // another complete row.
            if (ActivityPeriods.Count > 1)
            {
                foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                {
                    if (currentActivityPeriod == activityPeriod)
                    {
                        continue;
                    }

                    if (
                        currentActivityPeriod.DateFrom != null && currentActivityPeriod.DateTo != null &&
                        activityPeriod.DateFrom != null
                        && activityPeriod.DateTo != null
                        && (currentActivityPeriod.DateFrom >= activityPeriod.DateFrom &&
                        currentActivityPeriod.DateFrom <= activityPeriod.DateTo
                        || currentActivityPeriod.DateTo >= activityPeriod.DateFrom &&
                        currentActivityPeriod.DateTo <= activityPeriod.DateTo)
                        )
                    {
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Пересечение с другим периодом деятельности.");
                        rezult = false;
                    }
                }
            }
            #region Проверка попадает ли наш период в актуальный период по профессии
            // Same actual-period check as the initial form, including the exemption for forms
            // under a conclusion.
            if (ActualPeriods != null)
            {
                Period currentQuarter = new Period(this.StartQuarterDateTime, this.EndQuarterDateTime);
                List<Period> crossActivityPeriods = new List<Period>();
                bool cross = false;
                if (currentActivityPeriod.DateFrom != null && currentActivityPeriod.DateTo != null)
                {
                    DateTime dateFrom = currentActivityPeriod.DateFrom ?? DateTime.MinValue;
                    DateTime dateTo = currentActivityPeriod.DateTo ?? DateTime.MinValue;
                    foreach (Period activePeriod in ActualPeriods)
                    {
                        if (activePeriod.Contains(new Period(dateFrom, dateTo)))
                        {
                            cross = true;
                            break;
                        }
                        else
                        {
                            if (activePeriod.IsCross(currentQuarter))
                            {
                                crossActivityPeriods.Add(activePeriod);
                            }
                        }
                    }
                    if (!cross && !IsConclusionEnabled)
                    {
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", "Данный период не соответствует актуальному периоду профессии по перечню.");
                        StringBuilder allCrossPeriods = new StringBuilder("Актуальный период профессии по перечню равен:");
                        foreach (Period crossActivityPeriod in crossActivityPeriods)
                        {
                            allCrossPeriods.Append(crossActivityPeriod.ToString());
                            allCrossPeriods.Append(",");
                        }
                        allCrossPeriods.Remove(allCrossPeriods.Length - 1, 1);
                        allCrossPeriods.Append(".");
                        this.AddErrorInActivityPeriodsDictionary(currentActivityPeriod, "", allCrossPeriods.ToString());
                        rezult = false;
                    }
                }
            }
            #endregion
            return rezult;
        }

        private bool ValidateExtra2()
        {
            // Rejection forms skip extras validation. Other types check each row by
            // Extra2TypeForm, and a code without a rule (Nothing) is never checked.
            bool rezult = true;
            switch (PU6Type)
            {
                case PU6Type.Rejection:
                    break;
                case PU6Type.Initial:
                case PU6Type.Correction:
                case PU6Type.PensionAssignment:
                case PU6Type.InitialDebt:
                case PU6Type.PensionAssignmentDebt:
                case PU6Type.CorrectionDebt:
                    foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
                    {
                        switch (this.Extra2TypeForm)
                        {
                            case Extra2Type.Nothing:
                                break;
                            case Extra2Type.Day:
                                // Day and hour extras are required only for non-debt forms. Both
                                // messages go under the same column and are joined by a line
                                // break.
                                if (PU6Type != PU6Type.InitialDebt && PU6Type != PU6Type.PensionAssignmentDebt &&
                                    PU6Type != PU6Type.CorrectionDebt)
                                {
                                    if (activityPeriod.Extra1 == null)
                                    {
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1",
                                            "Дополнительный показатель 2.1 должен быть заполнен.");
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1", "Необходимо ввести количество дней.");
                                        rezult = false;
                                    }
                                }
                                break;
                            case Extra2Type.HourMinute:
                                if (PU6Type != PU6Type.InitialDebt && PU6Type != PU6Type.PensionAssignmentDebt &&
                                    PU6Type != PU6Type.CorrectionDebt)
                                {
                                    if (activityPeriod.Extra1 == null)
                                    {
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1",
                                            "Дополнительный показатель 2.1 должен быть заполнен.");
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1",
                                            "Необходимо ввести количество часов(не более 999).");
                                        rezult = false;
                                    }
                                    if (activityPeriod.Extra2 == null)
                                    {
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra2",
                                            "Дополнительный показатель 2.2 должен быть заполнен.");
                                        AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra2",
                                            "Необходимо ввести количество минут от 0 до 59.");
                                        rezult = false;
                                    }
                                }
                                break;
                            case Extra2Type.Route:
                                // A route indicator must be 1 or 2 for every non-rejection type,
                                // debt forms included. An empty value fails as well.
                                if (activityPeriod.Extra1 != 1 && activityPeriod.Extra1 != 2)
                                {
                                    AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1",
                                        "Недопустимое значение дополнительного показателя 2.1.");
                                    AddErrorInActivityPeriodsDictionary(activityPeriod, "Extra1",
                                        "Необходимо ввести 1 или 2(1 - городской маршрут, 2 - пригородный маршрут).");
                                    rezult = false;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    break;
                default:break;
            }
            return rezult;
        }

        private bool ValidateActivityTypeCode()
        {
            bool rezult = true;

            bool isOkCode = true;
            List<string> actTypeCodes = new List<string>();
            // Every row needs a code, and all coded rows must share one distinct code. For
            // example, rows coded A, A and B give two distinct codes, so all three rows are
            // flagged. Empty-coded rows get only the required-field error.
            foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
            {
                if (string.IsNullOrEmpty(activityPeriod.ActivityTypeCode))
                {
                    AddErrorInActivityPeriodsDictionary(activityPeriod, "ActivityTypeCode", "Код вида деятельности должен быть заполнен.");
                    rezult = false;
                }
                if (!string.IsNullOrEmpty(activityPeriod.ActivityTypeCode))
                {
                    if (!actTypeCodes.Contains(activityPeriod.ActivityTypeCode))
                        actTypeCodes.Add(activityPeriod.ActivityTypeCode);
                }
            }
            if (actTypeCodes.Count > 1)
            {
                isOkCode = false;
            }
            foreach (ActivityPeriodViewModel activityPeriod in ActivityPeriods)
            {
                if (!string.IsNullOrEmpty(activityPeriod.ActivityTypeCode) && !isOkCode)
                {
                    AddErrorInActivityPeriodsDictionary(activityPeriod, "ActivityTypeCode", "В одной форме не могут одновременно " +
                        "содержаться данные коды вида деятельности.");
                    rezult = false;
                }
            }
            return rezult;
        }

        private void AddErrorInActivityPeriodsDictionary(ActivityPeriodViewModel key, string columnName, string error)
        {
            // Errors are kept per row and per column, with "" used for errors that apply to the
            // whole row. A second error for the same column is appended after a line break instead
            // of replacing the first.
            if (activityPeriodsDictError.ContainsKey(key))
            {

                if (activityPeriodsDictError[key].ContainsKey(columnName))
                {
                    activityPeriodsDictError[key][columnName] = activityPeriodsDictError[key][columnName] + Environment.NewLine + error;
                }
                else
                {
                    activityPeriodsDictError[key].Add(columnName, error);
                }

            }
            else
            {
                activityPeriodsDictError.Add(key, new Dictionary<string, string>());
                activityPeriodsDictError[key].Add(columnName, error);
            }
        }

        private void RemoveErrorInActivityPeriodsDictionary(ActivityPeriodViewModel key, string columnName)
        {
            // When the named column has an error, every column's errors for that row are removed,
            // not only the named one.
            if (activityPeriodsDictError.ContainsKey(key))
            {
                if (activityPeriodsDictError[key].ContainsKey(columnName))
                {
                    activityPeriodsDictError[key].Clear();
                }
            }
        }
        /// <summary>
        /// Функция возвращает какие доп поля будут активны
        /// </summary>
        /// <param name="activityTypeCode">код активности</param>
        /// <returns>результат</returns>
        public static Extra2Type GetExtra2Type(string activityTypeCode)
        {
            // A code absent from the rule table yields Nothing. A null code would throw on the
            // dictionary lookup.
            Extra2Type result = Extra2Type.Nothing;
            if (dictionaryRuleForExtra2.ContainsKey(activityTypeCode))
                result = (Extra2Type)dictionaryRuleForExtra2[activityTypeCode];
            return result;
        }

        /// <summary>
        /// Возвращает список подходящих кодов активностей
        /// </summary>
        /// <param name="activityTypeCode">вид деятельности на который идёт исключение</param>
        /// <returns>список подходящих кодов активностей</returns>
        public static List<string> GetCompatibleActivityTypeCodes(string activityTypeCode)
        {
            if (dictionaryRuleForChooseActivity.ContainsKey(activityTypeCode))
            {
                List<string> result = dictionaryRuleForChooseActivity[activityTypeCode];
                // Returns a copy, so callers such as FillChoosedActivityTypeCodes cannot alter the
                // shared static rule list. A code that heads no group yields a list holding just
                // itself.
                return new List<string>(result);
            }
            return new List<string> { activityTypeCode };
        }

        /// <summary>
        /// получить все ошибки в списке стажей
        /// </summary>
        /// <returns>все ошибки</returns>
        public string GetActivityPeriodsError()
        {
            // Reads only the row errors gathered by the latest ValidateActivities run, one line
            // per column entry. Multiple messages for a column are already joined with line
            // breaks.
            StringBuilder result = new StringBuilder();
            foreach (ActivityPeriodViewModel activityPeriod in activityPeriodsDictError.Keys)
            {
                foreach (string value in activityPeriodsDictError[activityPeriod].Values)
                {
                    result.AppendLine(value);
                }
            }

            return result.ToString();
        }
        /// <summary>
        /// получить все ошибки
        /// </summary>
        /// <returns></returns>
        public string GetAllErrors()
        {
            // Merges the form-level errors from the errors field with all row errors. Distinct
            // drops duplicates by whole string, so a message repeated for several rows is shown
            // once, while a joined multi-line entry counts as one string.
            StringBuilder result = new StringBuilder();
            List<string> errorsAll = new List<string>();
            errorsAll.AddRange(errors.Values);
            foreach (KeyValuePair<ActivityPeriodViewModel, Dictionary<string, string>> keyValue in activityPeriodsDictError)
            {
                errorsAll.AddRange(keyValue.Value.Values);
            }
            var modifiedErrorsAll = errorsAll.Distinct();
            foreach (string errorOne in modifiedErrorsAll)
            {
                result.AppendLine(errorOne);
            }
            return result.ToString();
        }
        /// <summary>
        /// Очистка ошибок на первой странице, при переходе на вторую
        /// </summary>
        public void ClearErrorsInChargeStep()
        {
            // Only the paid-total error is cleared, so CheckFillContribution can set it again from
            // a clean state.
            RemoveError("Contribution");
        }

        public void CleanCharges()
        {
            // Empties the payment of every charge row, the totals row included, while leaving
            // contributions untouched.
            foreach (ChargeViewModel charge in Charges)
            {
                charge.PaymentSum = null;
            }
        }
    }
}
