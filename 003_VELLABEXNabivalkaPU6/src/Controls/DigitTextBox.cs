/*
 * A text box for a money sum: it accepts digits and one decimal separator ('.' or ',' both become the
 * culture's separator) and exposes the parsed number as a bindable nullable Value, which is null for an
 * empty or unparsable text. Enter raises EnterKeyDown.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    public class DigitTextBox : TextBox
    {
        private decimal? value;

        /// <summary>
        /// Изменилось число в поле
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Нажата клавиша Enter
        /// </summary>
        public event EventHandler EnterKeyDown;

        /// <summary>
        /// Число в поле; пусто - null
        /// </summary>
        [Bindable(true)]
        public decimal? Value
        {
            get { return value; }
            set
            {
                if (this.value != value)
                {
                    this.value = value;
                    // текст меняется, только если в нем другое число: иначе ввод (например "12,") не сбивается
                    if (ParseText() != value)
                    {
                        Text = value.HasValue ? value.Value.ToString(CultureInfo.CurrentCulture) : string.Empty;
                    }
                    ValueChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Value = ParseText();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                EnterKeyDown?.Invoke(this, EventArgs.Empty);
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = !IsAllowedChar(this, e);
            base.OnKeyPress(e);
        }

        /// <summary>
        /// Допустимы управляющие клавиши, цифры и один десятичный разделитель (точка или запятая)
        /// </summary>
        internal static bool IsAllowedChar(TextBox textBox, KeyPressEventArgs e)
        {
            if (char.IsControl(e.KeyChar) || char.IsDigit(e.KeyChar))
            {
                return true;
            }
            string separator = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            if ((e.KeyChar == '.' || e.KeyChar == ',') && !textBox.Text.Contains(separator))
            {
                e.KeyChar = separator[0];
                return true;
            }
            return false;
        }

        private decimal? ParseText()
        {
            decimal result;
            return decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out result) ? result : (decimal?)null;
        }
    }
}
