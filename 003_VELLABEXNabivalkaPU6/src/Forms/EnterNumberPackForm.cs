/*
 * Asks for the number from which the new packs are numbered; it starts at the largest pack number
 * in the database plus one.
 */
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    public class EnterNumberPackForm : Form
    {
        private readonly EnterNumberPackViewModel viewModel = new EnterNumberPackViewModel();
        private Label lblFromPackNum;
        private NumericUpDown nudFromPackNum;
        private Button btnOk;
        private Button btnCancel;

        public EnterNumberPackForm()
        {
            InitializeComponent();
            // OnPropertyChanged writes each change of the field into the view model at once, so
            // FromPackNum reads the shown value even if the field never loses focus.
            nudFromPackNum.DataBindings.Add("Value", viewModel, "FromPackNum", true, DataSourceUpdateMode.OnPropertyChanged);
        }

        /// <summary>
        /// Начальный номер пачки
        /// </summary>
        public long FromPackNum
        {
            get { return viewModel.FromPackNum; }
        }

        private void InitializeComponent()
        {
            lblFromPackNum = new Label();
            nudFromPackNum = new NumericUpDown();
            btnOk = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)nudFromPackNum).BeginInit();
            SuspendLayout();
            lblFromPackNum.AutoSize = true;
            lblFromPackNum.Location = new System.Drawing.Point(12, 16);
            lblFromPackNum.Name = "lblFromPackNum";
            lblFromPackNum.Text = "Начальный номер пачки";
            nudFromPackNum.Location = new System.Drawing.Point(170, 13);
            nudFromPackNum.Minimum = 1;
            nudFromPackNum.Maximum = 99999;
            nudFromPackNum.Name = "nudFromPackNum";
            nudFromPackNum.Size = new System.Drawing.Size(90, 20);
            nudFromPackNum.TabIndex = 0;
            btnOk.DialogResult = DialogResult.OK;
            btnOk.Location = new System.Drawing.Point(104, 50);
            btnOk.Name = "btnOk";
            btnOk.Size = new System.Drawing.Size(75, 23);
            btnOk.TabIndex = 1;
            btnOk.Text = "OK";
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(185, 50);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Отмена";
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(274, 86);
            Controls.Add(lblFromPackNum);
            Controls.Add(nudFromPackNum);
            Controls.Add(btnOk);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "EnterNumberPackForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Формирование пачек";
            ((System.ComponentModel.ISupportInitialize)nudFromPackNum).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
