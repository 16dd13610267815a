/*
 * Base for view models: raises PropertyChanged and keeps one validation message per property name.
 * Derived classes record messages with AddError and RemoveError and call NoErrors before accepting
 * input, while the indexer and Error expose the messages through IDataErrorInfo.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Базовая модель представления: уведомление об изменении свойств и ошибки по именам свойств
    /// (IDataErrorInfo для ErrorProvider)
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected readonly Dictionary<string, string> errors = new Dictionary<string, string>();

        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected void AddError(string propertyName, string message)
        {
            // Assigning by key replaces any earlier message, so a property holds at most one.
            errors[propertyName] = message;
        }

        protected void RemoveError(string propertyName)
        {
            errors.Remove(propertyName);
        }

        protected bool NoErrors()
        {
            return errors.Count == 0;
        }

        public string this[string columnName]
        {
            get { return errors.TryGetValue(columnName, out var message) ? message : string.Empty; }
        }

        public string Error
        {
            // All messages are joined by CRLF, giving empty text when there are none.
            get { return string.Join("\r\n", errors.Values); }
        }
    }
}
