/*
 * Shows the activity periods (records of special work) of a PU6 view model in a grid. With AllowEdit
 * an edit view model's periods can be added (the view model fills the profession, special marks and
 * default code of a new period) and deleted, and dates, code and extra values typed in; the extra
 * columns follow the view model's Extra21Access and Extra22Access. Errors the view model found in the
 * periods are shown on the cells and rows and listed under the grid. IsShowTotalTime shows the totals
 * of the extra values.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    /// <summary>
    /// Bind is where the control is wired up. It points the grid and the code column at the view
    /// model's lists and binds the two sum boxes one way. It also subscribes to the period list, so
    /// ShowError re-marks the rows after every list change. For an EditPU6ViewModel it also follows
    /// PropertyChanged to keep the two extra columns' read-only state in step with the access
    /// flags; any other model turns AllowEdit off. Adding and deleting go through the view model's
    /// list, and the grid follows by data binding, so the control keeps no copy of the periods.
    /// </summary>
    public class PU6ActivityPeriodControl : UserControl
    {
        /// <summary>
        /// Null until Bind; ShowError and the add handler test its runtime type, so a null model
        /// simply shows no error list.
        /// </summary>
        private PU6ViewModel viewModel;
        /// <summary>
        /// True by default to match the designer state, where the grid is editable and both buttons
        /// are visible.
        /// </summary>
        private bool allowEdit = true;
        private bool isShowTotalTime;
        private IContainer components = null;
        private DataGridView dgvPeriods;
        private DataGridViewTextBoxColumn dateFromColumn;
        private DataGridViewTextBoxColumn dateToColumn;
        private DataGridViewComboBoxColumn activityTypeCodeColumn;
        private DataGridViewTextBoxColumn professionCodeColumn;
        private DataGridViewTextBoxColumn professionNameColumn;
        private DataGridViewTextBoxColumn specialMark1Column;
        private DataGridViewTextBoxColumn specialMark2Column;
        private DigitColumn extra1Column;
        private DigitColumn extra2Column;
        private Panel panelButtons;
        private Button btnAdd;
        private Button btnDelete;
        private Label lblTotal;
        private TextBox tbExtra21Sum;
        private TextBox tbExtra22Sum;
        private Label lblErrors;

        /// <summary>
        /// Можно добавлять, удалять и изменять записи
        /// </summary>
        public bool AllowEdit
        {
            get { return allowEdit; }
            set
            {
                allowEdit = value;
                dgvPeriods.ReadOnly = !value;
                btnAdd.Visible = btnDelete.Visible = value;
            }
        }

        /// <summary>
        /// Показывать итоги дополнительных показателей
        /// </summary>
        public bool IsShowTotalTime
        {
            get { return isShowTotalTime; }
            set
            {
                isShowTotalTime = value;
                lblTotal.Visible = tbExtra21Sum.Visible = tbExtra22Sum.Visible = value;
            }
        }

        public PU6ActivityPeriodControl()
        {
            InitializeComponent();
            // Without this, binding the period list would add a column for every public property
            // of the period next to the nine designer columns.
            dgvPeriods.AutoGenerateColumns = false;
        }

        public void Bind(PU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            // The code column gets its list before the grid gets rows, so each row's code can be
            // matched to an item as the rows are built.
            activityTypeCodeColumn.DataSource = viewModel.ChoosedActivityTypeCodes;
            dgvPeriods.DataSource = viewModel.ActivityPeriods;
            // One-way (Never): the read-only boxes only show the model's sums, and formatting is
            // enabled so a null sum shows as empty text.
            tbExtra21Sum.DataBindings.Add("Text", viewModel, "Extra21Sum", true, DataSourceUpdateMode.Never);
            tbExtra22Sum.DataBindings.Add("Text", viewModel, "Extra22Sum", true, DataSourceUpdateMode.Never);
            viewModel.ActivityPeriods.ListChanged += ActivityPeriods_ListChanged;
            if (viewModel is EditPU6ViewModel editViewModel)
            {
                viewModel.PropertyChanged += ViewModel_PropertyChanged;
                SetExtraAccess(editViewModel);
            }
            else
            {
                AllowEdit = false;
            }
            // Marks errors the model already holds at bind time, before any list change has
            // happened.
            ShowError();
        }

        /// <summary>
        /// Показать ошибки записей о стаже, найденные моделью
        /// </summary>
        public void ShowError()
        {
            foreach (DataGridViewRow row in dgvPeriods.Rows)
            {
                if (row.DataBoundItem is ActivityPeriodViewModel period)
                {
                    row.ErrorText = period.Error;
                    foreach (DataGridViewCell cell in row.Cells)
                    {
                        // The period's indexer is asked by each column's DataPropertyName, so
                        // every cell carries the message for its own property, or an empty one.
                        cell.ErrorText = period[cell.OwningColumn.DataPropertyName];
                    }
                }
            }
            // The model's text is split into lines, empty lines are dropped and repeats removed;
            // for example "A", "B", "A", "" become "A" and "B" on two lines.
            lblErrors.Text = viewModel is EditPU6ViewModel editViewModel
                ? string.Join(Environment.NewLine, editViewModel.GetActivityPeriodsError().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries).Distinct())
                : string.Empty;
        }

        private void ActivityPeriods_ListChanged(object sender, ListChangedEventArgs e)
        {
            // модель проверяет записи раньше, в своем обработчике этого же события
            ShowError();
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Extra21Access" || e.PropertyName == "Extra22Access")
            {
                // This handler is attached only in the edit branch of Bind, so the model here is
                // always an EditPU6ViewModel.
                SetExtraAccess((EditPU6ViewModel)viewModel);
            }
        }

        private void SetExtraAccess(EditPU6ViewModel editViewModel)
        {
            extra1Column.ReadOnly = !editViewModel.Extra21Access;
            extra2Column.ReadOnly = !editViewModel.Extra22Access;
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (viewModel is EditPU6ViewModel editViewModel)
            {
                // The model creates the period and fills its defaults; EndNew then commits it as
                // the last item of the list, so the binding list does not keep it as a pending new
                // row.
                editViewModel.AddActivityPeriod();
                editViewModel.ActivityPeriods.EndNew(editViewModel.ActivityPeriods.Count - 1);
                // Focus moves to the grid so the user can type into the new row at once.
                dgvPeriods.Focus();
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            // CurrentRow is null when the grid has no rows, and then nothing is removed.
            if (dgvPeriods.CurrentRow != null && dgvPeriods.CurrentRow.DataBoundItem is ActivityPeriodViewModel period)
            {
                // Removal goes through the bound list, whose ListChanged both drops the row and
                // refreshes the error marks.
                viewModel.ActivityPeriods.Remove(period);
            }
        }

        /// <summary>
        /// Пустая ячейка - пустое значение (нет даты, нет показателя)
        /// </summary>
        private void dgvPeriods_CellParsing(object sender, DataGridViewCellParsingEventArgs e)
        {
            // For example "  " in a date or extra cell becomes null, and ParsingApplied stops the
            // grid's own parsing, which would fail on blank text for a nullable property.
            if (e.Value is string text && text.Trim().Length == 0)
            {
                e.Value = null;
                e.ParsingApplied = true;
            }
        }

        /// <summary>
        /// Неверно введенное значение (например, дата) не принимается, ячейка остается в редактировании
        /// </summary>
        private void dgvPeriods_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // The bad value is neither thrown nor committed: cancelling keeps the cell in edit
            // mode with the typed text until it is corrected or the edit is abandoned.
            e.ThrowException = false;
            e.Cancel = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid fills the control above a 30 px bar with the add and delete buttons and the totals
        /// of the extra values; the period errors are listed in a strip under the bar.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            DataGridViewCellStyle dateCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle extraCellStyle = new DataGridViewCellStyle();
            dgvPeriods = new DataGridView();
            dateFromColumn = new DataGridViewTextBoxColumn();
            dateToColumn = new DataGridViewTextBoxColumn();
            activityTypeCodeColumn = new DataGridViewComboBoxColumn();
            professionCodeColumn = new DataGridViewTextBoxColumn();
            professionNameColumn = new DataGridViewTextBoxColumn();
            specialMark1Column = new DataGridViewTextBoxColumn();
            specialMark2Column = new DataGridViewTextBoxColumn();
            extra1Column = new DigitColumn();
            extra2Column = new DigitColumn();
            panelButtons = new Panel();
            btnAdd = new Button();
            btnDelete = new Button();
            lblTotal = new Label();
            tbExtra21Sum = new TextBox();
            tbExtra22Sum = new TextBox();
            lblErrors = new Label();
            ((ISupportInitialize)dgvPeriods).BeginInit();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // dgvPeriods
            // 
            dgvPeriods.AllowUserToAddRows = false;
            dgvPeriods.AllowUserToDeleteRows = false;
            dgvPeriods.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvPeriods.Columns.AddRange(new DataGridViewColumn[] {
                dateFromColumn,
                dateToColumn,
                activityTypeCodeColumn,
                professionCodeColumn,
                professionNameColumn,
                specialMark1Column,
                specialMark2Column,
                extra1Column,
                extra2Column});
            dgvPeriods.Dock = DockStyle.Fill;
            dgvPeriods.Location = new Point(0, 0);
            dgvPeriods.Name = "dgvPeriods";
            dgvPeriods.RowHeadersWidth = 24;
            dgvPeriods.Size = new Size(917, 215);
            dgvPeriods.TabIndex = 0;
            dgvPeriods.CellParsing += dgvPeriods_CellParsing;
            dgvPeriods.DataError += dgvPeriods_DataError;
            // 
            // dateFromColumn
            // 
            dateFromColumn.DataPropertyName = "DateFrom";
            dateCellStyle.Format = "dd.MM.yyyy";
            dateCellStyle.NullValue = null;
            dateFromColumn.DefaultCellStyle = dateCellStyle;
            dateFromColumn.HeaderText = "Начало периода";
            dateFromColumn.Name = "dateFromColumn";
            dateFromColumn.Width = 85;
            // 
            // dateToColumn
            // 
            dateToColumn.DataPropertyName = "DateTo";
            dateToColumn.DefaultCellStyle = dateCellStyle;
            dateToColumn.HeaderText = "Окончание периода";
            dateToColumn.Name = "dateToColumn";
            dateToColumn.Width = 85;
            // 
            // activityTypeCodeColumn
            // 
            activityTypeCodeColumn.DataPropertyName = "ActivityTypeCode";
            activityTypeCodeColumn.DisplayMember = "ActivityTypeCode";
            activityTypeCodeColumn.ValueMember = "ActivityTypeCode";
            activityTypeCodeColumn.HeaderText = "Код вида деятельности";
            activityTypeCodeColumn.Name = "activityTypeCodeColumn";
            activityTypeCodeColumn.Width = 110;
            // 
            // professionCodeColumn
            // 
            professionCodeColumn.DataPropertyName = "ProfessionCode";
            professionCodeColumn.HeaderText = "Код профессии";
            professionCodeColumn.Name = "professionCodeColumn";
            professionCodeColumn.ReadOnly = true;
            professionCodeColumn.Width = 70;
            // 
            // professionNameColumn
            // 
            professionNameColumn.DataPropertyName = "ProfessionName";
            professionNameColumn.HeaderText = "Профессия";
            professionNameColumn.Name = "professionNameColumn";
            professionNameColumn.ReadOnly = true;
            professionNameColumn.Width = 220;
            // 
            // specialMark1Column
            // 
            specialMark1Column.DataPropertyName = "SpecialMark1";
            specialMark1Column.HeaderText = "Особый показатель";
            specialMark1Column.Name = "specialMark1Column";
            specialMark1Column.ReadOnly = true;
            specialMark1Column.Width = 95;
            // 
            // specialMark2Column
            // 
            specialMark2Column.DataPropertyName = "SpecialMark2";
            specialMark2Column.HeaderText = "Особый показатель 2";
            specialMark2Column.Name = "specialMark2Column";
            specialMark2Column.ReadOnly = true;
            specialMark2Column.Width = 95;
            // 
            // extra1Column
            // 
            extra1Column.DataPropertyName = "Extra1";
            extra1Column.DefaultCellStyle = extraCellStyle;
            extraCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            extraCellStyle.NullValue = null;
            extra1Column.HeaderText = "Доп. показатель 2.1";
            extra1Column.Name = "extra1Column";
            extra1Column.Width = 70;
            // 
            // extra2Column
            // 
            extra2Column.DataPropertyName = "Extra2";
            extra2Column.DefaultCellStyle = extraCellStyle;
            extra2Column.HeaderText = "Доп. показатель 2.2";
            extra2Column.Name = "extra2Column";
            extra2Column.Width = 70;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(btnAdd);
            panelButtons.Controls.Add(btnDelete);
            panelButtons.Controls.Add(lblTotal);
            panelButtons.Controls.Add(tbExtra21Sum);
            panelButtons.Controls.Add(tbExtra22Sum);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Location = new Point(0, 215);
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(917, 30);
            panelButtons.TabIndex = 1;
            // 
            // btnAdd
            // 
            btnAdd.Location = new Point(3, 4);
            btnAdd.Name = "btnAdd";
            btnAdd.Size = new Size(130, 23);
            btnAdd.TabIndex = 0;
            btnAdd.Text = "Добавить период";
            btnAdd.UseVisualStyleBackColor = true;
            btnAdd.Click += btnAdd_Click;
            // 
            // btnDelete
            // 
            btnDelete.Location = new Point(139, 4);
            btnDelete.Name = "btnDelete";
            btnDelete.Size = new Size(130, 23);
            btnDelete.TabIndex = 1;
            btnDelete.Text = "Удалить период";
            btnDelete.UseVisualStyleBackColor = true;
            btnDelete.Click += btnDelete_Click;
            // 
            // lblTotal
            // 
            lblTotal.AutoSize = true;
            lblTotal.Location = new Point(560, 9);
            lblTotal.Name = "lblTotal";
            lblTotal.Size = new Size(120, 13);
            lblTotal.Text = "Итого доп. показатели";
            lblTotal.Visible = false;
            // 
            // tbExtra21Sum
            // 
            tbExtra21Sum.Location = new Point(700, 5);
            tbExtra21Sum.Name = "tbExtra21Sum";
            tbExtra21Sum.ReadOnly = true;
            tbExtra21Sum.Size = new Size(70, 20);
            tbExtra21Sum.TabStop = false;
            tbExtra21Sum.TextAlign = HorizontalAlignment.Right;
            tbExtra21Sum.Visible = false;
            // 
            // tbExtra22Sum
            // 
            tbExtra22Sum.Location = new Point(776, 5);
            tbExtra22Sum.Name = "tbExtra22Sum";
            tbExtra22Sum.ReadOnly = true;
            tbExtra22Sum.Size = new Size(70, 20);
            tbExtra22Sum.TabStop = false;
            tbExtra22Sum.TextAlign = HorizontalAlignment.Right;
            tbExtra22Sum.Visible = false;
            // 
            // lblErrors
            // 
            lblErrors.Dock = DockStyle.Bottom;
            lblErrors.ForeColor = Color.Firebrick;
            lblErrors.Location = new Point(0, 245);
            lblErrors.Name = "lblErrors";
            lblErrors.Size = new Size(917, 30);
            // 
            // PU6ActivityPeriodControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(dgvPeriods);
            Controls.Add(panelButtons);
            Controls.Add(lblErrors);
            Name = "PU6ActivityPeriodControl";
            Size = new Size(917, 275);
            ((ISupportInitialize)dgvPeriods).EndInit();
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            ResumeLayout(false);
        }
    }
}
