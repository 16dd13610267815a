/*
 * Holds the bindable state of one PU-6 form. The constructor fills the fixed choice lists and lays
 * out thirteen charge rows, twelve months followed by a totals row. It also creates the
 * data-access objects and reads the payer's conclusion setting. LoadFromPU6 copies a stored DTO
 * into the properties, turning the DTO's sentinel "null" values into C# nulls. GetDTO reverses the
 * mapping and copies the form-level profession data onto every period row. Ids taken from a loaded
 * form are carried unchanged into GetDTO, and charge rows are addressed by month number minus one,
 * so the row order must not change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Модель представления формы ПУ-6: значения формы, списки для выбора и начисления по месяцам.
    /// Сама по себе служит для просмотра формы; ввод и проверки - в EditPU6ViewModel
    /// </summary>
    public class PU6ViewModel : ViewModelBase
    {
        /// <summary>
        /// Названия месяцев строк начислений; последняя строка - итоги
        /// </summary>
        private static readonly string[] months = { "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь", "Июль",
            "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь", "ИТОГО" };

        /// <summary>
        /// Значения загруженной формы, которые не вводятся, но сохраняются с ней
        /// </summary>
        private long pu6Id = BaseDTO.Long_NullValue;
        /// <summary>
        /// Like pu6Id, these start at the BaseDTO sentinel values. A model that never loaded a form
        /// therefore gives GetDTO sentinel ids, and only LoadFromPU6 overwrites them.
        /// </summary>
        private long pu6PackId = BaseDTO.Long_NullValue;
        private long pupId = BaseDTO.Long_NullValue;
        private int payerId = BaseDTO.Int_NullValue;

        /// <summary>
        /// Backing fields for the bindable properties below. Each setter compares with the old
        /// value and raises PropertyChanged only on a real change.
        /// </summary>
        private long personId;
        private string ensuranceNumber;
        private string lastName;
        private string firstName;
        private string middleName;
        private string phone;
        private int year;
        private int quarter;
        private PU6Type pu6Type;
        private DateTime fillDate;
        private bool isFormByConclusion;
        private PU6ProfessionModel profession;
        private PU6SpecialMarkModel specialMark;
        private string activityTypeCode;
        private TariffViewModel tariff;
        /// <summary>
        /// The totals are nullable so an empty cell stays empty; GetDTO turns null into the decimal
        /// sentinel.
        /// </summary>
        private decimal? contribution;
        private decimal? paymentSum;
        private decimal? contributionSum;
        private int? extra21Sum;
        private int? extra22Sum;

        /// <summary>
        /// Ошибка ввода, относящаяся к свойству модели
        /// </summary>
        public event EventHandler<PU6InfoEventArgs> ViewModelError;

        /// <summary>
        /// Подсказка, относящаяся к свойству модели
        /// </summary>
        public event EventHandler<PU6InfoEventArgs> ViewModelInfo;

        #region Доступ к данным

        /// <summary>
        /// The constructor assigns these; being settable, they can be swapped for other
        /// implementations of the same interfaces after construction.
        /// </summary>
        public IPU6SpecialMarkDB SpecialMarkDB { get; set; }
        public IPU6ProfessionDB ProfessionCodeDB { get; set; }
        public IPU6ActivityTypeCodeDB ActivityTypeCodeDB { get; set; }
        public IPersonDB PersonDB { get; set; }
        public IClientPersonDB ClientPersonDB { get; set; }

        #endregion

        #region Значения формы

        /// <summary>
        /// ЗЛ из журнала
        /// </summary>
        public long PersonId
        {
            get { return personId; }
            set
            {
                // Long comparison: reassigning the same person id raises no event.
                if (personId != value)
                {
                    personId = value;
                    NotifyPropertyChanged("PersonId");
                }
            }
        }

        /// <summary>
        /// Страховой номер
        /// </summary>
        public string EnsuranceNumber
        {
            get { return ensuranceNumber; }
            set
            {
                // Equal strings raise nothing; null and empty count as different values.
                if (ensuranceNumber != value)
                {
                    ensuranceNumber = value;
                    NotifyPropertyChanged("EnsuranceNumber");
                }
            }
        }

        /// <summary>
        /// Фамилия
        /// </summary>
        public string LastName
        {
            get { return lastName; }
            set
            {
                if (lastName != value)
                {
                    lastName = value;
                    NotifyPropertyChanged("LastName");
                }
            }
        }

        /// <summary>
        /// Имя
        /// </summary>
        public string FirstName
        {
            get { return firstName; }
            set
            {
                if (firstName != value)
                {
                    firstName = value;
                    NotifyPropertyChanged("FirstName");
                }
            }
        }

        /// <summary>
        /// Отчество
        /// </summary>
        public string MiddleName
        {
            get { return middleName; }
            set
            {
                if (middleName != value)
                {
                    middleName = value;
                    NotifyPropertyChanged("MiddleName");
                }
            }
        }

        /// <summary>
        /// Телефон
        /// </summary>
        public string Phone
        {
            get { return phone; }
            set
            {
                if (phone != value)
                {
                    phone = value;
                    NotifyPropertyChanged("Phone");
                }
            }
        }

        /// <summary>
        /// Отчетный год
        /// </summary>
        public int Year
        {
            get { return year; }
            set
            {
                // A Year of 0, the default before any load, is treated by InitYearsDataSource as
                // "no year" and is not added to the list.
                if (year != value)
                {
                    year = value;
                    NotifyPropertyChanged("Year");
                }
            }
        }

        /// <summary>
        /// Отчетный квартал
        /// </summary>
        public int Quarter
        {
            get { return quarter; }
            set
            {
                if (quarter != value)
                {
                    quarter = value;
                    NotifyPropertyChanged("Quarter");
                }
            }
        }

        /// <summary>
        /// Тип формы
        /// </summary>
        public PU6Type PU6Type
        {
            get { return pu6Type; }
            set
            {
                // Enum comparison by value; reassigning the current type is ignored.
                if (pu6Type != value)
                {
                    pu6Type = value;
                    NotifyPropertyChanged("PU6Type");
                }
            }
        }

        /// <summary>
        /// Дата заполнения
        /// </summary>
        public DateTime FillDate
        {
            get { return fillDate; }
            set
            {
                if (fillDate != value)
                {
                    fillDate = value;
                    NotifyPropertyChanged("FillDate");
                }
            }
        }

        /// <summary>
        /// Форма заполняется по заключению
        /// </summary>
        public bool IsFormByConclusion
        {
            get { return isFormByConclusion; }
            set
            {
                if (isFormByConclusion != value)
                {
                    isFormByConclusion = value;
                    NotifyPropertyChanged("IsFormByConclusion");
                    // IsConclusionEnabled is derived from this flag, so bound controls must be
                    // told that it changed as well. IsConclusionAvailableForPayer is set only in
                    // the constructor and never raises an event.
                    NotifyPropertyChanged("IsConclusionEnabled");
                }
            }
        }

        /// <summary>
        /// Плательщику доступно заполнение форм по заключению
        /// </summary>
        public bool IsConclusionAvailableForPayer { get; private set; }

        /// <summary>
        /// Форма заполняется по заключению, и плательщику это доступно
        /// </summary>
        public bool IsConclusionEnabled
        {
            // Example: when the payer lacks the feature and the form is marked by conclusion, this
            // yields false. GetDTO then saves ByConclusion as false, so the flag is silently
            // dropped on save.
            get { return IsConclusionAvailableForPayer && IsFormByConclusion; }
        }

        /// <summary>
        /// Профессия
        /// </summary>
        public PU6ProfessionModel Profession
        {
            get { return profession; }
            set
            {
                // object.Equals handles null on either side and otherwise defers to the type's own
                // Equals. Whether a new instance with the same contents counts as a change depends
                // on PU6ProfessionModel.
                if (!Equals(profession, value))
                {
                    profession = value;
                    NotifyPropertyChanged("Profession");
                }
            }
        }

        /// <summary>
        /// Особые показатели
        /// </summary>
        public PU6SpecialMarkModel SpecialMark
        {
            get { return specialMark; }
            set
            {
                // Same Equals-based check as Profession; LoadFromPU6 always assigns a new instance
                // here.
                if (!Equals(specialMark, value))
                {
                    specialMark = value;
                    NotifyPropertyChanged("SpecialMark");
                }
            }
        }

        /// <summary>
        /// Код вида деятельности
        /// </summary>
        public string ActivityTypeCode
        {
            get { return activityTypeCode; }
            set
            {
                if (activityTypeCode != value)
                {
                    activityTypeCode = value;
                    NotifyPropertyChanged("ActivityTypeCode");
                }
            }
        }

        /// <summary>
        /// Тариф
        /// </summary>
        public TariffViewModel Tariff
        {
            get { return tariff; }
            set
            {
                // LoadFromPU6 always assigns a new TariffViewModel, so Tariff is non-null after a
                // load; before any load it is null.
                if (!Equals(tariff, value))
                {
                    tariff = value;
                    NotifyPropertyChanged("Tariff");
                }
            }
        }

        /// <summary>
        /// Итого уплачено взносов
        /// </summary>
        public decimal? Contribution
        {
            get { return contribution; }
            set
            {
                // Nullable decimal comparison: null to null raises nothing, and null to 0 is a
                // change.
                if (contribution != value)
                {
                    contribution = value;
                    NotifyPropertyChanged("Contribution");
                }
            }
        }

        /// <summary>
        /// Итого начислено выплат
        /// </summary>
        public decimal? PaymentSum
        {
            get { return paymentSum; }
            set
            {
                if (paymentSum != value)
                {
                    paymentSum = value;
                    NotifyPropertyChanged("PaymentSum");
                }
            }
        }

        /// <summary>
        /// Итого начислено взносов
        /// </summary>
        public decimal? ContributionSum
        {
            get { return contributionSum; }
            set
            {
                if (contributionSum != value)
                {
                    contributionSum = value;
                    NotifyPropertyChanged("ContributionSum");
                }
            }
        }

        /// <summary>
        /// Итог дополнительного показателя 2.1 по записям о стаже
        /// </summary>
        public int? Extra21Sum
        {
            get { return extra21Sum; }
            set
            {
                if (extra21Sum != value)
                {
                    extra21Sum = value;
                    NotifyPropertyChanged("Extra21Sum");
                }
            }
        }

        /// <summary>
        /// Итог дополнительного показателя 2.2 по записям о стаже
        /// </summary>
        public int? Extra22Sum
        {
            get { return extra22Sum; }
            set
            {
                if (extra22Sum != value)
                {
                    extra22Sum = value;
                    NotifyPropertyChanged("Extra22Sum");
                }
            }
        }

        #endregion

        #region Списки

        /// <summary>
        /// The class never replaces these lists after the constructor, only clears and refills some
        /// of them in place. Controls bound to them therefore stay attached.
        /// </summary>
        public BindingList<YearViewModel> YearDataSource { get; private set; }
        public BindingList<QuarterViewModel> QuarterDataSource { get; private set; }
        public BindingList<PU6TypeViewModel> PU6TypeDataSource { get; private set; }
        public BindingList<ProfessionViewModel> ProfessionCodeDataSource { get; private set; }
        public BindingList<SpecialMarkViewModel> SpecialMarkDataSource { get; private set; }
        public BindingList<ActivityTypeCodeViewModel> ActivityTypeCodeDataSource { get; private set; }
        public BindingList<TariffViewModelWrap> TariffDataSource { get; private set; }

        /// <summary>
        /// Коды видов деятельности, которые можно указать в записях о стаже
        /// </summary>
        public BindingList<ActivityTypeCodeViewModel> ChoosedActivityTypeCodes { get; private set; }

        /// <summary>
        /// Коды видов деятельности с тарифами, доступные выбранным профессии и особым показателям
        /// </summary>
        public List<ActivityTypeCode_Tariff> ActivityTypeCodes_Tariffs { get; private set; }

        /// <summary>
        /// Записи о стаже
        /// </summary>
        public BindingList<ActivityPeriodViewModel> ActivityPeriods { get; private set; }

        /// <summary>
        /// Начисления: 12 месяцев года и итоги (последняя строка)
        /// </summary>
        public BindingList<ChargeViewModel> Charges { get; private set; }

        #endregion

        /// <summary>
        /// Конструктор: пустые списки и доступ к данным
        /// </summary>
        public PU6ViewModel()
        {
            // Years stay empty until InitYearsDataSource runs; quarters 1 to 4 and the form types
            // are filled here once.
            YearDataSource = new BindingList<YearViewModel>();
            QuarterDataSource = new BindingList<QuarterViewModel>();
            for (int i = 1; i <= 4; i++)
            {
                QuarterDataSource.Add(new QuarterViewModel { Quarter = i });
            }
            PU6TypeDataSource = new BindingList<PU6TypeViewModel>();
            // Enum.GetValues returns the values in ascending numeric order; None is left out so it
            // cannot be chosen.
            foreach (PU6Type type in Enum.GetValues(typeof(PU6Type)))
            {
                if (type != PU6Type.None)
                {
                    PU6TypeDataSource.Add(new PU6TypeViewModel { PU6Type = type });
                }
            }
            ProfessionCodeDataSource = new BindingList<ProfessionViewModel>();
            SpecialMarkDataSource = new BindingList<SpecialMarkViewModel>();
            ActivityTypeCodeDataSource = new BindingList<ActivityTypeCodeViewModel>();
            TariffDataSource = new BindingList<TariffViewModelWrap>();
            ChoosedActivityTypeCodes = new BindingList<ActivityTypeCodeViewModel>();
            ActivityTypeCodes_Tariffs = new List<ActivityTypeCode_Tariff>();
            ActivityPeriods = new BindingList<ActivityPeriodViewModel>();
            Charges = new BindingList<ChargeViewModel>();
            // Indexes 0 to 11 hold months 1 to 12, and index 12 is the totals row. LoadFromPU6,
            // GetDTO and the totals handling all depend on this order.
            foreach (string month in months)
            {
                Charges.Add(new ChargeViewModel { Month = month });
            }

            // Every model builds its own data-access objects. PersonDB and ClientPersonDB receive
            // two separate instances of the same class.
            SpecialMarkDB = new PU6SpecialMarkDB();
            ProfessionCodeDB = new PU6ProfessionDB();
            ActivityTypeCodeDB = new PU6ActivityTypeCodeDB();
            PersonDB = new DAL.Client.PersonDB();
            ClientPersonDB = new DAL.Client.PersonDB();

            // Read once at construction; a model already created does not see later changes to
            // this setting.
            IsConclusionAvailableForPayer = new PayerDB().IsConclusionAvailableForPayer();
        }

        /// <summary>
        /// Модель для просмотра сохраненной формы
        /// </summary>
        public PU6ViewModel(PU6DTO pu6) : this()
        {
            // The chained constructor runs first, so the lists, charge rows and data-access
            // objects exist before LoadFromPU6 fills them.
            LoadFromPU6(pu6);
        }

        /// <summary>
        /// Годы, за которые в перечнях есть записи; год формы добавляется, если его среди них нет
        /// </summary>
        protected void InitYearsDataSource()
        {
            // The form's year is added when it is missing so that its combo box can still show it.
            // Sort keeps the list ascending, and a Year of 0 or below adds nothing.
            List<int> years = new VELLABEXRowDB().GetActualYears();
            if (Year > 0 && !years.Contains(Year))
            {
                years.Add(Year);
                years.Sort();
            }
            // The same list instance is refilled, so bound controls keep their data source; each
            // Add raises ListChanged.
            YearDataSource.Clear();
            foreach (int item in years)
            {
                YearDataSource.Add(new YearViewModel { Year = item });
            }
        }

        /// <summary>
        /// Заполнение модели значениями сохраненной формы
        /// </summary>
        protected void LoadFromPU6(PU6DTO pu6)
        {
            // The private ids are copied as they are, sentinels included, so GetDTO writes the
            // same ids back and the saved form keeps its identity.
            pu6Id = pu6.PU6Id;
            pu6PackId = pu6.PU6PackId;
            pupId = pu6.PUPId;
            payerId = pu6.PayerId;
            // Without a Person, the previous PersonId is kept, which is zero on a fresh model.
            if (pu6.Person != null)
            {
                PersonId = pu6.Person.PersonId;
            }
            EnsuranceNumber = pu6.EnsuranceNum;
            LastName = pu6.LName;
            FirstName = pu6.FName;
            MiddleName = pu6.MName;
            Phone = pu6.Phone;
            // Values go through the setters, so every PropertyChanged handler sees each field as
            // it loads. Year is set before any caller runs InitYearsDataSource with it.
            Year = pu6.Year;
            Quarter = pu6.Quarter;
            PU6Type = pu6.PU6Type;
            FillDate = pu6.FillDate;
            IsFormByConclusion = pu6.ByConclusion;

            // The complex doctor is fetched from the database only when the stored code is not the
            // sentinel; otherwise it stays null.
            Profession = new PU6ProfessionModel
            {
                Profession = pu6.ProfessionDTO,
                ComplexDoctor = BaseDTO.IsNullValue(pu6.ComplexDoctorCode) ? null : new ComplexDoctorDB().GetComplexDoctor(pu6.ComplexDoctorCode)
            };
            // Special marks are rebuilt from their codes alone; the other fields of the new
            // SpecialMarkDTO objects stay at their defaults.
            SpecialMark = new PU6SpecialMarkModel
            {
                SpecialMark1 = BaseDTO.IsNullValue(pu6.SpecialMark1) ? null : new SpecialMarkDTO { SpecialMarkCode = pu6.SpecialMark1 },
                SpecialMark2 = BaseDTO.IsNullValue(pu6.SpecialMark2) ? null : new SpecialMarkDTO { SpecialMarkCode = pu6.SpecialMark2 }
            };
            ActivityTypeCode = pu6.ActivityTypeCode;
            // Tariff becomes a new object whatever is stored, so the month rows below can read
            // Tariff.Tariff without a null check.
            Tariff = new TariffViewModel { Tariff = BaseDTO.Nvl(pu6.Tariff, 0) };
            Contribution = ToNullable(pu6.Contribution);
            PaymentSum = ToNullable(pu6.PaymentSum);
            ContributionSum = ToNullable(pu6.ContributionSum);

            // Clearing first keeps a repeated load from duplicating rows. Each period shows the
            // form-level profession name, not a name of its own.
            ActivityPeriods.Clear();
            foreach (ActivityPeriodDTO period in pu6.ActivityPeriods)
            {
                ActivityPeriods.Add(new ActivityPeriodViewModel
                {
                    DateFrom = BaseDTO.IsNullValue(period.DateFrom) ? (DateTime?)null : period.DateFrom,
                    DateTo = BaseDTO.IsNullValue(period.DateTo) ? (DateTime?)null : period.DateTo,
                    ActivityTypeCode = period.ActivityTypeCode,
                    ProfessionCode = period.ProfessionCodeText,
                    ProfessionName = Profession.ToProfessionNameString(),
                    SpecialMark1 = period.SpecialMark1,
                    SpecialMark2 = period.SpecialMark2,
                    Extra1 = BaseDTO.IsNullValue(period.Extra1) ? (int?)null : period.Extra1,
                    Extra2 = BaseDTO.IsNullValue(period.Extra2) ? (int?)null : period.Extra2
                });
            }

            // Month picks the row at index Month - 1. Month 13 would land on the totals row, and a
            // month below 1 or above 13 would throw ArgumentOutOfRangeException.
            foreach (ContributionDTO contributionDTO in pu6.Contributions)
            {
                ChargeViewModel charge = Charges[contributionDTO.Month - 1];
                charge.Tariff = Tariff.Tariff;
                charge.PaymentSum = ToNullable(contributionDTO.PaymentSum);
                // Setting Tariff and PaymentSum recomputes ContributionSum, so the stored figure
                // is assigned last and wins. Example: tariff 1 and payment 1000.50 compute 10.01,
                // but a stored 10.00 replaces it.
                charge.ContributionSum = ToNullable(contributionDTO.ContributionSum);
            }
            // The totals row takes the form-level totals rather than a sum of the months. Its own
            // tariff is left at the decimal default of 0, so setting PaymentSum first computes 0,
            // which the next line overwrites.
            Charges[Charges.Count - 1].PaymentSum = PaymentSum;
            Charges[Charges.Count - 1].ContributionSum = ContributionSum;
        }

        /// <summary>
        /// Форма ПУ-6 со значениями модели; у загруженной формы сохраняется ее ИД
        /// </summary>
        public PU6DTO GetDTO()
        {
            // Nulls become BaseDTO sentinels again. A null Tariff gives the decimal sentinel, and
            // the ids are either the loaded ones or sentinels for a new form.
            PU6DTO pu6 = new PU6DTO
            {
                PU6Id = pu6Id,
                PU6PackId = pu6PackId,
                PUPId = pupId,
                PayerId = payerId,
                PU6Type = PU6Type,
                EnsuranceNum = EnsuranceNumber,
                LName = LastName,
                FName = FirstName,
                MName = MiddleName,
                Year = Year,
                Quarter = Quarter,
                Tariff = Tariff != null ? Tariff.Tariff : BaseDTO.Decimal_NullValue,
                PaymentSum = PaymentSum ?? BaseDTO.Decimal_NullValue,
                ContributionSum = ContributionSum ?? BaseDTO.Decimal_NullValue,
                Contribution = Contribution ?? BaseDTO.Decimal_NullValue,
                FillDate = FillDate,
                Phone = Phone,
                ActivityTypeCode = ActivityTypeCode,
                ByConclusion = IsConclusionEnabled
            };

            // Without a profession, every profession field keeps the DTO's default, and the period
            // rows below copy those defaults.
            if (Profession != null && Profession.Profession != null)
            {
                ProfessionDTO professionDTO = Profession.Profession;
                pu6.ProfessionDTO = professionDTO;
                pu6.IsOKRB = professionDTO.IsOKRBProfession;
                // One ProfessionID goes either to ProfessionId or to VELLABEXProfessionId,
                // depending on IsOKRBProfession; the other field keeps its default.
                if (pu6.IsOKRB)
                {
                    pu6.ProfessionId = professionDTO.ProfessionID;
                }
                else
                {
                    pu6.VELLABEXProfessionId = professionDTO.ProfessionID;
                }
                pu6.ProfessionCode = professionDTO.OKRBCode;
                pu6.ProfessionSubCode = professionDTO.Subcode;
                pu6.ProfessionDetailCode = professionDTO.ProfessionDetailCode;
                if (professionDTO.ProfessionDetail != null)
                {
                    pu6.ProfessionDetailId = professionDTO.ProfessionDetail.ProfessionDetailID;
                }
                pu6.ComplexDoctorCode = professionDTO.ComplexDoctorCode;
            }
            // A null SpecialMark leaves both codes at the DTO defaults; a missing mark inside it
            // becomes the string sentinel.
            if (SpecialMark != null)
            {
                pu6.SpecialMark1 = SpecialMark.SpecialMark1 != null ? SpecialMark.SpecialMark1.SpecialMarkCode : BaseDTO.String_NullValue;
                pu6.SpecialMark2 = SpecialMark.SpecialMark2 != null ? SpecialMark.SpecialMark2.SpecialMarkCode : BaseDTO.String_NullValue;
            }

            // Each period copies the form-level profession fields, so they always match the form.
            // Only the dates, activity code, profession text, special marks and extras come from
            // the row, with empty strings and nulls turned into sentinels.
            foreach (ActivityPeriodViewModel period in ActivityPeriods)
            {
                pu6.ActivityPeriods.Add(new ActivityPeriodDTO(pu6)
                {
                    PU6Id = pu6.PU6Id,
                    PUPId = pu6.PUPId,
                    DateFrom = period.DateFrom ?? BaseDTO.DateTime_NullValue,
                    DateTo = period.DateTo ?? BaseDTO.DateTime_NullValue,
                    ActivityTypeCode = period.ActivityTypeCode,
                    ProfessionCodeText = period.ProfessionCode,
                    ProfessionCode = pu6.ProfessionCode,
                    ProfessionSubCode = pu6.ProfessionSubCode,
                    ProfessionDetailCode = pu6.ProfessionDetailCode,
                    ComplexDoctorCode = pu6.ComplexDoctorCode,
                    IsOKRB = pu6.IsOKRB,
                    VELLABEXProfessionId = pu6.VELLABEXProfessionId,
                    ProfessionId = pu6.ProfessionId,
                    ProfessionDetailId = pu6.ProfessionDetailId,
                    SpecialMark1 = string.IsNullOrEmpty(period.SpecialMark1) ? BaseDTO.String_NullValue : period.SpecialMark1,
                    SpecialMark2 = string.IsNullOrEmpty(period.SpecialMark2) ? BaseDTO.String_NullValue : period.SpecialMark2,
                    Extra1 = period.Extra1 ?? BaseDTO.Int_NullValue,
                    Extra2 = period.Extra2 ?? BaseDTO.Int_NullValue
                });
            }

            // строки месяцев с суммами; строка итогов в форму не входит
            for (int i = 0; i < Charges.Count - 1; i++)
            {
                // Months with a null payment produce no ContributionDTO. Month is the row index
                // plus one, and every saved month takes the form tariff rather than the row's own
                // Tariff.
                ChargeViewModel charge = Charges[i];
                if (charge.PaymentSum != null)
                {
                    pu6.Contributions.Add(new ContributionDTO
                    {
                        PU6Id = pu6.PU6Id,
                        PUPId = pu6.PUPId,
                        PayerId = pu6.PayerId,
                        Year = Year,
                        Month = i + 1,
                        Tariff = pu6.Tariff,
                        PaymentSum = charge.PaymentSum.Value,
                        ContributionSum = charge.ContributionSum ?? BaseDTO.Decimal_NullValue
                    });
                }
            }

            // The counts are taken after both lists are filled, so they match exactly what the DTO
            // carries.
            pu6.ActivityPeriodCount = pu6.ActivityPeriods.Count;
            pu6.ContributionCount = pu6.Contributions.Count;
            return pu6;
        }

        /// <summary>
        /// Сообщить об изменении свойства (например, чтобы обновить связанные с ним элементы)
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            // Public entry to the base notification; the name is passed on without checking it
            // against the properties.
            NotifyPropertyChanged(propertyName);
        }

        /// <summary>
        /// Показать подсказку к свойству модели
        /// </summary>
        public void RaiseViewModelInfo(string propertyName, string message)
        {
            // Without subscribers nothing happens. The property name travels with the message so
            // the view can show the hint next to the right control.
            ViewModelInfo?.Invoke(this, new PU6InfoEventArgs(propertyName, message));
        }

        private static decimal? ToNullable(decimal value)
        {
            // The BaseDTO decimal sentinel maps to null, and every other value is returned
            // unchanged.
            return BaseDTO.IsNullValue(value) ? (decimal?)null : value;
        }
    }
}
