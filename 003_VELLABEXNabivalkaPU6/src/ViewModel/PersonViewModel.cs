/*
 * Edits one insured person's number, last, first and middle name, and keeps two copies of them.
 * Person holds what the user typed. PersonInRightAlphabet holds the same fields after
 * LanguageConverter turns the number into Latin and the names into Cyrillic. Each setter stores
 * the raw value, refreshes its cached converted field, copies that into PersonInRightAlphabet,
 * reruns CheckData and then raises its notification. CheckData judges only the converted values,
 * sets a per-property error and derives SaveEnabled. The constructors only build the two copies,
 * so no validation happens until a property is first set.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using System;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    class PersonViewModel : ViewModelBase
    {
        /// <summary>
        /// These are cached converted values. CheckData and the validation helpers read them rather
        /// than Person, so each setter must refresh its field before calling CheckData.
        /// </summary>
        private string ensuranceNumLatin;
        private string lastNameCyrillic;
        private string firstNameCyrillic;
        private string middleNameCyrillic;
        private bool saveEnabled;

        /// <summary>
        /// ЗЛ с данными о номере фамилии, именем и отчеством в кириллице
        /// </summary>
        public PersonDTO PersonInRightAlphabet { get; private set; }

        /// <summary>
        /// ЗЛ
        /// </summary>
        private PersonDTO Person { get; set; }
        /// <summary>
        /// Страховой номер
        /// </summary>
        public string EnsuranceNum
        {
            get { return Person.EnsuranceNumber; }
            set
            {
                // When the binding writes back an unchanged value, the setter returns early and
                // skips conversion, validation and notification.
                if (Person.EnsuranceNumber != value)
                {
                    // страховой номер у ЗЛ не может быть null, он либо есть, либо пуст
                    if (value != null)
                    {
                        // Input is trimmed and upper-cased before storage, so " ab12 " is stored
                        // as "AB12". The getter then returns the normalised text, not what was
                        // typed.
                        Person.EnsuranceNumber = value.Trim().ToUpper();
                    }
                    else
                    {
                        Person.EnsuranceNumber = BaseDTO.GetNullValue(Person.MiddleName);
                    }
                    ensuranceNumLatin = LanguageConverter.GetLatinString(Person.EnsuranceNumber);
                    // If the Latin conversion yields null, the stored number is copied instead.
                    // ValidEnsuranceNumSymbolsAndLength uses the same fallback, but
                    // IsCorrectEnsuranceNum then fails because it needs a non-empty converted
                    // value.
                    PersonInRightAlphabet.EnsuranceNumber = ensuranceNumLatin ?? EnsuranceNum;
                    CheckData();
                    NotifyPropertyChanged("EnsuranceNum");
                }
            }
        }
        /// <summary>
        /// Фамилия ЗЛ
        /// </summary>
        public string LastName
        {
            get { return Person.LastName; }
            set
            {
                if (Person.LastName != value)
                {
                    Person.LastName = value;
                    // The raw last name is stored untrimmed, and only the converted copy is
                    // trimmed. A trailing space typed by the user therefore stays in LastName but
                    // not in PersonInRightAlphabet.LastName. A null conversion result passes on as
                    // null and makes IsCorrectLastName fail.
                    lastNameCyrillic = LanguageConverter.TryGetCyrillicStringWithSpecChars(Person.LastName);
                    // при вводе у фамилии может быть пробел в конце строки, он должен отображаться в тексте не в вюшке, а уже записанном в свойстве LastName.
                    // у обычной строки тримить пробелы нельзя, так как она не обрабатывается ValidatesOnDataErrors
                    // решать проблему написанием вюшки для ValidatesOnDataErrors - затратно, поэтому подобный алгоритм будет и для других ЗЛ
                    if (lastNameCyrillic != null)
                    {
                        lastNameCyrillic = lastNameCyrillic.Trim();
                    }
                    PersonInRightAlphabet.LastName = lastNameCyrillic;
                    CheckData();
                    NotifyPropertyChanged("LastName");
                }
            }
        }
        /// <summary>
        /// Имя ЗЛ
        /// </summary>
        public string FirstName
        {
            get { return Person.FirstName; }
            set
            {
                if (Person.FirstName != value)
                {
                    Person.FirstName = value;
                    // This follows the same scheme as LastName. The raw value is kept as typed,
                    // the converted value is trimmed only when not null, and a null or empty
                    // result makes IsCorrectFirstName fail.
                    firstNameCyrillic = LanguageConverter.TryGetCyrillicStringWithSpecChars(Person.FirstName);
                    if (firstNameCyrillic != null)
                    {
                        firstNameCyrillic = firstNameCyrillic.Trim();
                    }
                    PersonInRightAlphabet.FirstName = firstNameCyrillic;
                    CheckData();
                    NotifyPropertyChanged("FirstName");
                }
            }
        }
        /// <summary>
        /// Отчество ЗЛ
        /// </summary>
        public string MiddleName
        {
            get { return Person.MiddleName; }
            set
            {
                if (Person.MiddleName != value)
                {
                    // не все ЗЛ имеют отчество
                    if (value != null)
                    {
                        // Unlike the first and last name, the middle name is trimmed and
                        // upper-cased on input, and its converted copy is not trimmed again.
                        Person.MiddleName = value.Trim().ToUpper();
                    }
                    else
                    {
                        Person.MiddleName = BaseDTO.GetNullValue(Person.MiddleName);
                    }
                    middleNameCyrillic = LanguageConverter.TryGetCyrillicStringWithSpecChars(Person.MiddleName);
                    PersonInRightAlphabet.MiddleName = middleNameCyrillic;
                    CheckData();
                    NotifyPropertyChanged("MiddleName");
                }
            }
        }

        /// <summary>
        /// Можно ли сохранить ЗЛ
        /// </summary>
        public bool SaveEnabled
        {
            get { return saveEnabled; }
            private set
            {
                if (saveEnabled != value)
                {
                    saveEnabled = value;
                    // CheckData runs again here. It recomputes the same result from unchanged
                    // fields, so its own assignment to SaveEnabled finds no change, and the
                    // recursion stops after one level.
                    CheckData();
                    NotifyPropertyChanged("SaveEnabled");
                }
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public PersonViewModel()
        {
            // Both DTOs start empty and the caches stay null. The first CheckData, triggered by
            // setting any property, therefore reports last and first name errors until those
            // properties are set.
            Person = new PersonDTO();
            PersonInRightAlphabet = new PersonDTO();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="person">ЗЛ</param>
        public PersonViewModel(PersonDTO person)
        {
            // The incoming DTO is copied field by field into a new object. Edits made through this
            // view model change the copy, not the object the caller passed in.
            Person = new PersonDTO()
            {
                EnsuranceNumber = person.EnsuranceNumber,
                LastName = person.LastName,
                FirstName = person.FirstName,
                MiddleName = person.MiddleName,
                PersonId = person.PersonId
            };
            // The converted copy is built straight from the incoming values. Unlike the setters,
            // nothing is trimmed or upper-cased here, and the number gets no fallback to the raw
            // value when conversion returns null.
            PersonInRightAlphabet = new PersonDTO()
            {
                EnsuranceNumber = LanguageConverter.GetLatinString(person.EnsuranceNumber),
                LastName = LanguageConverter.TryGetCyrillicStringWithSpecChars(person.LastName),
                FirstName = LanguageConverter.TryGetCyrillicStringWithSpecChars(person.FirstName),
                MiddleName = LanguageConverter.TryGetCyrillicStringWithSpecChars(person.MiddleName),
                PersonId = person.PersonId
            };

            // Seeding the caches lets the first CheckData judge the loaded values. No validation
            // runs in the constructor itself, so SaveEnabled stays false until a property changes.
            ensuranceNumLatin = PersonInRightAlphabet.EnsuranceNumber;
            lastNameCyrillic = PersonInRightAlphabet.LastName;
            firstNameCyrillic = PersonInRightAlphabet.FirstName;
            middleNameCyrillic = PersonInRightAlphabet.MiddleName;
        }

        /// <summary>
        /// Проверка введенных данных ЗЛ
        /// </summary>
        private void CheckData()
        {
            bool allIsCorrect = true;

            // The number is checked in two stages: symbols and length first, and
            // EnsuranceNumberValidator.Check only when those pass. Each failing stage adds its own
            // message under the EnsuranceNum key.
            if (ValidEnsuranceNumSymbolsAndLength())
            {
                if (IsCorrectEnsuranceNum()) RemoveError("EnsuranceNum");
                else
                {
                    AddError("EnsuranceNum", "Неверный формат страхового номера.");
                    allIsCorrect = false;
                }
            }
            else
            {
                AddError("EnsuranceNum", "Неверный формат страхового номера.\r\nДлина страхового номера должна быть равна 14 символам.\r\nДопустимыми являются буквы латинского алфавита и цифры.");
                allIsCorrect = false;
            }

            // Error keys match the bound property names, so each message attaches to its field.
            // Every check runs even after an earlier one fails, so all fields show their errors at
            // once.
            if (IsCorrectLastName()) RemoveError("LastName");
            else
            {
                AddError("LastName", "Неверный формат фамилии ЗЛ.\r\nДопустимыми являются буквы русского алфавита, буквы I и V латинского алфавита, а также знаки .(точка), '(апостроф), -(тире)");
                allIsCorrect = false;
            }

            if (IsCorrectFirstName()) RemoveError("FirstName");
            else
            {
                AddError("FirstName", "Неверный формат имени ЗЛ.\r\nДопустимыми являются буквы русского алфавита, буквы I и V латинского алфавита, а также знаки .(точка), '(апостроф), -(тире)");
                allIsCorrect = false;
            }

            if (IsCorrectMiddleName()) RemoveError("MiddleName");
            else
            {
                AddError("MiddleName", "Неверный формат отчества ЗЛ.\r\nДопустимыми являются буквы русского алфавита, буквы I и V латинского алфавита, а также знаки .(точка), '(апостроф), -(тире)");
                allIsCorrect = false;
            }

            // SaveEnabled is true only when all four checks passed in this call.
            SaveEnabled = allIsCorrect;
        }

        /// <summary>
        /// Бизнес-правила к введенному страховому номеру
        /// </summary>
        /// <returns>Правильный ли указан страховой номер</returns>
        private bool ValidEnsuranceNumSymbolsAndLength()
        {
            // If the Latin conversion is null, this falls back to the raw number, so the symbol
            // and length rule still has text to judge.
            return EnsuranceNumberValidator.AreValidSymbolsAndLength(ensuranceNumLatin ?? EnsuranceNum);
        }
        /// <summary>
        /// Бизнес-правила к введенному страховому номеру
        /// </summary>
        /// <returns>Правильный ли страховой номер</returns>
        private bool IsCorrectEnsuranceNum()
        {
            // A null or empty converted number fails before the validator is called.
            return (!string.IsNullOrEmpty(ensuranceNumLatin)) && EnsuranceNumberValidator.Check(ensuranceNumLatin);
        }
        /// <summary>
        /// Бизнес-правила к введенной фамилии
        /// </summary>
        /// <returns>Правильная ли указана фамилия</returns>
        private bool IsCorrectLastName()
        {
            // Last and first names are required, so null or empty fails.
            return (!string.IsNullOrEmpty(lastNameCyrillic)) && FIOValidator.IsValidString(lastNameCyrillic);
        }
        /// <summary>
        /// Бизнес-правила к введенному имени
        /// </summary>
        /// <returns>Правильно ли указано имя</returns>
        private bool IsCorrectFirstName()
        {
            return (!string.IsNullOrEmpty(firstNameCyrillic)) && FIOValidator.IsValidString(firstNameCyrillic);
        }
        /// <summary>
        /// Бизнес-правила к введенному отчеству
        /// </summary>
        /// <returns>Правильно ли указано отчество</returns>
        private bool IsCorrectMiddleName()
        {
            // The middle name is optional: null or empty passes, and only a non-empty value goes
            // to FIOValidator.
            return string.IsNullOrEmpty(middleNameCyrillic) || FIOValidator.IsValidString(middleNameCyrillic);
        }
    }
}
