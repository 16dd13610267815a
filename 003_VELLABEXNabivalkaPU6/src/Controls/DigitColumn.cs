/*
 * A grid text column for numbers: while a cell is edited it accepts only digits and one decimal
 * separator (as DigitTextBox does), and an emptied cell gives null to the bound property.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    public class DigitColumn : DataGridViewTextBoxColumn
    {
        public DigitColumn()
        {
            CellTemplate = new DigitCell();
        }
    }

    /// <summary>
    /// Ячейка столбца чисел
    /// </summary>
    public class DigitCell : DataGridViewTextBoxCell
    {
        public override Type EditType
        {
            get { return typeof(DigitEditingControl); }
        }

        public override object ParseFormattedValue(object formattedValue, DataGridViewCellStyle cellStyle,
            TypeConverter formattedValueTypeConverter, TypeConverter valueTypeConverter)
        {
            if (formattedValue is string text && text.Trim().Length == 0)
            {
                return null;
            }
            return base.ParseFormattedValue(formattedValue, cellStyle, formattedValueTypeConverter, valueTypeConverter);
        }
    }

    /// <summary>
    /// Поле редактирования ячейки чисел
    /// </summary>
    public class DigitEditingControl : DataGridViewTextBoxEditingControl
    {
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = !DigitTextBox.IsAllowedChar(this, e);
            base.OnKeyPress(e);
        }
    }
}
