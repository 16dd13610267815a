/*
 * The persons journal (ЗЛ): a filter by insurance number and names, the list, and commands to add,
 * edit, delete and print, and a Close button. In choose mode (the PU6 wizard) Close reads Cancel and
 * a Choose button is added; Choose or a double click on a row closes it with OK and the row in
 * SelectedPerson.
 */
using System;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.Utils;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Creates and owns its own PersonsViewModel. chooseMode is fixed at construction and decides
    /// both the buttons and what a double click does.
    /// </summary>
    public class PersonsForm : Form
    {
        private readonly bool chooseMode;
        private PersonsViewModel viewModel;

        private FlowLayoutPanel panelFilter;
        private TextBox tbEnsuranceNum;
        private TextBox tbLastName;
        private TextBox tbFirstName;
        private TextBox tbMiddleName;
        private Button btnFilter;
        private Button btnReset;
        private DataGridView dgvPersons;
        private FlowLayoutPanel panelButtons;
        private Button btnAdd;
        private Button btnEdit;
        private Button btnDelete;
        private Button btnPrint;
        private Button btnCancel;
        private Button btnChoose;

        /// <summary>
        /// Выбранное ЗЛ
        /// </summary>
        public PersonDTO SelectedPerson
        {
            // Updated by the grid's SelectionChanged; a caller reads it after ShowDialog returns
            // OK.
            get { return viewModel.SelectedPerson; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="chooseMode">Окно открыто для выбора ЗЛ</param>
        public PersonsForm(bool chooseMode)
        {
            InitializeComponent();
            this.chooseMode = chooseMode;
            viewModel = new PersonsViewModel();

            tbEnsuranceNum.DataBindings.Add("Text", viewModel, "FilterEnsuranceNum", false, DataSourceUpdateMode.OnPropertyChanged);
            tbLastName.DataBindings.Add("Text", viewModel, "FilterLastName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbFirstName.DataBindings.Add("Text", viewModel, "FilterFirstName", false, DataSourceUpdateMode.OnPropertyChanged);
            tbMiddleName.DataBindings.Add("Text", viewModel, "FilterMiddleName", false, DataSourceUpdateMode.OnPropertyChanged);
            // Edit, Delete and Choose all follow the same OperationEnabled flag.
            btnEdit.DataBindings.Add("Enabled", viewModel, "OperationEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            btnDelete.DataBindings.Add("Enabled", viewModel, "OperationEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            btnChoose.DataBindings.Add("Enabled", viewModel, "OperationEnabled", false, DataSourceUpdateMode.OnPropertyChanged);
            // Columns are defined in InitializeComponent by property name, so the grid shows only
            // those four fields of each PersonDTO.
            dgvPersons.DataSource = viewModel.Persons;
            MVVMHelper.ReadBindingsOnPropertyChanged(this, viewModel);

            // Choose stays bound even when hidden.
            btnChoose.Visible = chooseMode;
            CancelButton = btnCancel;
            if (chooseMode)
            {
                Text = "Выбор застрахованного лица";
                // In choose mode Enter picks the current row; otherwise Enter runs the filter.
                AcceptButton = btnChoose;
            }
            else
            {
                btnCancel.Text = "Закрыть";
                AcceptButton = btnFilter;
            }
        }

        private void dgvPersons_SelectionChanged(object sender, EventArgs e)
        {
            // With an empty grid CurrentRow is null, which clears SelectedPerson.
            viewModel.SelectedPerson = dgvPersons.CurrentRow == null ? null : dgvPersons.CurrentRow.DataBoundItem as PersonDTO;
        }

        private void dgvPersons_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A RowIndex of -1 means the header was double-clicked, so nothing happens.
            if (e.RowIndex < 0) return;
            if (chooseMode) Choose();
            else EditPerson();
        }

        private void btnFilter_Click(object sender, EventArgs e)
        {
            viewModel.FilterPersons();
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            viewModel.ResetFilters();
        }

        private void btnAdd_Click(object sender, EventArgs e)
        {
            // The journal view model is passed in so that PersonForm saves into this journal; the
            // dialog result is not checked here.
            using (PersonForm form = new PersonForm(new PersonViewModel(), viewModel))
            {
                form.ShowDialog(this);
            }
        }

        private void btnEdit_Click(object sender, EventArgs e)
        {
            EditPerson();
        }

        private void EditPerson()
        {
            PersonDTO person = viewModel.SelectedPerson;
            // Returns silently, with no message, when nothing is selected or IsMayBeEdit refuses
            // the person.
            if (person == null || !viewModel.IsMayBeEdit(person)) return;
            using (PersonForm form = new PersonForm(new PersonViewModel(person), viewModel))
            {
                form.ShowDialog(this);
            }
        }

        private void btnDelete_Click(object sender, EventArgs e)
        {
            PersonDTO person = viewModel.SelectedPerson;
            if (person == null) return;
            string message = string.Format("Удалить ЗЛ {0} {1} {2}?", person.EnsuranceNumber, person.LastName, person.FirstName);
            if (MessageBox.Show(this, message, "Удаление ЗЛ", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // Runs only after the user answers Yes; on failure the journal's LastError is shown.
            if (!viewModel.DeleteSelectedPerson())
            {
                MessageBox.Show(this, viewModel.LastError, "Удаление ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void btnPrint_Click(object sender, EventArgs e)
        {
            viewModel.Print();
        }

        private void btnChoose_Click(object sender, EventArgs e)
        {
            Choose();
        }

        private void Choose()
        {
            // Without a selection the form stays open; otherwise setting DialogResult closes it
            // with OK.
            if (viewModel.SelectedPerson == null) return;
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// panelButtons flows right to left, so btnCancel, added first, ends up rightmost with
        /// Choose to its left. Only the insurance number filter limits its length, to 14
        /// characters.
        /// </summary>
        private void InitializeComponent()
        {
            panelFilter = new FlowLayoutPanel();
            tbEnsuranceNum = new TextBox();
            tbLastName = new TextBox();
            tbFirstName = new TextBox();
            tbMiddleName = new TextBox();
            btnFilter = new Button();
            btnReset = new Button();
            dgvPersons = MainForm.CreateGrid("dgvPersons");
            panelButtons = new FlowLayoutPanel();
            btnAdd = new Button();
            btnEdit = new Button();
            btnDelete = new Button();
            btnPrint = new Button();
            btnCancel = new Button();
            btnChoose = new Button();
            ((System.ComponentModel.ISupportInitialize)dgvPersons).BeginInit();
            panelFilter.SuspendLayout();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // panelFilter
            // 
            panelFilter.AutoSize = true;
            panelFilter.Dock = DockStyle.Top;
            panelFilter.Name = "panelFilter";
            panelFilter.Padding = new Padding(3);
            panelFilter.Controls.Add(new Label { Text = "Страховой номер", AutoSize = true, Margin = new Padding(6, 7, 0, 0) });
            panelFilter.Controls.Add(tbEnsuranceNum);
            panelFilter.Controls.Add(new Label { Text = "Фамилия", AutoSize = true, Margin = new Padding(6, 7, 0, 0) });
            panelFilter.Controls.Add(tbLastName);
            panelFilter.Controls.Add(new Label { Text = "Имя", AutoSize = true, Margin = new Padding(6, 7, 0, 0) });
            panelFilter.Controls.Add(tbFirstName);
            panelFilter.Controls.Add(new Label { Text = "Отчество", AutoSize = true, Margin = new Padding(6, 7, 0, 0) });
            panelFilter.Controls.Add(tbMiddleName);
            panelFilter.Controls.Add(btnFilter);
            panelFilter.Controls.Add(btnReset);
            // 
            // tbEnsuranceNum
            // 
            tbEnsuranceNum.CharacterCasing = CharacterCasing.Upper;
            tbEnsuranceNum.MaxLength = 14;
            tbEnsuranceNum.Name = "tbEnsuranceNum";
            tbEnsuranceNum.Width = 110;
            // 
            // tbLastName
            // 
            tbLastName.CharacterCasing = CharacterCasing.Upper;
            tbLastName.Name = "tbLastName";
            tbLastName.Width = 110;
            // 
            // tbFirstName
            // 
            tbFirstName.CharacterCasing = CharacterCasing.Upper;
            tbFirstName.Name = "tbFirstName";
            tbFirstName.Width = 100;
            // 
            // tbMiddleName
            // 
            tbMiddleName.CharacterCasing = CharacterCasing.Upper;
            tbMiddleName.Name = "tbMiddleName";
            tbMiddleName.Width = 110;
            // 
            // btnFilter
            // 
            btnFilter.Name = "btnFilter";
            btnFilter.Text = "Найти";
            btnFilter.Click += btnFilter_Click;
            // 
            // btnReset
            // 
            btnReset.Name = "btnReset";
            btnReset.Text = "Сбросить";
            btnReset.Click += btnReset_Click;
            // 
            // dgvPersons
            // 
            dgvPersons.MultiSelect = false;
            MainForm.AddColumn(dgvPersons, "EnsuranceNumber", "Страховой номер", 130);
            MainForm.AddColumn(dgvPersons, "LastName", "Фамилия", 160);
            MainForm.AddColumn(dgvPersons, "FirstName", "Имя", 140);
            MainForm.AddColumn(dgvPersons, "MiddleName", "Отчество", 160);
            dgvPersons.SelectionChanged += dgvPersons_SelectionChanged;
            dgvPersons.CellDoubleClick += dgvPersons_CellDoubleClick;
            // 
            // panelButtons
            // 
            panelButtons.AutoSize = true;
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.FlowDirection = FlowDirection.RightToLeft;
            panelButtons.Name = "panelButtons";
            panelButtons.Padding = new Padding(3);
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Controls.Add(btnChoose);
            panelButtons.Controls.Add(btnPrint);
            panelButtons.Controls.Add(btnDelete);
            panelButtons.Controls.Add(btnEdit);
            panelButtons.Controls.Add(btnAdd);
            // 
            // btnAdd
            // 
            btnAdd.Name = "btnAdd";
            btnAdd.Text = "Добавить";
            btnAdd.Width = 90;
            btnAdd.Click += btnAdd_Click;
            // 
            // btnEdit
            // 
            btnEdit.Name = "btnEdit";
            btnEdit.Text = "Изменить";
            btnEdit.Width = 90;
            btnEdit.Click += btnEdit_Click;
            // 
            // btnDelete
            // 
            btnDelete.Name = "btnDelete";
            btnDelete.Text = "Удалить";
            btnDelete.Width = 90;
            btnDelete.Click += btnDelete_Click;
            // 
            // btnPrint
            // 
            btnPrint.Name = "btnPrint";
            btnPrint.Text = "Печать";
            btnPrint.Width = 90;
            btnPrint.Click += btnPrint_Click;
            // 
            // btnChoose
            // 
            btnChoose.Name = "btnChoose";
            btnChoose.Text = "Выбрать";
            btnChoose.Width = 90;
            btnChoose.Click += btnChoose_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Name = "btnCancel";
            btnCancel.Text = "Отмена";
            btnCancel.Width = 90;
            // 
            // PersonsForm
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(860, 520);
            Controls.Add(dgvPersons);
            Controls.Add(panelButtons);
            Controls.Add(panelFilter);
            MinimizeBox = false;
            Name = "PersonsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Застрахованные лица";
            ((System.ComponentModel.ISupportInitialize)dgvPersons).EndInit();
            panelFilter.ResumeLayout(false);
            panelFilter.PerformLayout();
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
