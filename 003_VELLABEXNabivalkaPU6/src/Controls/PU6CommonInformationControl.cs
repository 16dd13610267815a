/*
 * The editable header of a PU6 form, the twin of PU6DisableCommonInformationControl: conclusion flag,
 * period, form type, fill date, phone, insured person, profession, special marks, activity type code
 * and tariff, bound to a PU6ViewModel. Text fields are data-bound both ways. Each drop-down list
 * mirrors its view-model list; the user's choice is written to the view-model property of the same
 * name, and a change of that property (for example after the list was refilled) selects the matching
 * item, or none. Each list also carries a one-way binding to its property, so that the step form can
 * find the control of a property for tooltips. For an edit view model the fields are enabled by its
 * *Access properties. The person and profession choosers are left to the owner through events.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Controls
{
    /// <summary>
    /// Bind does all the wiring. Plain fields get ordinary two-way bindings, each Enabled state
    /// gets a one-way binding to an access flag, and each drop-down list goes through BindComboBox.
    /// For each list, BindComboBox builds two closures: fill copies the view-model list into the
    /// combo's items, and select finds the item whose value equals the model property and selects
    /// it. List refills, property changes and user choices all run through these closures. The
    /// shared isSynchronizing flag tells a model-driven selection change from the user's own, so
    /// only the user's choice writes back. ShowHint sets the tooltip of the profession and special
    /// mark lists after each selection.
    /// </summary>
    public class PU6CommonInformationControl : UserControl
    {
        /// <summary>
        /// Set by Bind; the closures built in BindComboBox and ShowHint read it later.
        /// </summary>
        private PU6ViewModel viewModel;
        /// <summary>
        /// Список заполняется или выделение ставится по модели: это не выбор пользователя
        /// </summary>
        private bool isSynchronizing;
        private IContainer components = null;
        private ToolTip toolTip;
        private CheckBox chkConclusion;
        private Label lblPeriod;
        private ComboBox cbYear;
        private ComboBox cbQuarter;
        private Label lblTypeForm;
        private ComboBox cbPU6Type;
        private Label lblFillDate;
        private DateTimePicker dtpFillDate;
        private Label lblPhone;
        private TextBox tbPhone;
        private Label lblEnsuranceNumber;
        private TextBox tbEnsuranceNumber;
        private Button btnChoosePerson;
        private Label lblFIO;
        private TextBox tbLastName;
        private TextBox tbFirstName;
        private TextBox tbMiddleName;
        private Label lblProfession;
        private ComboBox cbProfession;
        private Button btnChooseProfession;
        private Label lblSpecialMark;
        private ComboBox cbSpecialMark;
        private Label lblActivityTypeCode;
        private ComboBox cbActivityTypeCode;
        private Label lblTariff;
        private ComboBox cbTariff;

        /// <summary>
        /// Выбор ЗЛ из журнала
        /// </summary>
        public event EventHandler ChoosePerson;

        /// <summary>
        /// Выбор профессии по заключению
        /// </summary>
        public event EventHandler ChooseProfession;

        /// <summary>
        /// Переход к записям о стаже (Enter в поле тарифа)
        /// </summary>
        public event EventHandler GoToActivityPeriods;

        public PU6CommonInformationControl()
        {
            InitializeComponent();
        }

        public void Bind(PU6ViewModel viewModel)
        {
            this.viewModel = viewModel;
            // Both visibilities are read once here, not bound, so a later change of
            // IsConclusionAvailableForPayer does not show or hide them.
            chkConclusion.Visible = viewModel.IsConclusionAvailableForPayer;
            btnChooseProfession.Visible = viewModel.IsConclusionAvailableForPayer;
            // Two-way: each click writes the flag to the model at once, and a model change
            // re-checks the box.
            chkConclusion.DataBindings.Add("Checked", viewModel, "IsFormByConclusion", false, DataSourceUpdateMode.OnPropertyChanged);
            btnChooseProfession.DataBindings.Add("Enabled", viewModel, "IsConclusionEnabled", false, DataSourceUpdateMode.Never);
            BindComboBox(cbYear, viewModel.YearDataSource, "Year", item => item.Year);
            BindComboBox(cbQuarter, viewModel.QuarterDataSource, "Quarter", item => item.Quarter);
            BindComboBox(cbPU6Type, viewModel.PU6TypeDataSource, "PU6Type", item => item.PU6Type);
            // Formatting is enabled so the date value passes through the binding's type conversion
            // to the picker's DateTime.
            dtpFillDate.DataBindings.Add("Value", viewModel, "FillDate", true, DataSourceUpdateMode.OnPropertyChanged);
            tbPhone.DataBindings.Add("Text", viewModel, "Phone", false, DataSourceUpdateMode.OnPropertyChanged);
            tbEnsuranceNumber.DataBindings.Add("Text", viewModel, "EnsuranceNumber", false, DataSourceUpdateMode.OnPropertyChanged);
            tbLastName.DataBindings.Add("Text", viewModel, "LastName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbFirstName.DataBindings.Add("Text", viewModel, "FirstName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbMiddleName.DataBindings.Add("Text", viewModel, "MiddleName", false, DataSourceUpdateMode.OnPropertyChanged);
            BindComboBox(cbProfession, viewModel.ProfessionCodeDataSource, "Profession", item => item.Profession);
            BindComboBox(cbSpecialMark, viewModel.SpecialMarkDataSource, "SpecialMark", item => item.SpecialMark);
            BindComboBox(cbActivityTypeCode, viewModel.ActivityTypeCodeDataSource, "ActivityTypeCode", item => item.ActivityTypeCode);
            BindComboBox(cbTariff, viewModel.TariffDataSource, "Tariff", item => item.Tariff);

            // Only an edit model supplies the access flags; with any other model the fields keep
            // their designer Enabled state.
            if (viewModel is EditPU6ViewModel)
            {
                BindAccess(cbYear, "YearAccess");
                BindAccess(cbQuarter, "QuarterAccess");
                BindAccess(cbPU6Type, "TypeFormAccess");
                BindAccess(dtpFillDate, "FillDateAccess");
                BindAccess(tbEnsuranceNumber, "EnsuranceNumberAccess");
                BindAccess(tbLastName, "LastNameAccess");
                BindAccess(tbFirstName, "FirstNameAccess");
                BindAccess(tbMiddleName, "MiddleNameAccess");
                BindAccess(cbProfession, "ProfessionCodeAccess");
                BindAccess(cbSpecialMark, "SpecialMarkAccess");
                BindAccess(cbActivityTypeCode, "ActivityTypeCodeAccess");
                BindAccess(cbTariff, "TariffAccess");
            }
        }

        private void BindAccess(Control control, string accessPropertyName)
        {
            // Never: the control only follows the flag and never writes Enabled back to the model.
            control.DataBindings.Add("Enabled", viewModel, accessPropertyName, false, DataSourceUpdateMode.Never);
        }

        /// <summary>
        /// Связывает выпадающий список со списком модели и ее свойством propertyName; valueOf дает значение элемента
        /// </summary>
        private void BindComboBox<T>(ComboBox comboBox, BindingList<T> dataSource, string propertyName, Func<T, object> valueOf)
        {
            // One descriptor, looked up once by name, is shared by select and the selection
            // handler to read and write the model property.
            PropertyDescriptor property = TypeDescriptor.GetProperties(viewModel)[propertyName];
            comboBox.DataBindings.Add("Tag", viewModel, propertyName, false, DataSourceUpdateMode.Never);

            // Linear search for the first item whose value equals the property; static Equals also
            // matches null to null. For example, Quarter 3 with item values 1, 2, 3, 4 gives index
            // 2, and a value not in the list gives -1, which clears the selection.
            Action select = () =>
            {
                object value = property.GetValue(viewModel);
                int index = -1;
                for (int i = 0; i < dataSource.Count; i++)
                {
                    if (Equals(valueOf(dataSource[i]), value))
                    {
                        index = i;
                        break;
                    }
                }
                // Setting SelectedIndex raises SelectedIndexChanged synchronously; the flag makes
                // that handler skip writing the same value back to the model.
                isSynchronizing = true;
                comboBox.SelectedIndex = index;
                isSynchronizing = false;
                // The hint follows the new selection, including an empty hint when nothing
                // matched.
                ShowHint(comboBox);
            };
            // Rebuilds the items in the model list's order. Clear also drops the selection under
            // the flag, and select then re-selects by value, so a refill keeps the choice whenever
            // the value is still in the list.
            Action fill = () =>
            {
                isSynchronizing = true;
                comboBox.BeginUpdate();
                comboBox.Items.Clear();
                foreach (T item in dataSource)
                {
                    comboBox.Items.Add(item);
                }
                comboBox.EndUpdate();
                isSynchronizing = false;
                select();
            };

            // Any list change (add, remove, item change or reset) triggers a full refill rather
            // than an incremental update.
            dataSource.ListChanged += (sender, e) => fill();
            // Every model property change reaches every list's handler; each reacts only to its
            // own property name.
            viewModel.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == propertyName)
                {
                    select();
                }
            };
            comboBox.SelectedIndexChanged += (sender, e) =>
            {
                // An index of -1, left by a cleared or refilled list, never writes to the model,
                // so the property keeps its value until the user picks an item.
                if (!isSynchronizing && comboBox.SelectedIndex >= 0)
                {
                    // Writing through the descriptor makes the model raise PropertyChanged, which
                    // runs select and finds the same index again under the flag.
                    property.SetValue(viewModel, valueOf((T)comboBox.SelectedItem));
                    ShowHint(comboBox);
                }
            };
            // The first fill at bind time loads the items and selects the model's current value.
            fill();
        }

        /// <summary>
        /// Полный текст выбранной профессии или расшифровка выбранных особых показателей - в подсказке списка
        /// </summary>
        private void ShowHint(ComboBox comboBox)
        {
            // Hint lists exist only on an edit model; otherwise tooltips are left as they are.
            if (!(viewModel is EditPU6ViewModel editViewModel))
            {
                return;
            }
            // The hint lists run parallel to the combo's items, hint i for item i; any other combo
            // gets null and its tooltip is not touched.
            System.Collections.Generic.List<string> hints = comboBox == cbProfession ? editViewModel.HintProfessions
                : comboBox == cbSpecialMark ? editViewModel.HintSpecialMarkCodes : null;
            if (hints != null)
            {
                int index = comboBox.SelectedIndex;
                // An index of -1, or one past the end of a shorter hint list, clears the tooltip
                // instead of failing.
                toolTip.SetToolTip(comboBox, index >= 0 && index < hints.Count ? hints[index] : string.Empty);
            }
        }

        private void btnChoosePerson_Click(object sender, EventArgs e)
        {
            ChoosePerson?.Invoke(this, EventArgs.Empty);
        }

        private void btnChooseProfession_Click(object sender, EventArgs e)
        {
            ChooseProfession?.Invoke(this, EventArgs.Empty);
        }

        private void cbTariff_KeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so the combo still gets its own Enter processing
            // after the event.
            if (e.KeyCode == Keys.Enter)
            {
                GoToActivityPeriods?.Invoke(this, EventArgs.Empty);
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

        /// <summary>
        /// Captions sit at x 23 and fields at x 183, one row about every 26 pixels, as in the read-only
        /// twin but from the top, with the conclusion flag right of the period and the phone right of the
        /// fill date; the name uses three boxes at 183, 320 and 451.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            toolTip = new ToolTip(components);
            chkConclusion = new CheckBox();
            lblPeriod = new Label();
            cbYear = new ComboBox();
            cbQuarter = new ComboBox();
            lblTypeForm = new Label();
            cbPU6Type = new ComboBox();
            lblFillDate = new Label();
            dtpFillDate = new DateTimePicker();
            lblPhone = new Label();
            tbPhone = new TextBox();
            lblEnsuranceNumber = new Label();
            tbEnsuranceNumber = new TextBox();
            btnChoosePerson = new Button();
            lblFIO = new Label();
            tbLastName = new TextBox();
            tbFirstName = new TextBox();
            tbMiddleName = new TextBox();
            lblProfession = new Label();
            cbProfession = new ComboBox();
            btnChooseProfession = new Button();
            lblSpecialMark = new Label();
            cbSpecialMark = new ComboBox();
            lblActivityTypeCode = new Label();
            cbActivityTypeCode = new ComboBox();
            lblTariff = new Label();
            cbTariff = new ComboBox();
            SuspendLayout();
            // 
            // chkConclusion
            // 
            chkConclusion.AutoSize = true;
            chkConclusion.Location = new Point(420, 11);
            chkConclusion.Name = "chkConclusion";
            chkConclusion.Size = new Size(150, 17);
            chkConclusion.TabIndex = 0;
            chkConclusion.Text = "Форма по заключению";
            chkConclusion.Visible = false;
            // 
            // lblPeriod
            // 
            lblPeriod.AutoSize = true;
            lblPeriod.Location = new Point(23, 12);
            lblPeriod.Name = "lblPeriod";
            lblPeriod.Text = "Период";
            // 
            // cbYear
            // 
            cbYear.DropDownStyle = ComboBoxStyle.DropDownList;
            cbYear.Location = new Point(183, 9);
            cbYear.Name = "cbYear";
            cbYear.Size = new Size(100, 21);
            cbYear.TabIndex = 1;
            // 
            // cbQuarter
            // 
            cbQuarter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbQuarter.Location = new Point(289, 9);
            cbQuarter.Name = "cbQuarter";
            cbQuarter.Size = new Size(100, 21);
            cbQuarter.TabIndex = 2;
            // 
            // lblTypeForm
            // 
            lblTypeForm.AutoSize = true;
            lblTypeForm.Location = new Point(23, 38);
            lblTypeForm.Name = "lblTypeForm";
            lblTypeForm.Text = "Тип формы";
            // 
            // cbPU6Type
            // 
            cbPU6Type.DropDownStyle = ComboBoxStyle.DropDownList;
            cbPU6Type.Location = new Point(183, 35);
            cbPU6Type.Name = "cbPU6Type";
            cbPU6Type.Size = new Size(262, 21);
            cbPU6Type.TabIndex = 3;
            // 
            // lblFillDate
            // 
            lblFillDate.AutoSize = true;
            lblFillDate.Location = new Point(23, 64);
            lblFillDate.Name = "lblFillDate";
            lblFillDate.Text = "Дата заполнения";
            // 
            // dtpFillDate
            // 
            dtpFillDate.Format = DateTimePickerFormat.Short;
            dtpFillDate.Location = new Point(183, 61);
            dtpFillDate.Name = "dtpFillDate";
            dtpFillDate.Size = new Size(120, 20);
            dtpFillDate.TabIndex = 4;
            // 
            // lblPhone
            // 
            lblPhone.AutoSize = true;
            lblPhone.Location = new Point(360, 64);
            lblPhone.Name = "lblPhone";
            lblPhone.Text = "Телефон";
            // 
            // tbPhone
            // 
            tbPhone.Location = new Point(420, 61);
            tbPhone.MaxLength = 20;
            tbPhone.Name = "tbPhone";
            tbPhone.Size = new Size(158, 20);
            tbPhone.TabIndex = 5;
            // 
            // lblEnsuranceNumber
            // 
            lblEnsuranceNumber.AutoSize = true;
            lblEnsuranceNumber.Location = new Point(23, 90);
            lblEnsuranceNumber.Name = "lblEnsuranceNumber";
            lblEnsuranceNumber.Text = "Страховой номер";
            // 
            // tbEnsuranceNumber
            // 
            tbEnsuranceNumber.CharacterCasing = CharacterCasing.Upper;
            tbEnsuranceNumber.Location = new Point(183, 87);
            tbEnsuranceNumber.MaxLength = 14;
            tbEnsuranceNumber.Name = "tbEnsuranceNumber";
            tbEnsuranceNumber.Size = new Size(168, 20);
            tbEnsuranceNumber.TabIndex = 6;
            // 
            // btnChoosePerson
            // 
            btnChoosePerson.Location = new Point(357, 85);
            btnChoosePerson.Name = "btnChoosePerson";
            btnChoosePerson.Size = new Size(110, 23);
            btnChoosePerson.TabIndex = 7;
            btnChoosePerson.Text = "Выбрать ЗЛ...";
            btnChoosePerson.UseVisualStyleBackColor = true;
            btnChoosePerson.Click += btnChoosePerson_Click;
            // 
            // lblFIO
            // 
            lblFIO.AutoSize = true;
            lblFIO.Location = new Point(23, 116);
            lblFIO.Name = "lblFIO";
            lblFIO.Text = "ФИО";
            // 
            // tbLastName
            // 
            tbLastName.CharacterCasing = CharacterCasing.Upper;
            tbLastName.Location = new Point(183, 113);
            tbLastName.MaxLength = 50;
            tbLastName.Name = "tbLastName";
            tbLastName.Size = new Size(131, 20);
            tbLastName.TabIndex = 8;
            // 
            // tbFirstName
            // 
            tbFirstName.CharacterCasing = CharacterCasing.Upper;
            tbFirstName.Location = new Point(320, 113);
            tbFirstName.MaxLength = 50;
            tbFirstName.Name = "tbFirstName";
            tbFirstName.Size = new Size(125, 20);
            tbFirstName.TabIndex = 9;
            // 
            // tbMiddleName
            // 
            tbMiddleName.CharacterCasing = CharacterCasing.Upper;
            tbMiddleName.Location = new Point(451, 113);
            tbMiddleName.MaxLength = 50;
            tbMiddleName.Name = "tbMiddleName";
            tbMiddleName.Size = new Size(127, 20);
            tbMiddleName.TabIndex = 10;
            // 
            // lblProfession
            // 
            lblProfession.AutoSize = true;
            lblProfession.Location = new Point(23, 142);
            lblProfession.Name = "lblProfession";
            lblProfession.Text = "Код профессии";
            // 
            // cbProfession
            // 
            cbProfession.DropDownStyle = ComboBoxStyle.DropDownList;
            cbProfession.DropDownWidth = 600;
            cbProfession.Location = new Point(183, 139);
            cbProfession.Name = "cbProfession";
            cbProfession.Size = new Size(560, 21);
            cbProfession.TabIndex = 11;
            // 
            // btnChooseProfession
            // 
            btnChooseProfession.Location = new Point(749, 137);
            btnChooseProfession.Name = "btnChooseProfession";
            btnChooseProfession.Size = new Size(110, 23);
            btnChooseProfession.TabIndex = 12;
            btnChooseProfession.Text = "Выбрать...";
            btnChooseProfession.UseVisualStyleBackColor = true;
            btnChooseProfession.Visible = false;
            btnChooseProfession.Click += btnChooseProfession_Click;
            // 
            // lblSpecialMark
            // 
            lblSpecialMark.AutoSize = true;
            lblSpecialMark.Location = new Point(23, 168);
            lblSpecialMark.Name = "lblSpecialMark";
            lblSpecialMark.Text = "Особый показатель";
            // 
            // cbSpecialMark
            // 
            cbSpecialMark.DropDownStyle = ComboBoxStyle.DropDownList;
            cbSpecialMark.Location = new Point(183, 165);
            cbSpecialMark.Name = "cbSpecialMark";
            cbSpecialMark.Size = new Size(395, 21);
            cbSpecialMark.TabIndex = 13;
            // 
            // lblActivityTypeCode
            // 
            lblActivityTypeCode.AutoSize = true;
            lblActivityTypeCode.Location = new Point(23, 194);
            lblActivityTypeCode.Name = "lblActivityTypeCode";
            lblActivityTypeCode.Text = "Вид деятельности (код)";
            // 
            // cbActivityTypeCode
            // 
            cbActivityTypeCode.DropDownStyle = ComboBoxStyle.DropDownList;
            cbActivityTypeCode.Location = new Point(183, 191);
            cbActivityTypeCode.Name = "cbActivityTypeCode";
            cbActivityTypeCode.Size = new Size(262, 21);
            cbActivityTypeCode.TabIndex = 14;
            // 
            // lblTariff
            // 
            lblTariff.AutoSize = true;
            lblTariff.Location = new Point(23, 220);
            lblTariff.Name = "lblTariff";
            lblTariff.Text = "Тариф";
            // 
            // cbTariff
            // 
            cbTariff.DropDownStyle = ComboBoxStyle.DropDownList;
            cbTariff.Location = new Point(183, 217);
            cbTariff.Name = "cbTariff";
            cbTariff.Size = new Size(100, 21);
            cbTariff.TabIndex = 15;
            cbTariff.KeyDown += cbTariff_KeyDown;
            // 
            // PU6CommonInformationControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(chkConclusion);
            Controls.Add(lblPeriod);
            Controls.Add(cbYear);
            Controls.Add(cbQuarter);
            Controls.Add(lblTypeForm);
            Controls.Add(cbPU6Type);
            Controls.Add(lblFillDate);
            Controls.Add(dtpFillDate);
            Controls.Add(lblPhone);
            Controls.Add(tbPhone);
            Controls.Add(lblEnsuranceNumber);
            Controls.Add(tbEnsuranceNumber);
            Controls.Add(btnChoosePerson);
            Controls.Add(lblFIO);
            Controls.Add(tbLastName);
            Controls.Add(tbFirstName);
            Controls.Add(tbMiddleName);
            Controls.Add(lblProfession);
            Controls.Add(cbProfession);
            Controls.Add(btnChooseProfession);
            Controls.Add(lblSpecialMark);
            Controls.Add(cbSpecialMark);
            Controls.Add(lblActivityTypeCode);
            Controls.Add(cbActivityTypeCode);
            Controls.Add(lblTariff);
            Controls.Add(cbTariff);
            Name = "PU6CommonInformationControl";
            Size = new Size(917, 282);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
