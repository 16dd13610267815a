using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    public class MVVMHelper
    {
        /// <summary>
        /// Находит на форме контрол, связанный привязкой данных с полем модели представления (ViewModel)
        /// </summary>
        /// <param name="form">Контрол, среди которого и его вложенных контролов ведётся поиск.</param>
        /// <param name="viewModelPropertyName">Имя поля модели представления, с которым связан искомый контрол.</param>
        /// <returns>Первый найденный контрол с такой привязкой, если он есть,
        ///  иначе null.</returns>
        public static Control FindBindingControl(Control form, string viewModelPropertyName)
        {
            List<Control> allControlls = new List<Control>();
            EnumerateControls(form, allControlls);
            foreach (Control c in allControlls)
            {
                if (IsExistBindableProperty(c, viewModelPropertyName))
                {
                    return c;
                }
            }
            return null;
        }

        public static void RemoveAllInnerDatabindings(Control control)
        {
            List<Control> allControlls = new List<Control>();
            EnumerateControls(control, allControlls);
            allControlls.Remove(control);
            foreach (Control c in allControlls)
            {
                c.DataBindings.Clear();
            }
        }

        /// <summary>
        /// При изменении свойства модели перечитывает привязанные к нему значения контрола и вложенных контролов,
        /// кроме контрола, в котором идет ввод (Mono не обновляет привязки по событию INotifyPropertyChanged источника).
        /// Подписка снимается, когда окно контрола закрывается.
        /// </summary>
        /// <param name="control">Контрол, привязки которого и его вложенных контролов обновляются.</param>
        /// <param name="viewModel">Модель представления - источник привязок.</param>
        public static void ReadBindingsOnPropertyChanged(Control control, INotifyPropertyChanged viewModel)
        {
            PropertyChangedEventHandler handler = (sender, e) =>
            {
                List<Control> allControlls = new List<Control>();
                EnumerateControls(control, allControlls);
                foreach (Control c in allControlls)
                {
                    foreach (Binding b in c.DataBindings)
                    {
                        if (b.DataSource == viewModel && b.BindingMemberInfo.BindingField == e.PropertyName && !c.Focused)
                        {
                            b.ReadValue();
                        }
                    }
                }
            };
            viewModel.PropertyChanged += handler;
            Form form = control.FindForm();
            if (form != null)
                form.FormClosed += (sender, e) => viewModel.PropertyChanged -= handler;
        }

        private static void EnumerateControls(Control control, List<Control> allControlls)
        {
            allControlls.Add(control);
            if (control.HasChildren)
            {
                foreach (Control childControl in control.Controls)
                {
                    EnumerateControls(childControl, allControlls);
                }
            }
        }

        /// <summary>
        /// Проверяет, есть ли у контрола привязка данных к указанному полю модели представления.
        /// </summary>
        ///<param name="c">Проверяемый контрол.</param>
        /// <param name="viewModelPropertyName">Имя поля модели представления.</param>
        private static bool IsExistBindableProperty(Control c, string viewModelPropertyName)
        {
            foreach (Binding b in c.DataBindings)
            {
                if (b.BindingMemberInfo.BindingField == viewModelPropertyName)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
