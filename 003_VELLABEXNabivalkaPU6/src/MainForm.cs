/*
 * The main window. The "operative" tab lists the PU-6 forms not yet in a pack, with their filters and
 * count; the "archive" tab lists the packs by filter and the forms of the selected pack. The menu
 * holds the commands; each area adds its own items in a MainForm.<Area>.cs part.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Utils;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// These top-level menus are created empty in InitializeComponent. Each area part adds its
        /// own items to them in its Init method.
        /// </summary>
        private MenuStrip menuStrip;
        private ToolStripMenuItem mnuForms;
        private ToolStripMenuItem mnuPacks;
        private ToolStripMenuItem mnuPersons;
        private ToolStripMenuItem mnuReports;
        private ToolStripMenuItem mnuService;
        private TabControl tabControl;
        private TabPage tabOperative;
        private TabPage tabArchive;

        /// <summary>
        /// The operative tab's filters. RefreshOperative reads them again on every refresh, so they
        /// apply only when a refresh runs.
        /// </summary>
        private TextBox tbOpEnsuranceNum;
        private TextBox tbOpLastName;
        private ComboBox cbOpYear;
        private ComboBox cbOpQuarter;
        private ComboBox cbOpPU6Type;
        private TextBox tbOpActivityTypeCode;
        private TextBox tbOpTariff;
        private DateTimePicker dtpOpFillDate;
        private Button btnOpFilter;
        private Button btnOpReset;
        private DataGridView dgvOperative;
        private Label lblOpCount;

        /// <summary>
        /// The archive tab's filters. The name, number, activity code and tariff filters apply both
        /// to the pack list and to the forms of the selected pack.
        /// </summary>
        private ComboBox cbArYear;
        private ComboBox cbArQuarter;
        private ComboBox cbArPU6Type;
        private TextBox tbArPackNum;
        private TextBox tbArLastName;
        private TextBox tbArEnsuranceNum;
        private TextBox tbArActivityTypeCode;
        private TextBox tbArTariff;
        private Button btnArFilter;
        private Button btnArReset;
        private SplitContainer splitArchive;
        private DataGridView dgvPacks;
        private DataGridView dgvPackForms;
        private Label lblArCount;

        public MainForm()
        {
            // InitializeComponent must run first, because the Init methods add items to its menus
            // and attach handlers to dgvOperative.
            InitializeComponent();
            Text = "ПУ-6";
            // The Init methods run in this order, so the forms menu lists the form commands before
            // Print and Check.
            InitFormCommands();
            InitCheckCommands();
            InitPackCommands();
            InitPersonCommands();
            InitReportCommands();
            InitServiceCommands();
            // The first refresh fills the filter lists and then both grids.
            RefreshAll();
        }

        // Commands of each area, in the MainForm.<Area>.cs parts: forms (entering, editing, deleting),
        // checking and printing forms, packs, persons, reports, service windows.
        partial void InitFormCommands();
        partial void InitCheckCommands();
        partial void InitPackCommands();
        partial void InitPersonCommands();
        partial void InitReportCommands();
        partial void InitServiceCommands();

        /// <summary>
        /// Формы оперативного списка, выделенные в таблице
        /// </summary>
        internal List<PU6DTO> SelectedOperativeForms
        {
            // The grid uses full-row selection, so SelectedRows holds every selected row. Each one
            // is cast to the PU6DTO it is bound to.
            get { return dgvOperative.SelectedRows.Cast<DataGridViewRow>().Select(r => (PU6DTO)r.DataBoundItem).ToList(); }
        }

        /// <summary>
        /// Все формы оперативного списка в порядке таблицы
        /// </summary>
        internal List<PU6DTO> OperativeForms
        {
            // Every row in the grid, used by Check when nothing is selected.
            get { return dgvOperative.Rows.Cast<DataGridViewRow>().Select(r => (PU6DTO)r.DataBoundItem).ToList(); }
        }

        internal PackDTO SelectedPack
        {
            // The current row rather than the selection. The packs grid allows one selected row.
            get { return dgvPacks.CurrentRow == null ? null : (PackDTO)dgvPacks.CurrentRow.DataBoundItem; }
        }

        internal void RefreshOperative()
        {
            // Blank text boxes are passed as trimmed empty strings, and an unset combo gives 0
            // through SelectedValue. The operative and archive queries list quarter and year in
            // opposite orders, so check the parameter order before editing either call.
            var forms = new PU6DB().GetPU6FormsByOperativeFilter(
                tbOpEnsuranceNum.Text.Trim(), tbOpLastName.Text.Trim(),
                SelectedValue(cbOpQuarter, (QuarterViewModel q) => q.Quarter),
                SelectedValue(cbOpYear, (YearViewModel y) => y.Year),
                tbOpActivityTypeCode.Text.Trim(), DoubleConverter.GetFilterTariff(tbOpTariff.Text.Trim()),
                dtpOpFillDate.Checked ? dtpOpFillDate.Value.Date : BaseDTO.DateTime_NullValue,
                cbOpPU6Type.SelectedItem is PU6TypeViewModel type ? type.PU6Type : PU6Type.None);
            // Each refresh binds a new SortableBindingList. Any sort order and selection the user
            // set is lost.
            dgvOperative.DataSource = new SortableBindingList<PU6DTO>(forms);
            // The label shows two counts: the forms matching the filter, and the total of forms
            // not in a pack from a separate query.
            lblOpCount.Text = string.Format("Показано форм: {0}. Всего оперативных форм: {1}", forms.Count, new PU6DB().GetCountUnpackPU6Forms());
        }

        internal void RefreshArchive()
        {
            long packNum;
            // If the pack number does not parse, for example "12a" or an empty box, packNum stays
            // 0 and 0 is passed.
            long.TryParse(tbArPackNum.Text.Trim(), out packNum);
            var packs = new PackDB().GetPacksByFilter(
                SelectedValue(cbArYear, (YearViewModel y) => y.Year),
                SelectedValue(cbArQuarter, (QuarterViewModel q) => q.Quarter),
                cbArPU6Type.SelectedItem is PU6TypeViewModel type ? type.PU6Type : PU6Type.None,
                packNum, tbArLastName.Text.Trim(), tbArEnsuranceNum.Text.Trim(), tbArActivityTypeCode.Text.Trim(),
                DoubleConverter.GetFilterTariff(tbArTariff.Text.Trim()));
            dgvPacks.DataSource = new SortableBindingList<PackDTO>(packs);
            lblArCount.Text = string.Format("Показано пачек: {0}. Всего пачек: {1}", packs.Count, new PackDB().GetCountPack());
            // Called explicitly so the forms grid follows the new pack list. With no current pack
            // it gets an empty list.
            RefreshPackForms();
        }

        private void RefreshPackForms()
        {
            var pack = SelectedPack;
            // Forms are read only for the current pack. The same archive text filters narrow them,
            // so a pack found by last name shows only that person's forms.
            var forms = pack == null
                ? new List<PU6DTO>()
                : new PU6DB().GetPU6FormsByArchiveFilter(pack.PU6PackId, tbArLastName.Text.Trim(), tbArEnsuranceNum.Text.Trim(),
                    tbArActivityTypeCode.Text.Trim(), DoubleConverter.GetFilterTariff(tbArTariff.Text.Trim()));
            dgvPackForms.DataSource = new SortableBindingList<PU6DTO>(forms);
        }

        /// <summary>
        /// Returns the value chosen by the selector when the selected item is of type T, and 0
        /// otherwise, for example when nothing is selected.
        /// </summary>
        private static int SelectedValue<T>(ComboBox comboBox, Func<T, int> value) where T : class
        {
            return comboBox.SelectedItem is T item ? value(item) : 0;
        }

        /// <summary>
        /// Clearing and refilling each combo sets it to its first item, the view model built with
        /// no value. Every refresh through RefreshAll therefore resets the year, quarter and type
        /// filters, while the text filters keep their contents.
        /// </summary>
        private void FillFilterSources()
        {
            var lastQuarterInfoDB = new LastQuarterInfoDB();
            FillYears(cbOpYear, lastQuarterInfoDB.GetYearsInOperativeTab());
            FillYears(cbArYear, lastQuarterInfoDB.GetYearsInArchieveTab());
            foreach (var comboBox in new[] { cbOpQuarter, cbArQuarter })
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(new QuarterViewModel());
                // The first item carries no quarter, followed by one item for each quarter from 1
                // to 4.
                for (int quarter = 1; quarter <= 4; quarter++)
                    comboBox.Items.Add(new QuarterViewModel { Quarter = quarter });
                comboBox.SelectedIndex = 0;
            }
            foreach (var comboBox in new[] { cbOpPU6Type, cbArPU6Type })
            {
                comboBox.Items.Clear();
                comboBox.Items.Add(new PU6TypeViewModel { PU6Type = PU6Type.None });
                // A type is kept only if converting it to the server type returns the same value.
                // None has already been added as the first item.
                foreach (PU6Type pu6Type in Enum.GetValues(typeof(PU6Type)))
                {
                    // фильтры различают только основные типы
                    if (pu6Type != PU6Type.None && PU6TypeConverter.ToServerPU6Type(pu6Type) == pu6Type)
                        comboBox.Items.Add(new PU6TypeViewModel { PU6Type = pu6Type });
                }
                comboBox.SelectedIndex = 0;
            }
        }

        private static void FillYears(ComboBox comboBox, List<int> years)
        {
            // The years come from the database, so the list only offers years that occur on that
            // tab. They are listed newest first, after the empty item.
            comboBox.Items.Clear();
            comboBox.Items.Add(new YearViewModel());
            foreach (int year in years.OrderByDescending(y => y))
                comboBox.Items.Add(new YearViewModel { Year = year });
            comboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Обновить списки фильтров и обе вкладки после изменения данных
        /// </summary>
        internal void RefreshAll()
        {
            // The filter lists are refilled first so that both refreshes read the reset combos.
            FillFilterSources();
            RefreshOperative();
            RefreshArchive();
        }

        private void btnOpFilter_Click(object sender, EventArgs e)
        {
            RefreshOperative();
        }

        private void btnOpReset_Click(object sender, EventArgs e)
        {
            // The chained assignment empties all four boxes. Index 0 selects the first item of
            // each combo, and unchecking the date removes the date filter.
            tbOpEnsuranceNum.Text = tbOpLastName.Text = tbOpActivityTypeCode.Text = tbOpTariff.Text = string.Empty;
            cbOpYear.SelectedIndex = cbOpQuarter.SelectedIndex = cbOpPU6Type.SelectedIndex = 0;
            dtpOpFillDate.Checked = false;
            RefreshOperative();
        }

        private void btnArFilter_Click(object sender, EventArgs e)
        {
            RefreshArchive();
        }

        private void btnArReset_Click(object sender, EventArgs e)
        {
            // The archive reset has no date filter. It clears the pack number too, which then
            // parses to 0.
            tbArPackNum.Text = tbArLastName.Text = tbArEnsuranceNum.Text = tbArActivityTypeCode.Text = tbArTariff.Text = string.Empty;
            cbArYear.SelectedIndex = cbArQuarter.SelectedIndex = cbArPU6Type.SelectedIndex = 0;
            RefreshArchive();
        }

        private void dgvPacks_SelectionChanged(object sender, EventArgs e)
        {
            // Every change of the current pack queries that pack's forms again.
            RefreshPackForms();
        }

        /// <summary>
        /// Пустые значения DTO показываются пустыми ячейками, тип формы - буквой
        /// </summary>
        internal static void dgv_CellFormatting(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // The switch matches on the runtime type of the cell value. A PU6Type is shown as its
            // client string, or as empty for None.
            switch (e.Value)
            {
                case PU6Type pu6Type:
                    e.Value = pu6Type == PU6Type.None ? string.Empty : PU6TypeConverter.ToClientStr(pu6Type);
                    e.FormattingApplied = true;
                    break;
                // The four numeric and date types share one branch: a value equal to the DTO's
                // null sentinel is shown as an empty cell. Any other value keeps the column's
                // normal format, such as N2 or d.
                case int i when BaseDTO.IsNullValue(i):
                case long l when BaseDTO.IsNullValue(l):
                case decimal d when BaseDTO.IsNullValue(d):
                case DateTime dt when BaseDTO.IsNullValue(dt):
                    e.Value = string.Empty;
                    e.FormattingApplied = true;
                    break;
            }
        }

        internal static DataGridView CreateGrid(string name)
        {
            // With AutoGenerateColumns off, only columns added through AddColumn appear. Full-row
            // selection is what makes SelectedRows hold the selected rows.
            var grid = new DataGridView
            {
                Name = name,
                Dock = DockStyle.Fill,
                AutoGenerateColumns = false,
                AllowUserToAddRows = false,
                AllowUserToDeleteRows = false,
                ReadOnly = true,
                SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                RowHeadersWidth = 24,
                BackgroundColor = SystemColors.Window
            };
            return grid;
        }

        internal static void AddColumn(DataGridView grid, string property, string header, int width, string format = null)
        {
            // The column's name is "col" followed by the property name. With automatic sort mode,
            // header clicks sort a bound grid only if its data source supports sorting.
            var column = new DataGridViewTextBoxColumn
            {
                DataPropertyName = property,
                Name = "col" + property,
                HeaderText = header,
                Width = width,
                SortMode = DataGridViewColumnSortMode.Automatic
            };
            // A null format keeps the default display. "N1" and "N2" give one and two decimals,
            // and "d" gives a short date.
            if (format != null)
                column.DefaultCellStyle.Format = format;
            grid.Columns.Add(column);
        }

        private static void AddFormColumns(DataGridView grid)
        {
            // The operative grid and the selected-pack forms grid share these columns, so a change
            // here affects both.
            AddColumn(grid, "PU6Type", "Тип", 40);
            AddColumn(grid, "EnsuranceNum", "Страховой номер", 120);
            AddColumn(grid, "LName", "Фамилия", 120);
            AddColumn(grid, "FName", "Имя", 100);
            AddColumn(grid, "MName", "Отчество", 110);
            AddColumn(grid, "Year", "Год", 50);
            AddColumn(grid, "Quarter", "Квартал", 55);
            AddColumn(grid, "ActivityTypeCode", "Код вида работ", 100);
            AddColumn(grid, "Tariff", "Тариф", 55, "N1");
            AddColumn(grid, "PaymentSum", "Сумма выплат", 100, "N2");
            AddColumn(grid, "ContributionSum", "Начислено взносов", 110, "N2");
            AddColumn(grid, "Contribution", "Уплачено взносов", 110, "N2");
            AddColumn(grid, "FillDate", "Дата заполнения", 100, "d");
        }

        /// <summary>
        /// Надпись и поле фильтра в строке панели фильтров
        /// </summary>
        private static T AddFilter<T>(FlowLayoutPanel panel, string caption, T control, int width) where T : Control
        {
            // The label's top margin of 7 brings its text level with the control next to it. The
            // control is returned so the caller can set its field on the same line.
            panel.Controls.Add(new Label { Text = caption, AutoSize = true, Margin = new Padding(6, 7, 0, 0) });
            control.Width = width;
            panel.Controls.Add(control);
            return control;
        }

        private static ComboBox CreateCombo()
        {
            // DropDownList style stops typed text, so SelectedItem is always one of the view
            // models or null.
            return new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
        }

        /// <summary>
        /// In each tab the Fill control is added before the Bottom and Top controls. Docking lays
        /// out later-added controls first, so the label and filter panel take their strips and the
        /// grid fills what is left; the tab control and the menu strip follow the same rule.
        /// </summary>
        private void InitializeComponent()
        {
            menuStrip = new MenuStrip();
            mnuForms = new ToolStripMenuItem("Формы ПУ-6");
            mnuPacks = new ToolStripMenuItem("Пачки");
            mnuPersons = new ToolStripMenuItem("Застрахованные лица");
            mnuReports = new ToolStripMenuItem("Перечни");
            mnuService = new ToolStripMenuItem("Сервис");
            tabControl = new TabControl();
            tabOperative = new TabPage("Оперативные формы");
            tabArchive = new TabPage("Архив пачек");
            SuspendLayout();
            // 
            // menuStrip
            // 
            menuStrip.Items.AddRange(new ToolStripItem[] { mnuForms, mnuPacks, mnuPersons, mnuReports, mnuService });
            menuStrip.Name = "menuStrip";
            // 
            // tabOperative: filters, forms, count
            // 
            var opFilters = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(3) };
            tbOpEnsuranceNum = AddFilter(opFilters, "Страховой номер", new TextBox { CharacterCasing = CharacterCasing.Upper, MaxLength = 14 }, 110);
            tbOpLastName = AddFilter(opFilters, "Фамилия", new TextBox { CharacterCasing = CharacterCasing.Upper }, 110);
            cbOpYear = AddFilter(opFilters, "Год", CreateCombo(), 80);
            cbOpQuarter = AddFilter(opFilters, "Квартал", CreateCombo(), 80);
            cbOpPU6Type = AddFilter(opFilters, "Тип", CreateCombo(), 230);
            tbOpActivityTypeCode = AddFilter(opFilters, "Код вида работ", new TextBox { CharacterCasing = CharacterCasing.Upper }, 90);
            tbOpTariff = AddFilter(opFilters, "Тариф", new TextBox(), 50);
            dtpOpFillDate = AddFilter(opFilters, "Дата заполнения", new DateTimePicker { Format = DateTimePickerFormat.Short, ShowCheckBox = true, Checked = false }, 110);
            btnOpFilter = new Button { Text = "Найти", Name = "btnOpFilter" };
            btnOpReset = new Button { Text = "Сбросить", Name = "btnOpReset" };
            btnOpFilter.Click += btnOpFilter_Click;
            btnOpReset.Click += btnOpReset_Click;
            opFilters.Controls.Add(btnOpFilter);
            opFilters.Controls.Add(btnOpReset);
            dgvOperative = CreateGrid("dgvOperative");
            AddFormColumns(dgvOperative);
            dgvOperative.CellFormatting += dgv_CellFormatting;
            lblOpCount = new Label { Dock = DockStyle.Bottom, Height = 22, Name = "lblOpCount", TextAlign = ContentAlignment.MiddleLeft };
            tabOperative.Controls.Add(dgvOperative);
            tabOperative.Controls.Add(lblOpCount);
            tabOperative.Controls.Add(opFilters);
            // 
            // tabArchive: filters, packs, forms of the selected pack, count
            // 
            var arFilters = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true, Padding = new Padding(3) };
            cbArYear = AddFilter(arFilters, "Год", CreateCombo(), 80);
            cbArQuarter = AddFilter(arFilters, "Квартал", CreateCombo(), 80);
            cbArPU6Type = AddFilter(arFilters, "Тип", CreateCombo(), 170);
            tbArPackNum = AddFilter(arFilters, "Номер пачки", new TextBox(), 60);
            tbArLastName = AddFilter(arFilters, "Фамилия", new TextBox { CharacterCasing = CharacterCasing.Upper }, 110);
            tbArEnsuranceNum = AddFilter(arFilters, "Страховой номер", new TextBox { CharacterCasing = CharacterCasing.Upper, MaxLength = 14 }, 110);
            tbArActivityTypeCode = AddFilter(arFilters, "Код вида работ", new TextBox { CharacterCasing = CharacterCasing.Upper }, 90);
            tbArTariff = AddFilter(arFilters, "Тариф", new TextBox(), 50);
            btnArFilter = new Button { Text = "Найти", Name = "btnArFilter" };
            btnArReset = new Button { Text = "Сбросить", Name = "btnArReset" };
            btnArFilter.Click += btnArFilter_Click;
            btnArReset.Click += btnArReset_Click;
            arFilters.Controls.Add(btnArFilter);
            arFilters.Controls.Add(btnArReset);
            dgvPacks = CreateGrid("dgvPacks");
            dgvPacks.MultiSelect = false;
            AddColumn(dgvPacks, "PackNum", "Номер пачки", 80);
            AddColumn(dgvPacks, "PU6Type", "Тип", 40);
            AddColumn(dgvPacks, "Year", "Год", 50);
            AddColumn(dgvPacks, "Quarter", "Квартал", 55);
            AddColumn(dgvPacks, "PU6Count", "Форм", 50);
            AddColumn(dgvPacks, "PaymentSum", "Сумма выплат", 100, "N2");
            AddColumn(dgvPacks, "ContributionSum", "Начислено взносов", 110, "N2");
            AddColumn(dgvPacks, "Contribution", "Уплачено взносов", 110, "N2");
            AddColumn(dgvPacks, "CreationDate", "Дата создания", 100, "d");
            dgvPacks.CellFormatting += dgv_CellFormatting;
            dgvPacks.SelectionChanged += dgvPacks_SelectionChanged;
            dgvPackForms = CreateGrid("dgvPackForms");
            AddFormColumns(dgvPackForms);
            dgvPackForms.CellFormatting += dgv_CellFormatting;
            splitArchive = new SplitContainer { Dock = DockStyle.Fill, Orientation = Orientation.Horizontal, SplitterDistance = 200 };
            splitArchive.Panel1.Controls.Add(dgvPacks);
            splitArchive.Panel2.Controls.Add(dgvPackForms);
            lblArCount = new Label { Dock = DockStyle.Bottom, Height = 22, Name = "lblArCount", TextAlign = ContentAlignment.MiddleLeft };
            tabArchive.Controls.Add(splitArchive);
            tabArchive.Controls.Add(lblArCount);
            tabArchive.Controls.Add(arFilters);
            // 
            // tabControl
            // 
            tabControl.Dock = DockStyle.Fill;
            tabControl.Name = "tabControl";
            tabControl.TabPages.Add(tabOperative);
            tabControl.TabPages.Add(tabArchive);
            // 
            // MainForm
            // 
            ClientSize = new Size(1200, 720);
            Controls.Add(tabControl);
            Controls.Add(menuStrip);
            MainMenuStrip = menuStrip;
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            WindowState = FormWindowState.Maximized;
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
