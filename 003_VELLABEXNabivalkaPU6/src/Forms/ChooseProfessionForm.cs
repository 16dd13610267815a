/*
 * Chooser of the profession of a form filled by conclusion: lists the professions (of the list and of
 * the OKRB) that may be entered by conclusion in the given quarter; OK or a double click returns the
 * selected one in SelectedProfession.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.Model;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    public class ChooseProfessionForm : Form
    {
        private ListBox lbProfessions;
        private Panel panelButtons;
        private Button btnOk;
        private Button btnCancel;

        /// <summary>
        /// Выбранная профессия
        /// </summary>
        public PU6ProfessionModel SelectedProfession
        {
            // Null when nothing is selected.
            get { return lbProfessions.SelectedItem is ProfessionViewModel item ? item.Profession : null; }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="year">Отчетный год</param>
        /// <param name="quarter">Отчетный квартал</param>
        public ChooseProfessionForm(int year, int quarter)
        {
            InitializeComponent();
            // The list is filled once, when the window is created; each DTO is wrapped in a model
            // and a view model before it is added.
            foreach (ProfessionDTO profession in new PU6ProfessionDB().GetProfessionsForConclusionForm(year, quarter))
            {
                lbProfessions.Items.Add(new ProfessionViewModel { Profession = new PU6ProfessionModel { Profession = profession } });
            }
        }

        private void btnOk_Click(object sender, EventArgs e)
        {
            // btnOk has no DialogResult of its own, so without a selection the window stays open;
            // a caller that gets OK can rely on SelectedProfession not being null.
            if (SelectedProfession != null)
            {
                DialogResult = DialogResult.OK;
            }
        }

        private void lbProfessions_DoubleClick(object sender, EventArgs e)
        {
            // A double click goes through the same check, so double-clicking with nothing selected
            // does nothing.
            btnOk_Click(sender, e);
        }

        private void InitializeComponent()
        {
            lbProfessions = new ListBox();
            panelButtons = new Panel();
            btnOk = new Button();
            btnCancel = new Button();
            panelButtons.SuspendLayout();
            SuspendLayout();
            // 
            // lbProfessions
            // 
            lbProfessions.Dock = DockStyle.Fill;
            lbProfessions.HorizontalScrollbar = true;
            lbProfessions.Name = "lbProfessions";
            lbProfessions.TabIndex = 0;
            lbProfessions.DoubleClick += lbProfessions_DoubleClick;
            // 
            // panelButtons
            // 
            panelButtons.Controls.Add(btnOk);
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new Size(640, 40);
            panelButtons.TabIndex = 1;
            // 
            // btnOk
            // 
            btnOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnOk.Location = new Point(472, 8);
            btnOk.Name = "btnOk";
            btnOk.Size = new Size(75, 23);
            btnOk.TabIndex = 0;
            btnOk.Text = "Выбрать";
            btnOk.UseVisualStyleBackColor = true;
            btnOk.Click += btnOk_Click;
            // 
            // btnCancel
            // 
            btnCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(553, 8);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(75, 23);
            btnCancel.TabIndex = 1;
            btnCancel.Text = "Отмена";
            btnCancel.UseVisualStyleBackColor = true;
            // 
            // ChooseProfessionForm
            // 
            AcceptButton = btnOk;
            CancelButton = btnCancel;
            ClientSize = new Size(640, 400);
            Controls.Add(lbProfessions);
            Controls.Add(panelButtons);
            MinimizeBox = false;
            Name = "ChooseProfessionForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Выбор профессии по заключению";
            panelButtons.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
