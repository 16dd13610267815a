/*
 * Asks for the fill date to set on the chosen PU6 forms; OK returns it in FillDate.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    public class FillDateForm : Form
    {
        private Label lblFillDate;
        private DateTimePicker dtpFillDate;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Дата заполнения
        /// </summary>
        public DateTime FillDate
        {
            // Date drops the time of day, so callers always get midnight of the chosen day.
            get { return dtpFillDate.Value.Date; }
        }

        public FillDateForm()
        {
            InitializeComponent();
            // Today is only the default shown when the window opens.
            dtpFillDate.Value = DateTime.Today;
        }

        private void InitializeComponent()
        {
            lblFillDate = new Label();
            dtpFillDate = new DateTimePicker();
            btnOk = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblFillDate
            // 
            lblFillDate.AutoSize = true;
            lblFillDate.Location = new Point(12, 18);
            lblFillDate.Name = "lblFillDate";
            lblFillDate.Text = "Дата заполнения";
            // 
            // dtpFillDate
            // 
            dtpFillDate.Format = DateTimePickerFormat.Short;
            dtpFillDate.Location = new Point(130, 14);
            dtpFillDate.Name = "dtpFillDate";
            dtpFillDate.Size = new Size(120, 20);
            dtpFillDate.TabIndex = 0;
            // 
            // btnOk
            // 
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new Point(94, 50);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(175, 50);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Отмена";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // FillDateForm
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(264, 86);
            Controls.Add(lblFillDate);
            Controls.Add(dtpFillDate);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "FillDateForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Дата заполнения форм";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
