/*
 * Edits the stored settings: the chief's name, the phone and the defaults for new PU6 forms. The
 * constructor loads the settings, or an empty DTO when none exist, into two text boxes and three
 * drop-downs. Each drop-down starts with a blank item (the year and quarter ones built without
 * values), and SelectItem falls back to that item when nothing matches. On save, blank text
 * becomes BaseDTO.String_NullValue, and year and quarter are written only when a real item is
 * chosen. The dialog closes with OK only if the database save succeeds; otherwise it shows an
 * error and stays open.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    /// <summary>
    /// Настройки: ФИО руководителя, телефон и значения по умолчанию для новых форм ПУ-6
    /// (год, квартал, тип формы)
    /// </summary>
    public class PU6SettingsForm : Form
    {
        private Label lblChiefFIO;
        private TextBox tbChiefFIO;
        private Label lblPhone;
        private TextBox tbPhone;
        private Label lblDefaultYear;
        private ComboBox cbDefaultYear;
        private Label lblDefaultQuarter;
        private ComboBox cbDefaultQuarter;
        private Label lblDefaultPU6Type;
        private ComboBox cbDefaultPU6Type;
        private Button btnSave;
        private Button btnCancel;

        public PU6SettingsForm()
        {
            InitializeComponent();
            PU6ParamsDTO settings = new PU6SettingsDB().GetSettings() ?? new PU6ParamsDTO();
            tbChiefFIO.Text = settings.ChiefFIO;
            tbPhone.Text = settings.Phone;

            cbDefaultYear.Items.Add(new YearViewModel());
            // Twelve years from ten before the current year: for current year Y, that is Y-10
            // through Y+1.
            List<int> years = Enumerable.Range(DateTime.Now.Year - 10, 12).ToList();
            // A stored year outside that window is appended so it can still be shown. The
            // descending sort then places it in order.
            if (settings.DefaultYear > 0 && !years.Contains(settings.DefaultYear))
                years.Add(settings.DefaultYear);
            foreach (int year in years.OrderByDescending(y => y))
                cbDefaultYear.Items.Add(new YearViewModel { Year = year });
            // A negative stored year is matched as 0.
            SelectItem(cbDefaultYear, (YearViewModel y) => y.Year == Math.Max(settings.DefaultYear, 0));

            cbDefaultQuarter.Items.Add(new QuarterViewModel());
            for (int quarter = 1; quarter <= 4; quarter++)
                cbDefaultQuarter.Items.Add(new QuarterViewModel { Quarter = quarter });
            SelectItem(cbDefaultQuarter, (QuarterViewModel q) => q.Quarter == Math.Max(settings.DefaultQuarter, 0));

            // в базе тип хранится буквой основного типа, поэтому по умолчанию предлагаются только основные типы
            foreach (PU6Type pu6Type in new[] { PU6Type.None, PU6Type.Initial, PU6Type.Correction, PU6Type.Rejection, PU6Type.PensionAssignment })
                cbDefaultPU6Type.Items.Add(new PU6TypeViewModel { PU6Type = pu6Type });
            SelectItem(cbDefaultPU6Type, (PU6TypeViewModel t) => t.PU6Type == settings.DefaultPU6Type);
        }

        /// <summary>
        /// Index 0 is selected first, so a value with no match leaves the first (blank) item
        /// chosen. The loop stops at the first match. Every item must be a T, or the cast throws.
        /// </summary>
        private static void SelectItem<T>(ComboBox comboBox, Func<T, bool> match) where T : class
        {
            comboBox.SelectedIndex = 0;
            for (int i = 0; i < comboBox.Items.Count; i++)
            {
                if (match((T)comboBox.Items[i]))
                {
                    comboBox.SelectedIndex = i;
                    break;
                }
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // Text is trimmed before saving, and whitespace-only input counts as empty.
            var settings = new PU6ParamsDTO
            {
                ChiefFIO = tbChiefFIO.Text.Trim().Length > 0 ? tbChiefFIO.Text.Trim() : BaseDTO.String_NullValue,
                Phone = tbPhone.Text.Trim().Length > 0 ? tbPhone.Text.Trim() : BaseDTO.String_NullValue,
                DefaultPU6Type = ((PU6TypeViewModel)cbDefaultPU6Type.SelectedItem).PU6Type
            };
            int year = ((YearViewModel)cbDefaultYear.SelectedItem).Year;
            // The blank item is skipped, so the DTO keeps its own default for the year.
            if (year > 0)
                settings.DefaultYear = year;
            int quarter = ((QuarterViewModel)cbDefaultQuarter.SelectedItem).Quarter;
            if (quarter > 0)
                settings.DefaultQuarter = quarter;
            // Nothing is written unless Save reports success.
            if (new PU6SettingsDB().Save(settings))
            {
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(this, "Не удалось сохранить настройки.", "Ошибка", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            lblChiefFIO = new Label();
            tbChiefFIO = new TextBox();
            lblPhone = new Label();
            tbPhone = new TextBox();
            lblDefaultYear = new Label();
            cbDefaultYear = new ComboBox();
            lblDefaultQuarter = new Label();
            cbDefaultQuarter = new ComboBox();
            lblDefaultPU6Type = new Label();
            cbDefaultPU6Type = new ComboBox();
            btnSave = new Button();
            btnCancel = new Button();
            SuspendLayout();
            // 
            // lblChiefFIO
            // 
            lblChiefFIO.AutoSize = true;
            lblChiefFIO.Location = new Point(12, 15);
            lblChiefFIO.Name = "lblChiefFIO";
            lblChiefFIO.Text = "ФИО руководителя";
            // 
            // tbChiefFIO
            // 
            tbChiefFIO.Location = new Point(180, 12);
            tbChiefFIO.Name = "tbChiefFIO";
            tbChiefFIO.Size = new Size(280, 20);
            // 
            // lblPhone
            // 
            lblPhone.AutoSize = true;
            lblPhone.Location = new Point(12, 41);
            lblPhone.Name = "lblPhone";
            lblPhone.Text = "Телефон";
            // 
            // tbPhone
            // 
            tbPhone.Location = new Point(180, 38);
            tbPhone.Name = "tbPhone";
            tbPhone.Size = new Size(150, 20);
            // 
            // lblDefaultYear
            // 
            lblDefaultYear.AutoSize = true;
            lblDefaultYear.Location = new Point(12, 68);
            lblDefaultYear.Name = "lblDefaultYear";
            lblDefaultYear.Text = "Год по умолчанию";
            // 
            // cbDefaultYear
            // 
            cbDefaultYear.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDefaultYear.Location = new Point(180, 65);
            cbDefaultYear.Name = "cbDefaultYear";
            cbDefaultYear.Size = new Size(100, 21);
            // 
            // lblDefaultQuarter
            // 
            lblDefaultQuarter.AutoSize = true;
            lblDefaultQuarter.Location = new Point(12, 95);
            lblDefaultQuarter.Name = "lblDefaultQuarter";
            lblDefaultQuarter.Text = "Квартал по умолчанию";
            // 
            // cbDefaultQuarter
            // 
            cbDefaultQuarter.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDefaultQuarter.Location = new Point(180, 92);
            cbDefaultQuarter.Name = "cbDefaultQuarter";
            cbDefaultQuarter.Size = new Size(100, 21);
            // 
            // lblDefaultPU6Type
            // 
            lblDefaultPU6Type.AutoSize = true;
            lblDefaultPU6Type.Location = new Point(12, 122);
            lblDefaultPU6Type.Name = "lblDefaultPU6Type";
            lblDefaultPU6Type.Text = "Тип формы по умолчанию";
            // 
            // cbDefaultPU6Type
            // 
            cbDefaultPU6Type.DropDownStyle = ComboBoxStyle.DropDownList;
            cbDefaultPU6Type.Location = new Point(180, 119);
            cbDefaultPU6Type.Name = "cbDefaultPU6Type";
            cbDefaultPU6Type.Size = new Size(200, 21);
            // 
            // btnSave
            // 
            btnSave.Location = new Point(274, 155);
            btnSave.Name = "btnSave";
            btnSave.Size = new Size(90, 25);
            btnSave.Text = "Сохранить";
            btnSave.Click += btnSave_Click;
            // 
            // btnCancel
            // 
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(370, 155);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(90, 25);
            btnCancel.Text = "Отмена";
            // 
            // PU6SettingsForm
            // 
            AcceptButton = btnSave;
            CancelButton = btnCancel;
            ClientSize = new Size(474, 192);
            Controls.Add(lblChiefFIO);
            Controls.Add(tbChiefFIO);
            Controls.Add(lblPhone);
            Controls.Add(tbPhone);
            Controls.Add(lblDefaultYear);
            Controls.Add(cbDefaultYear);
            Controls.Add(lblDefaultQuarter);
            Controls.Add(cbDefaultQuarter);
            Controls.Add(lblDefaultPU6Type);
            Controls.Add(cbDefaultPU6Type);
            Controls.Add(btnSave);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "PU6SettingsForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Настройки";
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
