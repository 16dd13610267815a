/*
 * Shows how the chosen forms split into packs (one pack per type, year and quarter, at most 200
 * forms), lets the user give the selected pack another number and then forms the packs: the folder
 * is chosen, the packs are saved and unloaded one file per pack. Errors in forming are shown to the
 * user and leave the window open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.Utils;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6.Forms
{
    public class FormationPacksForm : Form
    {
        private readonly FormationPacksViewModel viewModel;
        private DataGridView dgvPacks;
        private Label lblNewPackNum;
        private NumericUpDown nudNewPackNum;
        private Button btnRenumber;
        private Button btnFormate;
        private Button btnCancel;
        private Panel panelButtons;

        /// <param name="pu6Forms">Формы для формирования пачек (с периодами работы и суммами по месяцам)</param>
        /// <param name="fromPackNum">Начальный номер пачки</param>
        public FormationPacksForm(List<PU6DTO> pu6Forms, long fromPackNum)
        {
            InitializeComponent();
            // Order matters: the split is previewed, numbering packs from fromPackNum, before the
            // grid is bound to the view model's Packs.
            viewModel = new FormationPacksViewModel(pu6Forms);
            viewModel.PreviewSplitOnPacks(fromPackNum);
            dgvPacks.DataSource = viewModel.Packs;
            nudNewPackNum.DataBindings.Add("Value", viewModel, "NewPackNum", true, DataSourceUpdateMode.OnPropertyChanged);
            MVVMHelper.ReadBindingsOnPropertyChanged(this, viewModel);
            // Subscribed after binding and then called once by hand, so CurrentPack and NewPackNum
            // match the row that is current when the window opens.
            dgvPacks.SelectionChanged += dgvPacks_SelectionChanged;
            dgvPacks_SelectionChanged(dgvPacks, EventArgs.Empty);
        }

        private void dgvPacks_SelectionChanged(object sender, EventArgs e)
        {
            // CurrentPack is null when the grid has no current row; a pack without a number puts 0
            // in the new-number field.
            viewModel.CurrentPack = dgvPacks.CurrentRow == null ? null : (DgvFormationPackViewModel)dgvPacks.CurrentRow.DataBoundItem;
            if (viewModel.CurrentPack != null)
                viewModel.NewPackNum = viewModel.CurrentPack.NumberPack.GetValueOrDefault();
        }

        private void btnRenumber_Click(object sender, EventArgs e)
        {
            // Nothing happens without a current pack; RenumberPack returning false means the
            // number belongs to another pack, and the message names that number.
            if (viewModel.CurrentPack != null && !viewModel.RenumberPack())
            {
                MessageBox.Show(string.Format("Номер {0} уже занят другой пачкой.", viewModel.NewPackNum),
                    "Перенумерация пачки", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void btnFormate_Click(object sender, EventArgs e)
        {
            try
            {
                // The window closes with OK only when FormatePacks returns true; false leaves it
                // open without a message.
                if (viewModel.FormatePacks())
                {
                    DialogResult = DialogResult.OK;
                }
            }
            catch (Exception ex)
            {
                // The error is logged as well as shown, and the window stays open so the user can
                // try again or cancel.
                Program.Log.Error("Ошибка при формировании пачек", ex);
                MessageBox.Show("Пачки не сформированы: " + ex.Message, "Формирование пачек", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void InitializeComponent()
        {
            dgvPacks = MainForm.CreateGrid("dgvPacks");
            panelButtons = new Panel();
            lblNewPackNum = new Label();
            nudNewPackNum = new NumericUpDown();
            btnRenumber = new Button();
            btnFormate = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)dgvPacks).BeginInit();
            ((System.ComponentModel.ISupportInitialize)nudNewPackNum).BeginInit();
            panelButtons.SuspendLayout();
            SuspendLayout();
            dgvPacks.MultiSelect = false;
            MainForm.AddColumn(dgvPacks, "NumberPack", "Номер пачки", 90);
            MainForm.AddColumn(dgvPacks, "PU6TypeString", "Тип", 50);
            MainForm.AddColumn(dgvPacks, "Year", "Год", 60);
            MainForm.AddColumn(dgvPacks, "Quarter", "Квартал", 60);
            MainForm.AddColumn(dgvPacks, "PU6Count", "Количество форм", 110);
            lblNewPackNum.AutoSize = true;
            lblNewPackNum.Location = new System.Drawing.Point(12, 16);
            lblNewPackNum.Name = "lblNewPackNum";
            lblNewPackNum.Text = "Новый номер пачки";
            nudNewPackNum.Location = new System.Drawing.Point(130, 13);
            nudNewPackNum.Maximum = 99999;
            nudNewPackNum.Name = "nudNewPackNum";
            nudNewPackNum.Size = new System.Drawing.Size(80, 20);
            nudNewPackNum.TabIndex = 0;
            btnRenumber.Location = new System.Drawing.Point(216, 11);
            btnRenumber.Name = "btnRenumber";
            btnRenumber.Size = new System.Drawing.Size(110, 23);
            btnRenumber.TabIndex = 1;
            btnRenumber.Text = "Перенумеровать";
            btnRenumber.Click += btnRenumber_Click;
            btnFormate.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnFormate.Location = new System.Drawing.Point(296, 48);
            btnFormate.Name = "btnFormate";
            btnFormate.Size = new System.Drawing.Size(100, 23);
            btnFormate.TabIndex = 2;
            btnFormate.Text = "Сформировать";
            btnFormate.Click += btnFormate_Click;
            btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new System.Drawing.Point(402, 48);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new System.Drawing.Size(75, 23);
            btnCancel.TabIndex = 3;
            btnCancel.Text = "Отмена";
            panelButtons.Controls.Add(lblNewPackNum);
            panelButtons.Controls.Add(nudNewPackNum);
            panelButtons.Controls.Add(btnRenumber);
            panelButtons.Controls.Add(btnFormate);
            panelButtons.Controls.Add(btnCancel);
            panelButtons.Dock = DockStyle.Bottom;
            panelButtons.Name = "panelButtons";
            panelButtons.Size = new System.Drawing.Size(489, 82);
            CancelButton = btnCancel;
            ClientSize = new System.Drawing.Size(489, 300);
            Controls.Add(dgvPacks);
            Controls.Add(panelButtons);
            MinimizeBox = false;
            Name = "FormationPacksForm";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Формирование пачек";
            ((System.ComponentModel.ISupportInitialize)dgvPacks).EndInit();
            ((System.ComponentModel.ISupportInitialize)nudNewPackNum).EndInit();
            panelButtons.ResumeLayout(false);
            panelButtons.PerformLayout();
            ResumeLayout(false);
        }
    }
}
