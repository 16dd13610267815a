/*
 * Backs one editable grid row of service periods. Each setter stores its value and raises
 * PropertyChanged only when the value really differs. Validation messages are not computed here:
 * callers put them in with AddError and wipe them with ClearError. IDataErrorInfo then reads them
 * back by column name, and the entry with the empty key is reported as the row error.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Запись о стаже (период работы) формы ПУ-6; ошибки по столбцам, ошибка записи - под пустым именем
    /// </summary>
    public class ActivityPeriodViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Maps a column name to its message, with the empty key holding the row message. Entries
        /// stay until ClearError, so a message outlives later edits to the same cell unless the
        /// caller clears it.
        /// </summary>
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        private DateTime? dateFrom;
        private DateTime? dateTo;
        private string activityTypeCode;
        private string professionCode;
        private string professionName;
        private string specialMark1;
        private string specialMark2;
        private int? extra1;
        private int? extra2;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Начало периода
        /// </summary>
        public DateTime? DateFrom
        {
            get { return dateFrom; }
            set
            {
                // Lifted comparison on DateTime?: two nulls are equal, and null against a date is
                // a change. Clearing an already empty cell therefore raises no event.
                if (dateFrom != value)
                {
                    dateFrom = value;
                    NotifyPropertyChanged("DateFrom");
                }
            }
        }

        /// <summary>
        /// Окончание периода
        /// </summary>
        public DateTime? DateTo
        {
            get { return dateTo; }
            set
            {
                if (dateTo != value)
                {
                    dateTo = value;
                    NotifyPropertyChanged("DateTo");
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
                // String != compares contents, so assigning an equal string raises nothing. Null
                // and the empty string count as different values, so switching between them does
                // raise PropertyChanged.
                if (activityTypeCode != value)
                {
                    activityTypeCode = value;
                    NotifyPropertyChanged("ActivityTypeCode");
                }
            }
        }

        /// <summary>
        /// Код профессии (с подкодом)
        /// </summary>
        public string ProfessionCode
        {
            get { return professionCode; }
            set
            {
                if (professionCode != value)
                {
                    professionCode = value;
                    NotifyPropertyChanged("ProfessionCode");
                }
            }
        }

        /// <summary>
        /// Наименование профессии
        /// </summary>
        public string ProfessionName
        {
            get { return professionName; }
            set
            {
                if (professionName != value)
                {
                    professionName = value;
                    NotifyPropertyChanged("ProfessionName");
                }
            }
        }

        /// <summary>
        /// Особый показатель
        /// </summary>
        public string SpecialMark1
        {
            get { return specialMark1; }
            set
            {
                if (specialMark1 != value)
                {
                    specialMark1 = value;
                    NotifyPropertyChanged("SpecialMark1");
                }
            }
        }

        /// <summary>
        /// Второй особый показатель
        /// </summary>
        public string SpecialMark2
        {
            get { return specialMark2; }
            set
            {
                if (specialMark2 != value)
                {
                    specialMark2 = value;
                    NotifyPropertyChanged("SpecialMark2");
                }
            }
        }

        /// <summary>
        /// Дополнительный показатель 2.1
        /// </summary>
        public int? Extra1
        {
            get { return extra1; }
            set
            {
                // Nullable int comparison works like the dates above: null to null is no change,
                // and null to 0 is a change.
                if (extra1 != value)
                {
                    extra1 = value;
                    NotifyPropertyChanged("Extra1");
                }
            }
        }

        /// <summary>
        /// Дополнительный показатель 2.2
        /// </summary>
        public int? Extra2
        {
            get { return extra2; }
            set
            {
                if (extra2 != value)
                {
                    extra2 = value;
                    NotifyPropertyChanged("Extra2");
                }
            }
        }

        /// <summary>
        /// Добавить ошибку столбца (пустое имя - ошибка всей записи)
        /// </summary>
        public void AddError(string columnName, string error)
        {
            // Indexer assignment overwrites an existing entry instead of throwing, so only the
            // last message per column survives.
            errors[columnName] = error;
        }

        /// <summary>
        /// Очистить ошибки записи
        /// </summary>
        public void ClearError()
        {
            // Column and row messages go together; there is no way to remove one column's message
            // alone.
            errors.Clear();
        }

        public string this[string columnName]
        {
            // A column with no entry yields an empty string, which binding treats as no error. A
            // null column name makes Dictionary.TryGetValue throw ArgumentNullException.
            get { return errors.TryGetValue(columnName, out var error) ? error : string.Empty; }
        }

        public string Error
        {
            // The row error is read through the indexer with the empty key, so
            // AddError(string.Empty, ...) is the way to set it.
            get { return this[string.Empty]; }
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // With no subscribers, ?. skips the call and nothing is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
