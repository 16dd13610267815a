/*
 * The transfers (paid in advance, by year and quarter) that packs of types И and П need: the list,
 * and below it the fields of the selected record, which are added as a new record or saved over the
 * selected one. A second record for the same year and quarter is refused with a message.
 */
using System;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Utils;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    public class ASURPaidForm : Form
    {
        /// <summary>
        /// One data-access object serves the form for its whole life; every reload, save and delete
        /// goes through it.
        /// </summary>
        private readonly ASURPaidDB asurPaidDB = new ASURPaidDB();
        private DataGridView dgvTransfers;
        private Panel panelEdit;
        private NumericUpDown nudYear;
        private NumericUpDown nudQuarter;
        private NumericUpDown nudPayedYear;
        private NumericUpDown nudMonth1;
        private NumericUpDown nudMonth2;
        private NumericUpDown nudMonth3;
        private Button btnAdd;
        private Button btnSave;
        private Button btnDelete;
        private Button btnClose;

        public ASURPaidForm()
        {
            InitializeComponent();
            // Only a default for a new record: any later row selection overwrites this field from
            // the record.
            nudYear.Value = DateTime.Today.Year;
            RefreshTransfers();
        }

        private ASURPaid SelectedTransfer
        {
            // Null when the grid has no current row; the cast relies on every row being bound to
            // an ASURPaid by RefreshTransfers.
            get { return dgvTransfers.CurrentRow == null ? null : (ASURPaid)dgvTransfers.CurrentRow.DataBoundItem; }
        }

        private void RefreshTransfers()
        {
            // Reloads the whole list from the database and rebinds the grid; it runs after each
            // successful save or delete, so the grid shows what the database holds.
            dgvTransfers.DataSource = new SortableBindingList<ASURPaid>(asurPaidDB.GetTransfers());
        }

        private void dgvTransfers_SelectionChanged(object sender, EventArgs e)
        {
            var transfer = SelectedTransfer;
            if (transfer == null) return;
            // Year and Quarter are stored as text and converted back to numbers here; the results
            // must lie in the 2000–2100 and 1–4 ranges set in InitializeComponent, because
            // NumericUpDown.Value refuses values outside Minimum..Maximum.
            nudYear.Value = Convert.ToInt32(transfer.Year);
            nudQuarter.Value = Convert.ToInt32(transfer.Quarter);
            nudPayedYear.Value = transfer.PayedYear;
            nudMonth1.Value = transfer.Month1;
            nudMonth2.Value = transfer.Month2;
            nudMonth3.Value = transfer.Month3;
        }

        /// <summary>
        /// Запись о перечислениях из полей окна; id - код изменяемой записи или пустое значение для новой
        /// </summary>
        private ASURPaid GetEditedTransfer(int id)
        {
            // Format "0" writes whole numbers without decimals, so a quarter of 3 becomes "3";
            // EditDate is always today, whatever the record had before.
            return new ASURPaid
            {
                Id = id,
                Year = nudYear.Value.ToString("0"),
                Quarter = nudQuarter.Value.ToString("0"),
                PayedYear = nudPayedYear.Value,
                Month1 = nudMonth1.Value,
                Month2 = nudMonth2.Value,
                Month3 = nudMonth3.Value,
                EditDate = DateTime.Today
            };
        }

        private void SaveTransfer(ASURPaid transfer)
        {
            try
            {
                // Adding and saving both go through this one call; the two buttons differ only in
                // the Id put into the record.
                asurPaidDB.AddASURPaidRecord(transfer);
            }
            catch (DuplicatedASURPaidException ex)
            {
                // On a duplicate year and quarter the list is not reloaded, so the fields keep
                // what the user typed; other exceptions are not caught here.
                MessageBox.Show(ex.Message, "Перечисления", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            RefreshTransfers();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            SaveTransfer(GetEditedTransfer(ASURPaid.Int_NullValue));
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Does nothing without a selected row; otherwise the selected record's Id goes into
            // the record built from the fields.
            if (SelectedTransfer != null)
                SaveTransfer(GetEditedTransfer(SelectedTransfer.Id));
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            var transfer = SelectedTransfer;
            if (transfer == null) return;
            // Any answer other than Yes leaves the record in place.
            if (MessageBox.Show(string.Format("Удалить данные о перечислениях за {0} год, {1} квартал?", transfer.Year, transfer.Quarter),
                "Перечисления", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            asurPaidDB.DeleteASURPaidRecord(transfer.Id);
            RefreshTransfers();
        }

        private NumericUpDown AddField(string caption, int x, int y, decimal maximum, int decimalPlaces, int width)
        {
            // The label sits 3 pixels lower than its field so their text lines up; the field
            // starts 170 pixels to the right of the label.
            panelEdit.Controls.Add(new Label { Text = caption, AutoSize = true, Location = new System.Drawing.Point(x, y + 3) });
            // Minimum stays at the NumericUpDown default of 0, so amounts cannot be negative; year
            // and quarter get their own minimums after the call. Thousands separators appear only
            // on fields with decimals.
            var field = new NumericUpDown
            {
                Location = new System.Drawing.Point(x + 170, y),
                Maximum = maximum,
                DecimalPlaces = decimalPlaces,
                ThousandsSeparator = decimalPlaces > 0,
                Size = new System.Drawing.Size(width, 20)
            };
            panelEdit.Controls.Add(field);
            return field;
        }

        private void InitializeComponent()
        {
            dgvTransfers = MainForm.CreateGrid("dgvTransfers");
            panelEdit = new Panel();
            btnAdd = new Button();
            btnSave = new Button();
            btnDelete = new Button();
            btnClose = new Button();
            ((System.ComponentModel.ISupportInitialize)dgvTransfers).BeginInit();
            panelEdit.SuspendLayout();
            SuspendLayout();
            dgvTransfers.MultiSelect = false;
            MainForm.AddColumn(dgvTransfers, "Year", "Год", 50);
            MainForm.AddColumn(dgvTransfers, "Quarter", "Квартал", 55);
            MainForm.AddColumn(dgvTransfers, "PayedYear_Text", "Оплачено за предыдущие периоды", 120);
            MainForm.AddColumn(dgvTransfers, "Month1_Text", "Первый месяц", 150);
            MainForm.AddColumn(dgvTransfers, "Month2_Text", "Второй месяц", 150);
            MainForm.AddColumn(dgvTransfers, "Month3_Text", "Третий месяц", 150);
            MainForm.AddColumn(dgvTransfers, "EditDate", "Дата заполнения", 100, "d");
            dgvTransfers.SelectionChanged += dgvTransfers_SelectionChanged;
            panelEdit.Dock = DockStyle.Bottom;
            panelEdit.Name = "panelEdit";
            panelEdit.Size = new System.Drawing.Size(820, 120);
            nudYear = AddField("Год", 12, 10, 2100, 0, 70);
            nudYear.Minimum = 2000;
            nudQuarter = AddField("Квартал", 12, 36, 4, 0, 70);
            nudQuarter.Minimum = 1;
            nudPayedYear = AddField("Оплачено за пред. периоды", 12, 62, 999999999999m, 2, 130);
            nudMonth1 = AddField("Первый месяц", 360, 10, 999999999999m, 2, 130);
            nudMonth2 = AddField("Второй месяц", 360, 36, 999999999999m, 2, 130);
            nudMonth3 = AddField("Третий месяц", 360, 62, 999999999999m, 2, 130);
            btnAdd.Location = new System.Drawing.Point(12, 90);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new System.Drawing.Size(90, 23);
            btnAdd.Text = "Добавить";
            btnAdd.Click += btnAdd_Click;
            btnSave.Location = new System.Drawing.Point(108, 90);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(90, 23);
            btnSave.Text = "Изменить";
            btnSave.Click += btnSave_Click;
            btnDelete.Location = new System.Drawing.Point(204, 90);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new System.Drawing.Size(90, 23);
            btnDelete.Text = "Удалить";
            btnDelete.Click += btnDelete_Click;
            btnClose.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnClose.DialogResult = DialogResult.Cancel;
            btnClose.Location = new System.Drawing.Point(733, 90);
            btnClose.Name = "btnClose";
            btnClose.Size = new System.Drawing.Size(75, 23);
            btnClose.Text = "Закрыть";
            panelEdit.Controls.Add(btnAdd);
            panelEdit.Controls.Add(btnSave);
            panelEdit.Controls.Add(btnDelete);
            panelEdit.Controls.Add(btnClose);
            CancelButton = btnClose;
            ClientSize = new System.Drawing.Size(820, 360);
            Controls.Add(dgvTransfers);
            Controls.Add(panelEdit);
            MinimizeBox = false;
            Name = "ASURPaidForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Перечисления";
            ((System.ComponentModel.ISupportInitialize)dgvTransfers).EndInit();
            panelEdit.ResumeLayout(false);
            panelEdit.PerformLayout();
            ResumeLayout(false);
        }
    }
}
