/*
 * Shows the header of one worker's report as read-only text taken from a PU6ViewModel. Bind
 * formats the period, form type and fill date into text once, and leaves a box empty when its
 * value is zero, undefined or a null date. Name, insurance number, profession, special mark,
 * activity and tariff are data-bound, so their boxes follow later property changes on the model.
 * The conclusion row is shown only when the payer has a conclusion available. Each Bind call adds
 * bindings to the same Text properties, so a second call on one instance makes DataBindings.Add
 * throw ArgumentException.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.ViewModel;
using VELLABEX.Domain.PU6;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    public class PU6DisableCommonInformationControl : UserControl
    {

        private PU6ViewModel viewModel;
        private Label label1;
        private Label label6;
        private TextBox tbEnsuranceNumber;
        private Label label5;
        private Label label2;
        private Label label4;
        private Label label3;
        private Label label7;
        private TextBox tbLastName;
        private TextBox tbMiddleName;
        private TextBox tbFirstName;
        private Label label8;
        private Label label9;
        private TextBox tbTariff;
        private TextBox tbYear;
        private TextBox tbQuarter;
        private TextBox tbTypeForm;
        private TextBox tbProfessionCode;
        private TextBox tbSpecialMark;
        private TextBox tbActivityTypeCode;
        private TextBox tbFillDate;
        private Label label10;
        private TextBox tbConclStatus;
        private IContainer components = null;

        public PU6DisableCommonInformationControl()
        {
            InitializeComponent();
        }

        public void Bind(PU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            // A year of zero or below leaves the box empty; 2015 is shown as "2015 год".
            if (viewModel.Year > 0)
            {
                tbYear.Text = string.Format("{0} год", viewModel.Year);
            }
            else
            {
                tbYear.Text = string.Empty;
            }
            // A quarter of 2 is shown as "2 квартал"; zero or below leaves the box empty.
            if (viewModel.Quarter > 0)
            {
                tbQuarter.Text = string.Format("{0} квартал", viewModel.Quarter);
            }
            else
            {
                tbQuarter.Text = string.Empty;
            }

            if (this.viewModel.PU6Type != PU6Type.None)
            {
                tbTypeForm.Text = PU6TypeConverter.ToStr(this.viewModel.PU6Type);
            }
            else
            {
                tbTypeForm.Text = string.Empty;
            }
            // Both DateTime.MinValue and any date BaseDTO.IsNullValue reports as null leave the
            // box empty. Other dates are shown as day.month.year with two-digit day and month.
            if (viewModel.FillDate != DateTime.MinValue && !VELLABEX.Domain.Base.BaseDTO.IsNullValue(viewModel.FillDate))
            {
                tbFillDate.Text = string.Format("{0:dd.MM.yyyy}", viewModel.FillDate);
            }
            else
            {
                tbFillDate.Text = string.Empty;
            }
            // Formatting is off, so the box shows the property's plain text.
            tbEnsuranceNumber.DataBindings.Add("Text", this.viewModel, "EnsuranceNumber", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tbLastName.DataBindings.Add("Text", this.viewModel, "LastName", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tbFirstName.DataBindings.Add("Text", this.viewModel, "FirstName", false,
                DataSourceUpdateMode.OnPropertyChanged);
            tbMiddleName.DataBindings.Add("Text", this.viewModel, "MiddleName", false,
                DataSourceUpdateMode.OnPropertyChanged);
            // Formatting is off and the boxes only show the values: a box's text cannot be parsed back
            // into a profession or special marks, and under Mono such a failed write-back on validation
            // would keep the window from closing.
            tbProfessionCode.DataBindings.Add("Text", this.viewModel, "Profession", false, DataSourceUpdateMode.Never);
            tbSpecialMark.DataBindings.Add("Text", this.viewModel, "SpecialMark", false, DataSourceUpdateMode.Never);
            tbActivityTypeCode.DataBindings.Add("Text", this.viewModel, "ActivityTypeCode");

            // With formatting on, "f1" shows the tariff with one decimal, e.g. 7 becomes 7.0 or
            // 7,0 by culture.
            tbTariff.DataBindings.Add("Text", this.viewModel, "Tariff", true, DataSourceUpdateMode.OnPropertyChanged,
                null, "f1");
            // Both the box and its caption follow the flag; the designer starts them hidden.
            tbConclStatus.Visible = this.viewModel.IsConclusionAvailableForPayer;
            label10.Visible = this.viewModel.IsConclusionAvailableForPayer;
            // Set even when the row is hidden.
            tbConclStatus.Text = this.viewModel.IsConclusionEnabled ? "Да" : "Нет";
        }

        private void RefreshView(PersonDTO person)
        {
            tbEnsuranceNumber.Text = person.EnsuranceNumber;
            tbLastName.Text = person.LastName;
            tbFirstName.Text = person.FirstName;
            tbMiddleName.Text = person.MiddleName;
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
        /// Captions sit at x 23 and boxes at x 183, one row about every 26 pixels; the name uses
        /// three boxes at 183, 320 and 451. AutoScroll keeps every field reachable when the control
        /// is smaller than 594 by 286.
        /// </summary>
        private void InitializeComponent()
        {
            label1 = new Label();
            label6 = new Label();
            tbEnsuranceNumber = new TextBox();
            label5 = new Label();
            label2 = new Label();
            label4 = new Label();
            label3 = new Label();
            label7 = new Label();
            tbLastName = new TextBox();
            tbMiddleName = new TextBox();
            tbFirstName = new TextBox();
            label8 = new Label();
            label9 = new Label();
            tbTariff = new TextBox();
            tbYear = new TextBox();
            tbQuarter = new TextBox();
            tbTypeForm = new TextBox();
            tbProfessionCode = new TextBox();
            tbSpecialMark = new TextBox();
            tbActivityTypeCode = new TextBox();
            tbFillDate = new TextBox();
            label10 = new Label();
            tbConclStatus = new TextBox();
            this.SuspendLayout();
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new Point(23, 120);
            label1.Name = "label1";
            label1.Size = new Size(95, 13);
            label1.TabIndex = 6;
            label1.Text = "Страховой номер";
            // 
            // label6
            // 
            label6.AutoSize = true;
            label6.Location = new Point(23, 200);
            label6.Name = "label6";
            label6.Size = new Size(109, 13);
            label6.TabIndex = 11;
            label6.Text = "Особый показатель";
            // 
            // tbEnsuranceNumber
            // 
            tbEnsuranceNumber.BackColor = SystemColors.Window;
            tbEnsuranceNumber.CharacterCasing = CharacterCasing.Upper;
            tbEnsuranceNumber.Location = new Point(183, 117);
            tbEnsuranceNumber.MaxLength = 14;
            tbEnsuranceNumber.Name = "tbEnsuranceNumber";
            tbEnsuranceNumber.ReadOnly = true;
            tbEnsuranceNumber.Size = new Size(168, 20);
            tbEnsuranceNumber.TabIndex = 15;
            // 
            // label5
            // 
            label5.AutoSize = true;
            label5.Location = new Point(23, 226);
            label5.Name = "label5";
            label5.Size = new Size(126, 13);
            label5.TabIndex = 8;
            label5.Text = "Вид деятельности (код)";
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new Point(23, 146);
            label2.Name = "label2";
            label2.Size = new Size(34, 13);
            label2.TabIndex = 9;
            label2.Text = "ФИО";
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Location = new Point(23, 173);
            label4.Name = "label4";
            label4.Size = new Size(85, 13);
            label4.TabIndex = 7;
            label4.Text = "Код профессии";
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new Point(23, 40);
            label3.Name = "label3";
            label3.Size = new Size(45, 13);
            label3.TabIndex = 10;
            label3.Text = "Период";
            // 
            // label7
            // 
            label7.AutoSize = true;
            label7.Location = new Point(23, 66);
            label7.Name = "label7";
            label7.Size = new Size(65, 13);
            label7.TabIndex = 12;
            label7.Text = "Тип формы";
            // 
            // tbLastName
            // 
            tbLastName.BackColor = SystemColors.Window;
            tbLastName.CharacterCasing = CharacterCasing.Upper;
            tbLastName.Location = new Point(183, 143);
            tbLastName.MaxLength = 50;
            tbLastName.Name = "tbLastName";
            tbLastName.ReadOnly = true;
            tbLastName.Size = new Size(131, 20);
            tbLastName.TabIndex = 13;
            // 
            // tbMiddleName
            // 
            tbMiddleName.BackColor = SystemColors.Window;
            tbMiddleName.CharacterCasing = CharacterCasing.Upper;
            tbMiddleName.Location = new Point(451, 143);
            tbMiddleName.MaxLength = 50;
            tbMiddleName.Name = "tbMiddleName";
            tbMiddleName.ReadOnly = true;
            tbMiddleName.Size = new Size(127, 20);
            tbMiddleName.TabIndex = 14;
            // 
            // tbFirstName
            // 
            tbFirstName.BackColor = SystemColors.Window;
            tbFirstName.CharacterCasing = CharacterCasing.Upper;
            tbFirstName.Location = new Point(320, 143);
            tbFirstName.MaxLength = 50;
            tbFirstName.Name = "tbFirstName";
            tbFirstName.ReadOnly = true;
            tbFirstName.Size = new Size(125, 20);
            tbFirstName.TabIndex = 16;
            // 
            // label8
            // 
            label8.AutoSize = true;
            label8.Location = new Point(23, 93);
            label8.Name = "label8";
            label8.Size = new Size(96, 13);
            label8.TabIndex = 24;
            label8.Text = "Дата заполнения";
            // 
            // label9
            // 
            label9.AutoSize = true;
            label9.Location = new Point(23, 252);
            label9.Name = "label9";
            label9.Size = new Size(40, 13);
            label9.TabIndex = 26;
            label9.Text = "Тариф";
            // 
            // tbTariff
            // 
            tbTariff.BackColor = SystemColors.Window;
            tbTariff.Location = new Point(183, 249);
            tbTariff.Name = "tbTariff";
            tbTariff.ReadOnly = true;
            tbTariff.Size = new Size(100, 20);
            tbTariff.TabIndex = 27;
            // 
            // tbYear
            // 
            tbYear.BackColor = SystemColors.Window;
            tbYear.Location = new Point(183, 37);
            tbYear.Name = "tbYear";
            tbYear.ReadOnly = true;
            tbYear.Size = new Size(82, 20);
            tbYear.TabIndex = 29;
            // 
            // tbQuarter
            // 
            tbQuarter.BackColor = SystemColors.Window;
            tbQuarter.Location = new Point(289, 37);
            tbQuarter.Name = "tbQuarter";
            tbQuarter.ReadOnly = true;
            tbQuarter.Size = new Size(82, 20);
            tbQuarter.TabIndex = 30;
            // 
            // tbTypeForm
            // 
            tbTypeForm.BackColor = SystemColors.Window;
            tbTypeForm.Location = new Point(183, 63);
            tbTypeForm.Name = "tbTypeForm";
            tbTypeForm.ReadOnly = true;
            tbTypeForm.Size = new Size(100, 20);
            tbTypeForm.TabIndex = 31;
            // 
            // tbProfessionCode
            // 
            tbProfessionCode.BackColor = SystemColors.Window;
            tbProfessionCode.Location = new Point(183, 170);
            tbProfessionCode.Name = "tbProfessionCode";
            tbProfessionCode.ReadOnly = true;
            tbProfessionCode.Size = new Size(395, 20);
            tbProfessionCode.TabIndex = 32;
            // 
            // tbSpecialMark
            // 
            tbSpecialMark.BackColor = SystemColors.Window;
            tbSpecialMark.Location = new Point(183, 196);
            tbSpecialMark.Name = "tbSpecialMark";
            tbSpecialMark.ReadOnly = true;
            tbSpecialMark.Size = new Size(395, 20);
            tbSpecialMark.TabIndex = 33;
            // 
            // tbActivityTypeCode
            // 
            tbActivityTypeCode.BackColor = SystemColors.Window;
            tbActivityTypeCode.Location = new Point(183, 223);
            tbActivityTypeCode.Name = "tbActivityTypeCode";
            tbActivityTypeCode.ReadOnly = true;
            tbActivityTypeCode.Size = new Size(395, 20);
            tbActivityTypeCode.TabIndex = 34;
            // 
            // tbFillDate
            // 
            tbFillDate.BackColor = SystemColors.Window;
            tbFillDate.Location = new Point(183, 90);
            tbFillDate.Name = "tbFillDate";
            tbFillDate.ReadOnly = true;
            tbFillDate.Size = new Size(168, 20);
            tbFillDate.TabIndex = 35;
            // 
            // label10
            // 
            label10.AutoSize = true;
            label10.Location = new Point(22, 14);
            label10.Name = "label10";
            label10.Size = new Size(114, 13);
            label10.TabIndex = 10;
            label10.Text = "Наличие заключения";
            label10.Visible = false;
            // 
            // tbConclStatus
            // 
            tbConclStatus.BackColor = SystemColors.Window;
            tbConclStatus.Location = new Point(183, 11);
            tbConclStatus.Name = "tbConclStatus";
            tbConclStatus.ReadOnly = true;
            tbConclStatus.Size = new Size(40, 20);
            tbConclStatus.TabIndex = 29;
            tbConclStatus.Visible = false;
            // 
            // PU6DisableCommonInformationControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoScroll = true;
            this.Controls.Add(tbFillDate);
            this.Controls.Add(tbActivityTypeCode);
            this.Controls.Add(tbSpecialMark);
            this.Controls.Add(tbProfessionCode);
            this.Controls.Add(tbTypeForm);
            this.Controls.Add(tbQuarter);
            this.Controls.Add(tbConclStatus);
            this.Controls.Add(tbYear);
            this.Controls.Add(tbTariff);
            this.Controls.Add(label9);
            this.Controls.Add(label8);
            this.Controls.Add(label1);
            this.Controls.Add(label6);
            this.Controls.Add(tbEnsuranceNumber);
            this.Controls.Add(label5);
            this.Controls.Add(label2);
            this.Controls.Add(label4);
            this.Controls.Add(label10);
            this.Controls.Add(label3);
            this.Controls.Add(label7);
            this.Controls.Add(tbLastName);
            this.Controls.Add(tbMiddleName);
            this.Controls.Add(tbFirstName);
            this.Name = "PU6DisableCommonInformationControl";
            this.Size = new Size(594, 286);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
