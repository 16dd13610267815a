/*
 * Edits the twelve monthly average salaries of one year. The constructor builds the year list from
 * the range stored in the database and twelve fixed month rows, then picks a year, which loads
 * that year's values into the grid. Each change of year clears the grid and refills it from the
 * database. Saving parses every non-empty cell, stops at the first invalid one without saving
 * anything, and otherwise sends the filled months of the selected year in one call.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Справочник средней заработной платы по месяцам года: выбор года, правка и сохранение
    /// </summary>
    public class AverageSalaryForm : Form
    {
        /// <summary>
        /// Month names in calendar order; row i of the grid and months[i] both stand for month i +
        /// 1.
        /// </summary>
        private static readonly string[] months = { "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь", "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь" };

        private Label lblYear;
        private ComboBox cbYear;
        private DataGridView dgvSalaries;
        private DataGridViewTextBoxColumn colMonth;
        private DataGridViewTextBoxColumn colValue;
        private Button btnSave;
        private Button btnClose;

        private readonly AverageSalaryDB averageSalaryDB = new AverageSalaryDB();

        public AverageSalaryForm()
        {
            InitializeComponent();
            // годы справочника (и не менее десяти прошлых лет) и следующий за последним, чтобы можно было ввести новый год
            int[] range = averageSalaryDB.GetMinAndMaxYear();
            // The list reaches back at least ten years: with stored years Y−3..Y−1 in current year
            // Y, minYear is Y−10 and maxYear is Y−1, so the list runs from Y down to Y−10.
            int minYear = BaseDTO.IsNullValue(range[0]) ? DateTime.Now.Year - 10 : Math.Min(range[0], DateTime.Now.Year - 10);
            int maxYear = BaseDTO.IsNullValue(range[1]) ? DateTime.Now.Year : range[1];
            for (int year = maxYear + 1; year >= minYear; year--)
                cbYear.Items.Add(new YearViewModel { Year = year });
            foreach (string month in months)
                dgvSalaries.Rows.Add(month, null);
            // Subscribed before the index is set, so setting it below loads the values; index 1
            // skips the extra year at the top and picks the latest stored year, or the current
            // year when nothing is stored.
            cbYear.SelectedIndexChanged += cbYear_SelectedIndexChanged;
            cbYear.SelectedIndex = 1;
        }

        private int SelectedYear
        {
            get { return ((YearViewModel)cbYear.SelectedItem).Year; }
        }

        private void cbYear_SelectedIndexChanged(object sender, EventArgs e)
        {
            // All cells are cleared first, so months the new year lacks do not keep the previous
            // year's values.
            foreach (DataGridViewRow row in dgvSalaries.Rows)
                row.Cells[colValue.Index].Value = null;
            foreach (AverageSalaryDTO salary in averageSalaryDB.GetAverageSalaries(SelectedYear))
            {
                // Months outside 1..12 and null values are skipped; month m goes to row m − 1,
                // shown with two decimals.
                if (salary.Month >= 1 && salary.Month <= 12 && !BaseDTO.IsNullValue(salary.Value))
                    dgvSalaries.Rows[salary.Month - 1].Cells[colValue.Index].Value = salary.Value.ToString("F2");
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Commits a cell still being edited, so its typed text is read below.
            dgvSalaries.EndEdit();
            var salaries = new List<AverageSalaryDTO>();
            for (int month = 1; month <= 12; month++)
            {
                // Convert.ToString turns an empty cell's null into an empty string, so empty
                // months are skipped and not sent.
                string text = Convert.ToString(dgvSalaries.Rows[month - 1].Cells[colValue.Index].Value).Trim();
                if (text.Length == 0)
                    continue;
                decimal value;
                // A dot is swapped for the culture's decimal separator, so "1234.5" also parses
                // where the separator is a comma; negative values are refused.
                if (!decimal.TryParse(text.Replace(".", CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
                    NumberStyles.Number, CultureInfo.CurrentCulture, out value) || value < 0)
                {
                    MessageBox.Show(this, string.Format("Неверное значение средней заработной платы за месяц \"{0}\".", months[month - 1]),
                        "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                salaries.Add(new AverageSalaryDTO { Month = month, Value = value });
            }
            try
            {
                // Only the months collected above are sent, all for the year selected when Save is
                // pressed; errors are shown and the window stays open.
                averageSalaryDB.SaveAverageSalary(SelectedYear, salaries);
                MessageBox.Show(this, string.Format("Средняя заработная плата за {0} год сохранена.", SelectedYear),
                    "Сохранено", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, "Не удалось сохранить среднюю заработную плату: " + ex.Message, "Ошибка",
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            lblYear = new Label();
            cbYear = new ComboBox();
            dgvSalaries = new DataGridView();
            colMonth = new DataGridViewTextBoxColumn();
            colValue = new DataGridViewTextBoxColumn();
            btnSave = new Button();
            btnClose = new Button();
            ((System.ComponentModel.ISupportInitialize)dgvSalaries).BeginInit();
            SuspendLayout();
            // 
            // lblYear
            // 
            lblYear.AutoSize = true;
            lblYear.Location = new Point(12, 15);
            lblYear.Name = "lblYear";
            lblYear.Text = "Год";
            // 
            // cbYear
            // 
            cbYear.DropDownStyle = ComboBoxStyle.DropDownList;
            cbYear.Location = new Point(50, 12);
            cbYear.Name = "cbYear";
            cbYear.Size = new Size(100, 21);
            // 
            // colMonth
            // 
            colMonth.HeaderText = "Месяц";
            colMonth.Name = "colMonth";
            colMonth.ReadOnly = true;
            colMonth.SortMode = DataGridViewColumnSortMode.NotSortable;
            colMonth.Width = 120;
            // 
            // colValue
            // 
            colValue.HeaderText = "Средняя заработная плата";
            colValue.Name = "colValue";
            colValue.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colValue.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // dgvSalaries
            // 
            dgvSalaries.AllowUserToAddRows = false;
            dgvSalaries.AllowUserToDeleteRows = false;
            dgvSalaries.AllowUserToResizeRows = false;
            dgvSalaries.Columns.AddRange(new DataGridViewColumn[] { colMonth, colValue });
            dgvSalaries.Location = new Point(12, 42);
            dgvSalaries.Name = "dgvSalaries";
            dgvSalaries.RowHeadersVisible = false;
            dgvSalaries.Size = new Size(310, 315);
            // 
            // btnSave
            // 
            btnSave.Location = new Point(136, 366);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(90, 25);
            btnSave.Text = "Сохранить";
            btnSave.Click += btnSave_Click;
            // 
            // btnClose
            // 
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(232, 366);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 25);
            btnClose.Text = "Закрыть";
            // 
            // AverageSalaryForm
            // 
            CancelButton = btnClose;
            ClientSize = new Size(334, 403);
            Controls.Add(lblYear);
            Controls.Add(cbYear);
            Controls.Add(dgvSalaries);
            Controls.Add(btnSave);
            Controls.Add(btnClose);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "AverageSalaryForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Средняя заработная плата";
            ((System.ComponentModel.ISupportInitialize)dgvSalaries).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
