/*
 * Edits the payer's data through PayerDataViewModel. The constructor copies the model's values
 * into the controls. After that, every text and checkbox change is pushed into the model, and its
 * PropertyChanged event refreshes the error marks and the Save button. Dates go to the model only
 * on save, through SetDate and GetDate, where an unchecked picker stands for
 * BaseDTO.DateTime_NullValue. SavePayer may raise NewPayerIdSaving, which is answered with a
 * Yes/No box. A refusal is recorded so the save handler does not report it as an error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Domain.Base;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Данные страхователя: УНПФ, УНП, наименование, даты госрегистрации и решения о ликвидации,
    /// признак проверки этих дат. Смена УНПФ удаляет пачки и перечни после подтверждения.
    /// </summary>
    public class PayerDataForm : Form
    {
        private Label lblPayerId;
        private TextBox tbPayerId;
        private Label lblUNP;
        private TextBox tbUNP;
        private Label lblPayerName;
        private TextBox tbPayerName;
        private Label lblGosRegDate;
        private DateTimePicker dtpGosRegDate;
        private Label lblLiqSolutionDate;
        private DateTimePicker dtpLiqSolutionDate;
        private CheckBox chbCheckRegAndLiqDates;
        private Label lblConclusion;
        private Button btnSave;
        private Button btnCancel;
        private ErrorProvider errorProvider;
        private IContainer components = null;

        private readonly PayerDataViewModel viewModel;

        /// <summary>
        /// Пользователь отказался от смены страхователя: сохранение не выполнено, но это не ошибка
        /// </summary>
        private bool payerChangeDeclined;

        public PayerDataForm()
        {
            InitializeComponent();
            viewModel = new PayerDataViewModel();
            viewModel.NewPayerIdSaving += viewModel_NewPayerIdSaving;
            viewModel.PropertyChanged += viewModel_PropertyChanged;
            // Values are loaded before the TextChanged handlers are attached, so filling the boxes
            // does not write the same values back into the model.
            tbPayerId.Text = viewModel.PayerId;
            tbUNP.Text = viewModel.UNP;
            tbPayerName.Text = viewModel.PayerName;
            chbCheckRegAndLiqDates.Checked = viewModel.IsCheckRegAndLiqDates;
            btnSave.Enabled = viewModel.SaveEnabled;
            // поля передаются в модель при каждом изменении, чтобы ошибки и доступность сохранения были видны сразу
            tbPayerId.TextChanged += (s, e) => viewModel.PayerId = tbPayerId.Text;
            tbUNP.TextChanged += (s, e) => viewModel.UNP = tbUNP.Text;
            tbPayerName.TextChanged += (s, e) => viewModel.PayerName = tbPayerName.Text;
            chbCheckRegAndLiqDates.CheckedChanged += (s, e) => viewModel.IsCheckRegAndLiqDates = chbCheckRegAndLiqDates.Checked;
            // The date pickers have no change handlers. Their values reach the model only in
            // btnSave_Click.
            SetDate(dtpGosRegDate, viewModel.GosRegDate);
            SetDate(dtpLiqSolutionDate, viewModel.LiqSolutionDate);
            lblConclusion.Text = "Наличие заключения: " + (viewModel.IsConclusionAvailableForPayer ? "Да" : "Нет");
        }

        /// <summary>
        /// Пустая дата показывается снятым флажком
        /// </summary>
        private static void SetDate(DateTimePicker picker, DateTime date)
        {
            // A date not later than the null value shows as unchecked, and the picker keeps its
            // own default Value.
            picker.Checked = date > BaseDTO.DateTime_NullValue;
            if (picker.Checked)
                picker.Value = date;
        }

        private static DateTime GetDate(DateTimePicker picker)
        {
            // The time part is dropped, so only the calendar date is stored.
            return picker.Checked ? picker.Value.Date : BaseDTO.DateTime_NullValue;
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // All three marks are refreshed on every property change, whichever property changed.
            errorProvider.SetError(tbPayerId, viewModel["PayerId"]);
            errorProvider.SetError(tbUNP, viewModel["UNP"]);
            errorProvider.SetError(tbPayerName, viewModel["PayerName"]);
            btnSave.Enabled = viewModel.SaveEnabled;
        }

        private void viewModel_NewPayerIdSaving(object sender, PayerDataViewModel.NewPayerIdSavingEventArgs args)
        {
            // Setting Continue lets the model decide whether to go on with a save that deletes all
            // batches and lists.
            args.Continue = MessageBox.Show(this,
                string.Format("УНПФ страхователя меняется с {0} на {1}. Все пачки и перечни будут удалены из базы. Продолжить?",
                    args.OldPayerId, args.NewPayerId),
                "Смена страхователя", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
            // Needed because SavePayer returns false both on failure and on refusal.
            payerChangeDeclined = !args.Continue;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Reset on every click, so a refusal from an earlier click cannot hide a real failure
            // now.
            payerChangeDeclined = false;
            viewModel.GosRegDate = GetDate(dtpGosRegDate);
            viewModel.LiqSolutionDate = GetDate(dtpLiqSolutionDate);
            // The dialog closes with OK only on a successful save. A declined change leaves it
            // open without a message.
            if (viewModel.SavePayer())
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else if (!payerChangeDeclined)
            {
                MessageBox.Show(this, "Не удалось сохранить данные страхователя.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components owns the error provider, so disposing it releases that provider.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            lblPayerId = new Label();
            tbPayerId = new TextBox();
            lblUNP = new Label();
            tbUNP = new TextBox();
            lblPayerName = new Label();
            tbPayerName = new TextBox();
            lblGosRegDate = new Label();
            dtpGosRegDate = new DateTimePicker();
            lblLiqSolutionDate = new Label();
            dtpLiqSolutionDate = new DateTimePicker();
            chbCheckRegAndLiqDates = new CheckBox();
            lblConclusion = new Label();
            btnSave = new Button();
            btnCancel = new Button();
            errorProvider = new ErrorProvider(components);
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // lblPayerId
            // 
            lblPayerId.AutoSize = true;
            lblPayerId.Location = new Point(12, 15);
            lblPayerId.Name = "lblPayerId";
            lblPayerId.Text = "УНПФ";
            // 
            // tbPayerId
            // 
            tbPayerId.Location = new Point(200, 12);
            tbPayerId.MaxLength = 9;
            tbPayerId.Name = "tbPayerId";
            tbPayerId.Size = new Size(100, 20);
            // 
            // lblUNP
            // 
            lblUNP.AutoSize = true;
            lblUNP.Location = new Point(12, 41);
            lblUNP.Name = "lblUNP";
            lblUNP.Text = "УНП";
            // 
            // tbUNP
            // 
            tbUNP.Location = new Point(200, 38);
            tbUNP.MaxLength = 9;
            tbUNP.Name = "tbUNP";
            tbUNP.Size = new Size(100, 20);
            // 
            // lblPayerName
            // 
            lblPayerName.AutoSize = true;
            lblPayerName.Location = new Point(12, 67);
            lblPayerName.Name = "lblPayerName";
            lblPayerName.Text = "Наименование";
            // 
            // tbPayerName
            // 
            tbPayerName.CharacterCasing = CharacterCasing.Upper;
            tbPayerName.Location = new Point(200, 64);
            tbPayerName.Name = "tbPayerName";
            tbPayerName.Size = new Size(330, 20);
            // 
            // lblGosRegDate
            // 
            lblGosRegDate.AutoSize = true;
            lblGosRegDate.Location = new Point(12, 93);
            lblGosRegDate.Name = "lblGosRegDate";
            lblGosRegDate.Text = "Дата госрегистрации";
            // 
            // dtpGosRegDate
            // 
            dtpGosRegDate.Format = DateTimePickerFormat.Short;
            dtpGosRegDate.Location = new Point(200, 90);
            dtpGosRegDate.Name = "dtpGosRegDate";
            dtpGosRegDate.ShowCheckBox = true;
            dtpGosRegDate.Size = new Size(130, 20);
            // 
            // lblLiqSolutionDate
            // 
            lblLiqSolutionDate.AutoSize = true;
            lblLiqSolutionDate.Location = new Point(12, 119);
            lblLiqSolutionDate.Name = "lblLiqSolutionDate";
            lblLiqSolutionDate.Text = "Дата решения о ликвидации";
            // 
            // dtpLiqSolutionDate
            // 
            dtpLiqSolutionDate.Format = DateTimePickerFormat.Short;
            dtpLiqSolutionDate.Location = new Point(200, 116);
            dtpLiqSolutionDate.Name = "dtpLiqSolutionDate";
            dtpLiqSolutionDate.ShowCheckBox = true;
            dtpLiqSolutionDate.Size = new Size(130, 20);
            // 
            // chbCheckRegAndLiqDates
            // 
            chbCheckRegAndLiqDates.AutoSize = true;
            chbCheckRegAndLiqDates.Location = new Point(15, 145);
            chbCheckRegAndLiqDates.Name = "chbCheckRegAndLiqDates";
            chbCheckRegAndLiqDates.Text = "Проверять даты регистрации и ликвидации";
            // 
            // lblConclusion
            // 
            lblConclusion.AutoSize = true;
            lblConclusion.Location = new Point(12, 172);
            lblConclusion.Name = "lblConclusion";
            // 
            // btnSave
            // 
            btnSave.Location = new Point(344, 200);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(90, 25);
            btnSave.Text = "Сохранить";
            btnSave.Click += btnSave_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(440, 200);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(90, 25);
            btnCancel.Text = "Отмена";
            // 
            // errorProvider
            // 
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.ContainerControl = this;
            // 
            // PayerDataForm
            // 
            CancelButton = btnCancel;
            ClientSize = new Size(560, 237);
            Controls.Add(lblPayerId);
            Controls.Add(tbPayerId);
            Controls.Add(lblUNP);
            Controls.Add(tbUNP);
            Controls.Add(lblPayerName);
            Controls.Add(tbPayerName);
            Controls.Add(lblGosRegDate);
            Controls.Add(dtpGosRegDate);
            Controls.Add(lblLiqSolutionDate);
            Controls.Add(dtpLiqSolutionDate);
            Controls.Add(chbCheckRegAndLiqDates);
            Controls.Add(lblConclusion);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PayerDataForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Данные страхователя";
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
