/*
 * Hosts the monthly charges grid and the total-paid field for one report view model, and steers
 * keyboard focus through them. Bind attaches a view model and locks everything unless it is an
 * EditPU6ViewModel. UpdateStatusCharges asks the edit model to recompute which months are
 * editable, then greys out and locks the other rows. SelectFirstPaymentSum and the grid's Enter
 * handler move the cursor to the next editable month's payment cell, then to the total field.
 * Reaching the save button is left to whoever handles SelectSaveButton.
 */
using VELLABEX.Nabivalka.PU6.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    public class PU6ChargeControl : UserControl
    {
        /// <summary>
        /// Raised when focus should pass beyond this control, for example on Enter in the total
        /// field or when nothing here is editable; the handler must move focus itself.
        /// </summary>
        public event EventHandler SelectSaveButton;
        private List<string> months = new List<string>() { "Январь", "Февраль", "Март", "Апрель", "Май", "Июнь", "Июль", "Август", "Сентябрь", "Октябрь", "Ноябрь", "Декабрь", "ИТОГО" };
        private PU6ViewModel viewModel;
        private IContainer components = null;

        public PU6ChargeControl()
        {
            InitializeComponent();
            dgvAccruals.AutoGenerateColumns = false;
            // Limits the total-paid input to 15 characters.
            tbContribution.MaxLength = 15;
            dgvAccruals.KeyUp += dgvAccruals_KeyUp;
            tbContribution.EnterKeyDown += tbContribution_EnterKeyDown;
        }

        private void tbContribution_EnterKeyDown(object sender, EventArgs e)
        {
            SelectSaveButton?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Call once per view model, because each call adds the three bindings again.
        /// </summary>
        public void Bind(PU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            dgvAccruals.DataSource = viewModel.Charges;
            tbContribution.DataBindings.Add("Value", viewModel, "Contribution", true, DataSourceUpdateMode.OnPropertyChanged);
            tbContribution.DataBindings.Add("Text", viewModel, "Contribution", true, DataSourceUpdateMode.OnPropertyChanged);
            tbContribution.DataBindings.Add("Enabled", viewModel, "ContributionAccess", true, DataSourceUpdateMode.OnPropertyChanged);

            // Any view model other than the edit type gets a fully read-only grid and field with
            // fixed-height rows.
            if (!(viewModel is EditPU6ViewModel))
            {
                dgvAccruals.ReadOnly = true;
                tbContribution.ReadOnly = true;
                dgvAccruals.RowHeightInfoNeeded += dgvAccruals_RowHeightInfoNeeded;
            }
        }

        private void dgvAccruals_RowHeightInfoNeeded(object sender, DataGridViewRowHeightInfoNeededEventArgs e)
        {
            // Pins every row to 17 pixels instead of letting the grid measure it.
            e.Height = 17;
        }

        private void dgvAccruals_KeyUp(object sender, KeyEventArgs e)
        {
            // Reacts on KeyUp, after the grid's own Enter handling has already moved the current
            // cell down a row.
            if (e.KeyCode == Keys.Return)
            {
                SelectNextControl();
            }
        }

        public void UpdateStatusCharges()
        {
            // Does nothing for a read-only view model. The model is updated before the loop so
            // that each row's IsEdit is current when it is coloured.
            if (viewModel is EditPU6ViewModel model)
            {
                model.UpdateStatusCharges();
                model.SetZeroContributionInCharges();
                foreach (DataGridViewRow dataGridViewRow in dgvAccruals.Rows)
                {
                    // Assumes every grid row is bound to a ChargeViewModel.
                    ChargeViewModel charge = (ChargeViewModel)dataGridViewRow.DataBoundItem;
                    if (!charge.IsEdit)
                    {
                        dataGridViewRow.ReadOnly = true;
                        dataGridViewRow.DefaultCellStyle.BackColor = System.Drawing.Color.LightGray;
                    }
                    else
                    {
                        dataGridViewRow.ReadOnly = false;
                        dataGridViewRow.DefaultCellStyle.BackColor = System.Drawing.Color.White;
                    }
                }
            }
        }

        public void SelectFirstPaymentSum()
        {
            bool isEditSelect = false;
            int rowIndex = 0;
            dgvAccruals.ClearSelection();
            foreach (var chage in viewModel.Charges)
            {
                if (chage.IsEdit == true)
                {
                    // Cell index 1 is the payment column, the only column not marked read-only.
                    dgvAccruals.CurrentCell = dgvAccruals.Rows[rowIndex].Cells[1];
                    isEditSelect = true;
                    break;
                }
                rowIndex++;
            }
            // If no month is editable, focus goes to the total field when it is enabled, and
            // otherwise straight to save.
            if (isEditSelect)
            {
                dgvAccruals.Focus();
            }
            else
            {
                if (tbContribution.Enabled) tbContribution.Focus();
                else
                {
                    SelectSaveButton?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public void SelectSave()
        {
            SelectSaveButton?.Invoke(this, EventArgs.Empty);
        }

        private void SelectNextControl()
        {
            if (dgvAccruals.CurrentCell == null) return;
            // The search includes the current row. After Enter has moved the cursor down, an
            // editable row it lands on stays selected, and locked rows after it are skipped. For
            // example, on row 2 with rows 3 and 4 locked and row 5 editable, Enter ends on row 5.
            var nextRowIndex = dgvAccruals.CurrentCell.RowIndex;
            bool isEditSelect = false;
            dgvAccruals.ClearSelection();
            for (int i = nextRowIndex; i < viewModel.Charges.Count; i++)
            {
                if (viewModel.Charges[i].IsEdit == true)
                {
                    dgvAccruals.CurrentCell = dgvAccruals.Rows[i].Cells[1];
                    isEditSelect = true;
                    break;
                }
            }
            if (isEditSelect)
            {
                dgvAccruals.Focus();
            }
            else
            {
                // Runs once no editable month remains at or below the cursor.
                if (tbContribution.Enabled) tbContribution.Focus();
                else SelectSaveButton?.Invoke(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// The grid's tab index of 30 comes before the total field's 3100, so Tab moves from the
        /// grid to the total field.
        /// </summary>
        private void InitializeComponent()
        {
            var dataGridViewCellStyle1 = new DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new DataGridViewCellStyle();
            var dataGridViewCellStyle3 = new DataGridViewCellStyle();
            var dataGridViewCellStyle4 = new DataGridViewCellStyle();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tbContribution = new VELLABEX.Nabivalka.PU6.Controls.DigitTextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.dgvAccruals = new System.Windows.Forms.DataGridView();
            this.monthColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.paymentsColumn = new VELLABEX.Nabivalka.PU6.Controls.DigitColumn();
            this.contributionSumColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.digitColumn1 = new VELLABEX.Nabivalka.PU6.Controls.DigitColumn();
            this.dataGridViewTextBoxColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.dataGridViewTextBoxColumn4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAccruals)).BeginInit();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.tbContribution);
            this.panel1.Controls.Add(this.label8);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel1.Location = new System.Drawing.Point(0, 228);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(624, 35);
            this.panel1.TabIndex = 0;
            // 
            // tbContribution
            // 
            this.tbContribution.Location = new System.Drawing.Point(304, 5);
            this.tbContribution.Name = "tbContribution";
            this.tbContribution.Size = new System.Drawing.Size(173, 20);
            this.tbContribution.TabIndex = 3100;
            this.tbContribution.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.tbContribution.Value = null;
            // 
            // label8
            // 
            this.label8.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(189, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(109, 13);
            this.label8.TabIndex = 5;
            this.label8.Text = "ИТОГО УПЛАЧЕНО";
            // 
            // dgvAccruals
            // 
            this.dgvAccruals.AllowUserToAddRows = false;
            this.dgvAccruals.AllowUserToDeleteRows = false;
            this.dgvAccruals.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgvAccruals.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.monthColumn,
            this.paymentsColumn,
            this.contributionSumColumn});
            this.dgvAccruals.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgvAccruals.Location = new System.Drawing.Point(0, 0);
            this.dgvAccruals.Name = "dgvAccruals";
            this.dgvAccruals.RowHeadersVisible = false;
            this.dgvAccruals.Size = new System.Drawing.Size(624, 228);
            this.dgvAccruals.TabIndex = 30;
            // 
            // monthColumn
            // 
            this.monthColumn.DataPropertyName = "Month";
            this.monthColumn.HeaderText = "Месяц";
            this.monthColumn.Name = "monthColumn";
            this.monthColumn.ReadOnly = true;
            this.monthColumn.Width = 120;
            // 
            // paymentsColumn
            // 
            this.paymentsColumn.DataPropertyName = "PaymentSum";
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle1.NullValue = null;
            this.paymentsColumn.DefaultCellStyle = dataGridViewCellStyle1;
            this.paymentsColumn.HeaderText = "Начислено (рублей) выплат";
            this.paymentsColumn.Name = "paymentsColumn";
            this.paymentsColumn.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.paymentsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.paymentsColumn.Width = 180;
            // 
            // contributionSumColumn
            // 
            this.contributionSumColumn.DataPropertyName = "ContributionSum";
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle2.Format = "N2";
            this.contributionSumColumn.DefaultCellStyle = dataGridViewCellStyle2;
            this.contributionSumColumn.HeaderText = "Начислено (рублей) взносов ";
            this.contributionSumColumn.Name = "contributionSumColumn";
            this.contributionSumColumn.ReadOnly = true;
            this.contributionSumColumn.Width = 180;
            // 
            // dataGridViewTextBoxColumn1
            // 
            this.dataGridViewTextBoxColumn1.DataPropertyName = "Month";
            this.dataGridViewTextBoxColumn1.HeaderText = "Месяц";
            this.dataGridViewTextBoxColumn1.Name = "dataGridViewTextBoxColumn1";
            this.dataGridViewTextBoxColumn1.ReadOnly = true;
            this.dataGridViewTextBoxColumn1.Width = 120;
            // 
            // digitColumn1
            // 
            this.digitColumn1.DataPropertyName = "PaymentSum";
            dataGridViewCellStyle3.NullValue = null;
            this.digitColumn1.DefaultCellStyle = dataGridViewCellStyle3;
            this.digitColumn1.HeaderText = "Начислено (рублей) выплат";
            this.digitColumn1.Name = "digitColumn1";
            this.digitColumn1.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.digitColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            this.digitColumn1.Width = 180;
            // 
            // dataGridViewTextBoxColumn3
            // 
            this.dataGridViewTextBoxColumn3.DataPropertyName = "PaymentSum";
            dataGridViewCellStyle4.Format = "N0";
            this.dataGridViewTextBoxColumn3.DefaultCellStyle = dataGridViewCellStyle4;
            this.dataGridViewTextBoxColumn3.HeaderText = "Начислено (рублей) выплат, на которые начисляются взносы на профессиональное пенс" +
    "ионное страхование";
            this.dataGridViewTextBoxColumn3.Name = "dataGridViewTextBoxColumn3";
            this.dataGridViewTextBoxColumn3.ReadOnly = true;
            this.dataGridViewTextBoxColumn3.Width = 180;
            // 
            // dataGridViewTextBoxColumn4
            // 
            this.dataGridViewTextBoxColumn4.DataPropertyName = "ContributionSum";
            this.dataGridViewTextBoxColumn4.HeaderText = "Начислено (рублей) взносов на профессиональное пенсионное страхование";
            this.dataGridViewTextBoxColumn4.Name = "dataGridViewTextBoxColumn4";
            this.dataGridViewTextBoxColumn4.ReadOnly = true;
            this.dataGridViewTextBoxColumn4.Width = 180;
            // 
            // PU6ChargeControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dgvAccruals);
            this.Controls.Add(this.panel1);
            this.Name = "PU6ChargeControl";
            this.Size = new System.Drawing.Size(624, 263);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgvAccruals)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Panel panel1;
        private DataGridView dgvAccruals;
        private Label label8;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private DigitColumn digitColumn1;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private DigitTextBox tbContribution;
        private DataGridViewTextBoxColumn monthColumn;
        private DigitColumn paymentsColumn;
        private DataGridViewTextBoxColumn contributionSumColumn;
    }
}
