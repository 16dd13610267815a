/*
 * Shows a worker's monthly charges in a grid and their totals in a strip of text boxes under it,
 * all taken from the view model's Charges list. The thirteenth charge item is the totals line, so
 * its grid row is hidden. Bind must be called once after construction: it sets the grid's data
 * source, binds the contribution box to the model, and copies the totals into the strip. Grid and
 * box stay read-only unless the model is an EditPU6ViewModel. Only for editable models,
 * UpdateStatusCharges has the model refresh its per-row edit flags, then locks and greys every row
 * whose charge is not editable.
 */
using VELLABEX.Nabivalka.PU6.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    public class PU6DisableChargeControl : UserControl
    {

        private PU6ViewModel viewModel;
        private List<string> months = new List<string> { "Январь", "Февраль", "Март", "Апрель", "Май",
                "Июнь", "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь", "ИТОГО" };
        private Panel panel1;
        private DataGridView dgvAccruals;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DigitTextBox tbContribution;
        private TextBox tbContibution;
        private TextBox tbPaymentSum;
        private Label label1;
        private DigitColumn digitColumn1;
        private DataGridViewTextBoxColumn ContributionColumn;
        private DataGridViewTextBoxColumn contributionSumColumn;
        private DigitColumn paymentSumColumn;
        private DataGridViewTextBoxColumn monthColumn;
        private IContainer components = null;

        public PU6DisableChargeControl()
        {
            InitializeComponent();
            // Only the designer columns are shown, each filled from the bound item through its
            // DataPropertyName.
            dgvAccruals.AutoGenerateColumns = false;
            // Under Mono the cell text does not fit into 17-pixel rows in the designer's font and is
            // not drawn at all, so there the rows keep the control's font and their default height.
            if (Type.GetType("Mono.Runtime") != null)
            {
                dgvAccruals.DefaultCellStyle.Font = dgvAccruals.Font;
                dgvAccruals.RowTemplate.Height = new DataGridViewRow().Height;
            }
        }

        public void Bind(PU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            dgvAccruals.DataSource = viewModel.Charges;
            // Formatting is on and the model property is written on every change of Value.
            tbContribution.DataBindings.Add("Value", viewModel, "Contribution",
                true, DataSourceUpdateMode.OnPropertyChanged);
            if (!(viewModel is EditPU6ViewModel))
            {
                dgvAccruals.ReadOnly = true;
                tbContribution.ReadOnly = true;
            }
            else
            {
                dgvAccruals.ReadOnly = false;
                tbContribution.ReadOnly = false;
            }
            // Charges[12] is the totals item, so Bind needs at least 13 charges or the index
            // throws. N2 gives two decimals with group separators for the current culture, e.g.
            // 1234.5 becomes 1,234.50 under en-US. These two boxes are filled only here.
            tbPaymentSum.Text = string.Format("{0:N2}", viewModel.Charges[12].PaymentSum);
            tbContibution.Text = string.Format("{0:N2}", viewModel.Charges[12].ContributionSum);
        }

        public void UpdateStatusCharges()
        {
            if (viewModel is EditPU6ViewModel)
            {
                ((EditPU6ViewModel)viewModel).UpdateStatusCharges();

                foreach (DataGridViewRow row in dgvAccruals.Rows)
                {
                    // Assumes every bound item is a ChargeViewModel; any other type makes this
                    // cast throw.
                    ChargeViewModel charge = (ChargeViewModel)row.DataBoundItem;
                    if (!charge.IsEdit)
                    {
                        row.ReadOnly = true;
                        row.DefaultCellStyle.BackColor = Color.LightGray;
                    }
                    else
                    {
                        row.ReadOnly = false;
                        row.DefaultCellStyle.BackColor = Color.White;
                    }
                }
            }
        }

        /// <summary>
        /// Runs for every batch of added rows but tests the grid's total count, so the totals row
        /// is hidden only when a batch leaves exactly 13 rows.
        /// </summary>
        private void dgvAccruals_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // 13-я строка грида - строка ИТОГО, она выводится отдельно под гридом
            if (dgvAccruals.Rows.Count == 13)
            {
                dgvAccruals.Rows[12].Visible = false;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The totals strip is docked under the grid, and its boxes at x 121, 296 and 476 sit under
        /// the grid columns: month is 120 wide, 120+175 is 295, and 295+180 is 475.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle gridCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle digitColumn1CellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle textBoxColumn3CellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle paymentSumCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle contributionSumCellStyle = new DataGridViewCellStyle();
            DataGridViewCellStyle contributionCellStyle = new DataGridViewCellStyle();
            panel1 = new Panel();
            tbContibution = new TextBox();
            tbPaymentSum = new TextBox();
            label1 = new Label();
            tbContribution = new DigitTextBox();
            dgvAccruals = new DataGridView();
            dataGridViewTextBoxColumn1 = new DataGridViewTextBoxColumn();
            digitColumn1 = new DigitColumn();
            dataGridViewTextBoxColumn3 = new DataGridViewTextBoxColumn();
            dataGridViewTextBoxColumn4 = new DataGridViewTextBoxColumn();
            monthColumn = new DataGridViewTextBoxColumn();
            paymentSumColumn = new DigitColumn();
            contributionSumColumn = new DataGridViewTextBoxColumn();
            ContributionColumn = new DataGridViewTextBoxColumn();
            panel1.SuspendLayout();
            ((ISupportInitialize)dgvAccruals).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(tbContibution);
            panel1.Controls.Add(tbPaymentSum);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(tbContribution);
            panel1.Dock = DockStyle.Bottom;
            panel1.Location = new Point(0, 235);
            panel1.Name = "panel1";
            panel1.Size = new Size(683, 28);
            panel1.TabIndex = 0;
            // 
            // tbContibution
            // 
            tbContibution.BackColor = SystemColors.Window;
            tbContibution.Location = new Point(296, 0);
            tbContibution.Name = "tbContibution";
            tbContibution.ReadOnly = true;
            tbContibution.Size = new Size(180, 20);
            tbContibution.TabIndex = 9;
            tbContibution.TextAlign = HorizontalAlignment.Right;
            // 
            // tbPaymentSum
            // 
            tbPaymentSum.BackColor = SystemColors.Window;
            tbPaymentSum.Location = new Point(121, 0);
            tbPaymentSum.Name = "tbPaymentSum";
            tbPaymentSum.ReadOnly = true;
            tbPaymentSum.Size = new Size(175, 20);
            tbPaymentSum.TabIndex = 8;
            tbPaymentSum.TextAlign = HorizontalAlignment.Right;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(48, 3);
            label1.Name = "label1";
            label1.Size = new Size(44, 13);
            label1.TabIndex = 7;
            label1.Text = "ИТОГО";
            // 
            // tbContribution
            // 
            tbContribution.BackColor = SystemColors.Window;
            tbContribution.Location = new Point(476, 0);
            tbContribution.Name = "tbContribution";
            tbContribution.ReadOnly = true;
            tbContribution.Size = new Size(175, 20);
            tbContribution.TabIndex = 6;
            tbContribution.TextAlign = HorizontalAlignment.Right;
            tbContribution.Value = null;
            // 
            // dgvAccruals
            // 
            dgvAccruals.AllowUserToAddRows = false;
            dgvAccruals.AllowUserToDeleteRows = false;
            dgvAccruals.AllowUserToResizeColumns = false;
            dgvAccruals.AllowUserToResizeRows = false;
            dgvAccruals.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            dgvAccruals.Columns.AddRange(new DataGridViewColumn[] {
                monthColumn,
                paymentSumColumn,
                contributionSumColumn,
                ContributionColumn});
            gridCellStyle.Alignment = DataGridViewContentAlignment.MiddleLeft;
            gridCellStyle.BackColor = SystemColors.Window;
            gridCellStyle.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(204)));
            gridCellStyle.ForeColor = SystemColors.ControlText;
            gridCellStyle.SelectionBackColor = SystemColors.Window;
            gridCellStyle.SelectionForeColor = SystemColors.ControlText;
            gridCellStyle.WrapMode = DataGridViewTriState.False;
            dgvAccruals.DefaultCellStyle = gridCellStyle;
            dgvAccruals.Dock = DockStyle.Fill;
            dgvAccruals.Location = new Point(0, 0);
            dgvAccruals.Name = "dgvAccruals";
            dgvAccruals.ReadOnly = true;
            dgvAccruals.RowHeadersVisible = false;
            dgvAccruals.RowTemplate.Height = 17;
            dgvAccruals.Size = new Size(683, 235);
            dgvAccruals.TabIndex = 7;
            dgvAccruals.RowsAdded += new DataGridViewRowsAddedEventHandler(dgvAccruals_RowsAdded);
            // 
            // dataGridViewTextBoxColumn1
            // 
            dataGridViewTextBoxColumn1.DataPropertyName = "Month";
            dataGridViewTextBoxColumn1.HeaderText = "Месяц";
            dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            dataGridViewTextBoxColumn1.ReadOnly = true;
            dataGridViewTextBoxColumn1.Width = 120;
            // 
            // digitColumn1
            // 
            digitColumn1.DataPropertyName = "PaymentSum";
            digitColumn1CellStyle.NullValue = null;
            digitColumn1.DefaultCellStyle = digitColumn1CellStyle;
            digitColumn1.HeaderText = "Начислено (рублей) выплат";
            digitColumn1.Name = "digitColumn1";
            digitColumn1.Resizable = DataGridViewTriState.True;
            digitColumn1.SortMode = DataGridViewColumnSortMode.Automatic;
            digitColumn1.Width = 180;
            // 
            // dataGridViewTextBoxColumn3
            // 
            dataGridViewTextBoxColumn3.DataPropertyName = "PaymentSum";
            textBoxColumn3CellStyle.Format = "N0";
            dataGridViewTextBoxColumn3.DefaultCellStyle = textBoxColumn3CellStyle;
            dataGridViewTextBoxColumn3.HeaderText = "Начислено (рублей) выплат, на которые начисляются взносы на профессиональное пенсионное страхование";
            dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            dataGridViewTextBoxColumn3.ReadOnly = true;
            dataGridViewTextBoxColumn3.Width = 180;
            // 
            // dataGridViewTextBoxColumn4
            // 
            dataGridViewTextBoxColumn4.DataPropertyName = "ContributionSum";
            dataGridViewTextBoxColumn4.HeaderText = "Начислено (рублей) взносов на профессиональное пенсионное страхование";
            dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            dataGridViewTextBoxColumn4.ReadOnly = true;
            dataGridViewTextBoxColumn4.Width = 180;
            // 
            // monthColumn
            // 
            monthColumn.DataPropertyName = "Month";
            monthColumn.HeaderText = "Месяц";
            monthColumn.MinimumWidth = 120;
            monthColumn.Name = "monthColumn";
            monthColumn.ReadOnly = true;
            monthColumn.Width = 120;
            // 
            // paymentSumColumn
            // 
            paymentSumColumn.DataPropertyName = "PaymentSum";
            paymentSumCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            paymentSumCellStyle.NullValue = null;
            paymentSumColumn.DefaultCellStyle = paymentSumCellStyle;
            paymentSumColumn.HeaderText = "Начислено (рублей) выплат";
            paymentSumColumn.Name = "paymentSumColumn";
            paymentSumColumn.ReadOnly = true;
            paymentSumColumn.Resizable = DataGridViewTriState.False;
            paymentSumColumn.SortMode = DataGridViewColumnSortMode.Automatic;
            paymentSumColumn.Width = 175;
            // 
            // contributionSumColumn
            // 
            contributionSumColumn.DataPropertyName = "ContributionSum";
            contributionSumCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            contributionSumCellStyle.NullValue = null;
            contributionSumColumn.DefaultCellStyle = contributionSumCellStyle;
            contributionSumColumn.HeaderText = "Начислено (рублей) взносов ";
            contributionSumColumn.Name = "contributionSumColumn";
            contributionSumColumn.ReadOnly = true;
            contributionSumColumn.Width = 180;
            // 
            // ContributionColumn
            // 
            contributionCellStyle.Alignment = DataGridViewContentAlignment.MiddleRight;
            ContributionColumn.DefaultCellStyle = contributionCellStyle;
            ContributionColumn.HeaderText = "Уплачено (рублей) взносов";
            ContributionColumn.Name = "ContributionColumn";
            ContributionColumn.ReadOnly = true;
            ContributionColumn.Width = 175;
            // 
            // PU6DisableChargeControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(dgvAccruals);
            this.Controls.Add(panel1);
            this.Name = "PU6DisableChargeControl";
            this.Size = new Size(683, 263);
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            ((ISupportInitialize)dgvAccruals).EndInit();
            this.ResumeLayout(false);
        }
    }
}
