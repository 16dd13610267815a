/*
 * Backs a sortable, filterable list of insured persons loaded through a PersonDB, with save,
 * delete and print actions on it. FillPersons is the single path that reloads Persons. It clears
 * the list and refills it from GetPersons using the four current filter values. It runs at
 * construction and after filtering, resetting, saving or deleting. Setting a filter only stores it
 * and notifies, and the list changes only when FilterPersons or ResetFilters is called. Save and
 * delete report failure through a false result, and on exceptions through a message in LastError.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.DAL.Exceptions;
using VELLABEX.Nabivalka.PU6.Utils;
using System.Collections.Generic;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    class PersonsViewModel : ViewModelBase
    {
        /// <summary>
        /// The data source is created inline in a readonly field, so every query and write in this
        /// class goes through this one PersonDB instance.
        /// </summary>
        private readonly VELLABEX.Domain.PU6.DAL.IPersonDB personDB = new PersonDB();

        private PersonDTO selectedPerson;
        private string filterEnsuranceNum, filterFirstName, filterLastName, filterMiddleName;
        private bool operationEnabled;

        /// <summary>
        /// Список ЗЛ
        /// </summary>
        public SortableBindingList<PersonDTO> Persons { get; private set; }
        /// <summary>
        /// Выбранное ЗЛ
        /// </summary>
        public PersonDTO SelectedPerson
        {
            get { return selectedPerson; }
            set
            {
                if (selectedPerson != value)
                {
                    selectedPerson = value;
                    // Action availability follows the selection: any non-null person enables
                    // operations, and null disables them. SelectedPerson itself raises no change
                    // notification.
                    OperationEnabled = (selectedPerson != null);
                }
            }
        }
        /// <summary>
        /// Страховой номер ЗЛ, являющийся фильтром
        /// </summary>
        public string FilterEnsuranceNum
        {
            get { return filterEnsuranceNum; }
            set
            {
                // Filter setters do not reload Persons. A caller must call FilterPersons to apply
                // them.
                if (filterEnsuranceNum != value)
                {
                    filterEnsuranceNum = value;
                    NotifyPropertyChanged("FilterEnsuranceNum");
                }
            }
        }
        /// <summary>
        /// Имя ЗЛ, которое является фильтром
        /// </summary>
        public string FilterFirstName
        {
            get { return filterFirstName; }
            set
            {
                if (filterFirstName != value)
                {
                    filterFirstName = value;
                    NotifyPropertyChanged("FilterFirstName");
                }
            }
        }
        /// <summary>
        /// Фамилия ЗЛ, которая является фильтром
        /// </summary>
        public string FilterLastName
        {
            get { return filterLastName; }
            set
            {
                if (filterLastName != value)
                {
                    filterLastName = value;
                    NotifyPropertyChanged("FilterLastName");
                }
            }
        }
        /// <summary>
        /// Отчество ЗЛ, которое является фильтром
        /// </summary>
        public string FilterMiddleName
        {
            get { return filterMiddleName; }
            set
            {
                if (filterMiddleName != value)
                {
                    filterMiddleName = value;
                    NotifyPropertyChanged("FilterMiddleName");
                }
            }
        }

        /// <summary>
        /// Доступен ли ввод любой информации о ЗЛ
        /// </summary>
        public bool OperationEnabled
        {
            get { return operationEnabled; }
            private set
            {
                if (operationEnabled != value)
                {
                    operationEnabled = value;
                    NotifyPropertyChanged("OperationEnabled");
                }
            }
        }

        /// <summary>
        /// Последняя ошибка
        /// </summary>
        public string LastError { get; private set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public PersonsViewModel()
        {
            Persons = new SortableBindingList<PersonDTO>();
            FillPersons();
            // Operations start off because nothing is selected yet. The filters are still null
            // here, so the first load passes null for all four.
            OperationEnabled = false;
        }

        /// <summary>
        /// Заполнить список ЗЛ
        /// </summary>
        private void FillPersons()
        {
            Persons.Clear();
            // Arguments go in number, last, first, middle order, which differs from the order the
            // fields are declared in.
            List<PersonDTO> personTable = personDB.GetPersons(FilterEnsuranceNum, FilterLastName, FilterFirstName, FilterMiddleName);
            foreach (PersonDTO person in personTable)
            {
                Persons.Add(person);
            }
        }

        /// <summary>
        /// Отфильтровать ЗЛ
        /// </summary>
        public void FilterPersons()
        {
            FillPersons();
        }

        /// <summary>
        /// Сохранить изменения данных ЗЛ в БД
        /// </summary>
        /// <param name="person">ЗЛ, информация о котором сохраняется</param>
        /// <returns>Успешность операции</returns>
        public bool SavePerson(PersonDTO person)
        {
            try
            {
                // The list is reloaded only when SavePerson returns without throwing. Its boolean
                // result is returned as is, and LastError is not set when it is false.
                bool savedSuccessfully = personDB.SavePerson(person);
                FillPersons();
                return savedSuccessfully;
            }
            catch (DuplicatedEnsuranceNumException ex)
            {
                // The message names the existing person when the exception carries one, adding the
                // middle name only when it is not BaseDTO's null value. Otherwise it quotes the
                // number of the person being saved.
                if (ex.ExistingPerson != null)
                    LastError = string.Format("В БД уже существует ЗЛ {0} с указанным страховым номером {1}!",
                        ex.ExistingPerson.LastName + " " + ex.ExistingPerson.FirstName + (BaseDTO.IsNullValue(ex.ExistingPerson.MiddleName) ? null : " " + ex.ExistingPerson.MiddleName),
                        ex.ExistingPerson.EnsuranceNumber);
                else LastError = string.Format("В БД уже существует ЗЛ с указанным страховым номером {0}!", person.EnsuranceNumber);
                return false;
            }
            catch
            {
                // Any other exception becomes a generic message and a false result, with no
                // reload, so the list keeps its previous contents.
                LastError = "В процессе сохранения ЗЛ в БД произошла непредвиденная ошибка";
                return false;
            }
        }

        /// <summary>
        /// Удалить выбранное ЗЛ из БД
        /// </summary>
        /// <returns>Успешность операции</returns>
        public bool DeleteSelectedPerson()
        {
            try
            {
                // This deletes whatever SelectedPerson holds. After the reload the selection field
                // is left unchanged, and any exception gives false with a generic message in
                // LastError.
                bool deletedSuccessfully = personDB.DeletePerson(SelectedPerson);
                FillPersons();
                return deletedSuccessfully;
            }
            catch
            {
                LastError = "В процессе удаления ЗЛ из БД произошла непредвиденная ошибка";
                return false;
            }
        }

        /// <summary>
        /// Сбросить фильтры ЗЛ
        /// </summary>
        public void ResetFilters()
        {
            // Filters reset to empty strings, not null, so later loads pass empty strings to
            // GetPersons. Each setter raises its own notification before the single reload.
            FilterEnsuranceNum = string.Empty;
            FilterLastName = string.Empty;
            FilterFirstName = string.Empty;
            FilterMiddleName = string.Empty;
            FillPersons();
        }

        /// <summary>
        /// Можно ли править данные ЗЛ
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        public bool IsMayBeEdit(PersonDTO person)
        {
            // Editing is always permitted, and the argument is not examined.
            return true;
        }

        /// <summary>
        /// Напечатать список ЗЛ
        /// </summary>
        public void Print()
        {
            // The binding list is copied into a plain List in its current order, including any
            // applied sort, before it is handed to Printer.Print.
            List<PersonDTO> persons = new List<PersonDTO>();
            foreach (PersonDTO per in Persons)
                persons.Add(per);
            Printer.Print(persons);
        }
    }
}
