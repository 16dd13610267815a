/*
 * Adds or edits one person (ЗЛ). The fields are bound to a PersonViewModel, whose errors are put
 * on the fields by the error provider and whose SaveEnabled drives the Save button. Save hands the person in the
 * right alphabet to the journal's view model; the window closes with OK only when it was saved,
 * otherwise the journal's last error (e.g. a duplicate insurance number) is shown and it stays open.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.Utils;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Edits the given PersonViewModel in place and subscribes to its PropertyChanged; the
    /// subscription is removed in Dispose.
    /// </summary>
    internal class PersonForm : Form
    {
        /// <summary>
        /// The edited person; its PersonInRightAlphabet is what gets saved.
        /// </summary>
        private readonly PersonViewModel viewModel;
        /// <summary>
        /// The journal that receives the save and supplies LastError when the save fails.
        /// </summary>
        private readonly PersonsViewModel personsViewModel;

        private TextBox tbEnsuranceNum;
        private TextBox tbLastName;
        private TextBox tbFirstName;
        private TextBox tbMiddleName;
        private Button btnSave;
        private Button btnCancel;
        private ErrorProvider errorProvider;
        /// <summary>
        /// Holds the error provider so it is disposed together with the form.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="viewModel">Модель редактируемого ЗЛ</param>
        /// <param name="personsViewModel">Модель журнала ЗЛ, в который сохраняется ЗЛ</param>
        public PersonForm(PersonViewModel viewModel, PersonsViewModel personsViewModel)
        {
            // Must come first: the controls are null until created, so the bindings below would
            // fail without them.
            InitializeComponent();
            this.viewModel = viewModel;
            this.personsViewModel = personsViewModel;
            Text = viewModel.PersonInRightAlphabet.IsNew() ? "Новое застрахованное лицо" : "Изменение застрахованного лица";

            // OnPropertyChanged writes every keystroke to the view model, so errors and
            // SaveEnabled update while typing rather than when the field loses focus.
            tbEnsuranceNum.DataBindings.Add("Text", viewModel, "EnsuranceNum", false, DataSourceUpdateMode.OnPropertyChanged);
            tbLastName.DataBindings.Add("Text", viewModel, "LastName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbFirstName.DataBindings.Add("Text", viewModel, "FirstName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbMiddleName.DataBindings.Add("Text", viewModel, "MiddleName", false, DataSourceUpdateMode.OnPropertyChanged);
            btnSave.DataBindings.Add("Enabled", viewModel, "SaveEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            MVVMHelper.ReadBindingsOnPropertyChanged(this, viewModel);
            // Removed again in Dispose; otherwise the view model's event would keep a reference to
            // this form.
            viewModel.PropertyChanged += viewModel_PropertyChanged;
        }

        private void viewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ошибки ставятся у полей явно: ErrorProvider в Mono не читает IDataErrorInfo источника
            foreach (TextBox textBox in new[] { tbEnsuranceNum, tbLastName, tbFirstName, tbMiddleName })
            {
                // Each text box has only its Text binding, so index 0 gives the bound view-model
                // property name, e.g. "LastName", and the view model's indexer returns that
                // property's error text. All four fields are refreshed on any property change.
                errorProvider.SetError(textBox, viewModel[textBox.DataBindings[0].BindingMemberInfo.BindingField]);
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // On success, setting DialogResult closes the modal form with OK.
            if (personsViewModel.SavePerson(viewModel.PersonInRightAlphabet))
            {
                DialogResult = DialogResult.OK;
            }
            else
            {
                // The form stays open with the entered values kept, so the user can correct them
                // and try again.
                MessageBox.Show(this, personsViewModel.LastError, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                viewModel.PropertyChanged -= viewModel_PropertyChanged;
                if (components != null) components.Dispose();
            }
            base.Dispose(disposing);
        }

        private static Label CreateLabel(string text, int top)
        {
            // The label is moved down 3 pixels from the text box's top so its text lines up with
            // the text box's text.
            return new Label { Text = text, AutoSize = true, Location = new System.Drawing.Point(12, top + 3) };
        }

        /// <summary>
        /// Enter triggers Save through AcceptButton, and Esc or Cancel closes the form with Cancel
        /// without saving. All four text boxes force upper case; the number is limited to 14
        /// characters and each name to 50.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            tbEnsuranceNum = new TextBox();
            tbLastName = new TextBox();
            tbFirstName = new TextBox();
            tbMiddleName = new TextBox();
            btnSave = new Button();
            btnCancel = new Button();
            errorProvider = new ErrorProvider(components);
            ((ISupportInitialize)errorProvider).BeginInit();
            SuspendLayout();
            // 
            // tbEnsuranceNum
            // 
            tbEnsuranceNum.CharacterCasing = CharacterCasing.Upper;
            tbEnsuranceNum.MaxLength = 14;
            tbEnsuranceNum.Location = new System.Drawing.Point(140, 12);
            tbEnsuranceNum.Name = "tbEnsuranceNum";
            tbEnsuranceNum.Width = 130;
            // 
            // tbLastName
            // 
            tbLastName.CharacterCasing = CharacterCasing.Upper;
            tbLastName.MaxLength = 50;
            tbLastName.Location = new System.Drawing.Point(140, 40);
            tbLastName.Name = "tbLastName";
            tbLastName.Width = 220;
            // 
            // tbFirstName
            // 
            tbFirstName.CharacterCasing = CharacterCasing.Upper;
            tbFirstName.MaxLength = 50;
            tbFirstName.Location = new System.Drawing.Point(140, 68);
            tbFirstName.Name = "tbFirstName";
            tbFirstName.Width = 220;
            // 
            // tbMiddleName
            // 
            tbMiddleName.CharacterCasing = CharacterCasing.Upper;
            tbMiddleName.MaxLength = 50;
            tbMiddleName.Location = new System.Drawing.Point(140, 96);
            tbMiddleName.Name = "tbMiddleName";
            tbMiddleName.Width = 220;
            // 
            // btnSave
            // 
            btnSave.Location = new System.Drawing.Point(246, 136);
            btnSave.Name = "btnSave";
            btnSave.Size = new System.Drawing.Size(80, 23);
            btnSave.Text = "Сохранить";
            btnSave.Click += btnSave_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(332, 136);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(80, 23);
            btnCancel.Text = "Отмена";
            // 
            // errorProvider
            // 
            errorProvider.BlinkStyle = ErrorBlinkStyle.NeverBlink;
            errorProvider.ContainerControl = this;
            // 
            // PersonForm
            // 
            AcceptButton = btnSave;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(420, 175);
            Controls.Add(CreateLabel("Страховой номер", 12));
            Controls.Add(tbEnsuranceNum);
            Controls.Add(CreateLabel("Фамилия", 40));
            Controls.Add(tbLastName);
            Controls.Add(CreateLabel("Имя", 68));
            Controls.Add(tbFirstName);
            Controls.Add(CreateLabel("Отчество", 96));
            Controls.Add(tbMiddleName);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PersonForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ((ISupportInitialize)errorProvider).EndInit();
            ResumeLayout(false);
        }
    }
}
