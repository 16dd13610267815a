/*
 * Shows the outcome of a PU6FormsChecker run. A summary line gives its counts, a grid lists its
 * Rows with insurance number, name and error text, and a read-only box shows the full error text
 * of the current row. The checker is kept so Print can pass the same rows and counts to Printer.
 * Print failures are logged and reported in a message box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.Printing;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Результаты контроля форм ПУ-6: количество форм, формы с ошибками и тексты ошибок, печать результатов
    /// </summary>
    public class ValidationResultForm : Form
    {
        private Label lblTotal;
        private DataGridView dgvErrors;
        private TextBox tbErrorText;
        private Button btnPrint;
        private Button btnClose;
        /// <summary>
        /// Kept only for printing, so that the printout uses the same rows and counts as the grid.
        /// </summary>
        private readonly PU6FormsChecker _checker;

        public ValidationResultForm(PU6FormsChecker checker)
        {
            InitializeComponent();
            _checker = checker;
            lblTotal.Text = string.Format("Всего форм: {0}.   Обработано: {1}.   Некорректных форм: {2}.",
                checker.TotalCount, checker.TotalCount, checker.ErrorFormsCount);
            dgvErrors.DataSource = checker.Rows;
        }

        /// <summary>
        /// Полный текст ошибок выделенной формы
        /// </summary>
        private void dgvErrors_SelectionChanged(object sender, EventArgs e)
        {
            // "as" yields null for an empty grid or an item of another type, which clears the text
            // box.
            var row = dgvErrors.CurrentRow == null ? null : dgvErrors.CurrentRow.DataBoundItem as ValidationResultPrintRow;
            tbErrorText.Text = row == null ? string.Empty : row.ErrorText;
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            try
            {
                Printer.Print(_checker.Rows, _checker.TotalCount, _checker.TotalCount, _checker.ErrorFormsCount);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex.Message, ex);
                MessageBox.Show(ex.Message, "Ошибка печати", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// AutoGenerateColumns is false, so only the three declared columns appear. The error
        /// column fills the remaining width, and the multi-line box below shows the whole text with
        /// a scroll bar.
        /// </summary>
        private void InitializeComponent()
        {
            lblTotal = new Label();
            dgvErrors = new DataGridView();
            tbErrorText = new TextBox();
            btnPrint = new Button();
            btnClose = new Button();
            var colEnsuranceNum = new DataGridViewTextBoxColumn();
            var colPersonName = new DataGridViewTextBoxColumn();
            var colErrorText = new DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)dgvErrors).BeginInit();
            SuspendLayout();
            // 
            // lblTotal
            // 
            lblTotal.Location = new Point(12, 9);
            lblTotal.Name = "lblTotal";
            lblTotal.Size = new Size(760, 23);
            lblTotal.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // colEnsuranceNum
            // 
            colEnsuranceNum.DataPropertyName = "EnsuranceNum";
            colEnsuranceNum.HeaderText = "Страховой номер";
            colEnsuranceNum.Name = "colEnsuranceNum";
            colEnsuranceNum.Width = 120;
            // 
            // colPersonName
            // 
            colPersonName.DataPropertyName = "PersonName";
            colPersonName.HeaderText = "ФИО";
            colPersonName.Name = "colPersonName";
            colPersonName.Width = 140;
            // 
            // colErrorText
            // 
            colErrorText.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            colErrorText.DataPropertyName = "ErrorText";
            colErrorText.HeaderText = "Ошибки";
            colErrorText.Name = "colErrorText";
            // 
            // dgvErrors
            // 
            dgvErrors.AllowUserToAddRows = false;
            dgvErrors.AllowUserToDeleteRows = false;
            dgvErrors.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            dgvErrors.AutoGenerateColumns = false;
            dgvErrors.BackgroundColor = SystemColors.Window;
            dgvErrors.Columns.AddRange(new DataGridViewColumn[] { colEnsuranceNum, colPersonName, colErrorText });
            dgvErrors.Location = new Point(12, 35);
            dgvErrors.Name = "dgvErrors";
            dgvErrors.ReadOnly = true;
            dgvErrors.RowHeadersVisible = false;
            dgvErrors.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            dgvErrors.Size = new Size(760, 250);
            dgvErrors.SelectionChanged += dgvErrors_SelectionChanged;
            // 
            // tbErrorText
            // 
            tbErrorText.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            tbErrorText.Location = new Point(12, 291);
            tbErrorText.Multiline = true;
            tbErrorText.Name = "tbErrorText";
            tbErrorText.ReadOnly = true;
            tbErrorText.ScrollBars = ScrollBars.Vertical;
            tbErrorText.Size = new Size(760, 124);
            // 
            // btnPrint
            // 
            btnPrint.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnPrint.Location = new Point(586, 426);
            btnPrint.Name = "btnPrint";
            btnPrint.Size = new Size(90, 25);
            btnPrint.Text = "Печать";
            btnPrint.Click += btnPrint_Click;
            // 
            // btnClose
            // 
            btnClose.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new Point(682, 426);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(90, 25);
            btnClose.Text = "Закрыть";
            // 
            // ValidationResultForm
            // 
            CancelButton = btnClose;
            ClientSize = new Size(784, 461);
            Controls.Add(lblTotal);
            Controls.Add(dgvErrors);
            Controls.Add(tbErrorText);
            Controls.Add(btnPrint);
            Controls.Add(btnClose);
            MinimizeBox = false;
            Name = "ValidationResultForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Результаты контроля форм ПУ-6";
            ((System.ComponentModel.ISupportInitialize)dgvErrors).EndInit();
            ResumeLayout(false);
        }
    }
}
