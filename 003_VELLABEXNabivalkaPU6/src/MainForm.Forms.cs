/*
 * The main window's commands on PU-6 forms of the operative list: add a form through the two-step
 * wizard, edit or view the selected form, delete the selected forms and set their fill date. After the
 * wizard saves a form the list is refreshed; a form that failed the check on saving keeps its messages
 * here and its row is marked, the messages shown as the row's tooltip.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.FormationPU6;
using VELLABEX.Nabivalka.PU6.Forms;
using VELLABEX.Nabivalka.PU6.ViewModel;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm
    {
        /// <summary>
        /// Сообщения проверки форм, не прошедших проверку при сохранении, по ИД формы
        /// </summary>
        private readonly Dictionary<long, List<RuleMessage>> invalidForms = new Dictionary<long, List<RuleMessage>>();

        /// <summary>
        /// Результат сохранения формы в последнем запуске мастера
        /// </summary>
        private PU6ChangeEventArgs savedForm;

        /// <summary>
        /// The first three items carry shortcuts Ctrl+N, Ctrl+E and Ctrl+O, which work while the
        /// main window has focus.
        /// </summary>
        partial void InitFormCommands()
        {
            mnuForms.DropDownItems.Add(new ToolStripMenuItem("Добавить форму...", null, mnuAddForm_Click) { ShortcutKeys = Keys.Control | Keys.N });
            mnuForms.DropDownItems.Add(new ToolStripMenuItem("Изменить форму...", null, mnuEditForm_Click) { ShortcutKeys = Keys.Control | Keys.E });
            mnuForms.DropDownItems.Add(new ToolStripMenuItem("Просмотреть форму...", null, mnuViewForm_Click) { ShortcutKeys = Keys.Control | Keys.O });
            mnuForms.DropDownItems.Add(new ToolStripMenuItem("Удалить формы", null, mnuDeleteForms_Click));
            mnuForms.DropDownItems.Add(new ToolStripMenuItem("Установить дату заполнения...", null, mnuSetFillDate_Click));
            // Both handlers look up the row's PU6Id in invalidForms. They run alongside
            // dgv_CellFormatting, which InitializeComponent attaches to the same grid.
            dgvOperative.CellFormatting += dgvOperative_MarkInvalidForm;
            dgvOperative.CellToolTipTextNeeded += dgvOperative_CellToolTipTextNeeded;
        }

        private void mnuAddForm_Click(object sender, EventArgs e)
        {
            RunFormationManager(ChangeType.Add, null);
        }

        private void mnuEditForm_Click(object sender, EventArgs e)
        {
            // Edit and View act on the grid's current row, not on the whole selection. With no
            // current row, nothing happens.
            PU6DTO form = CurrentOperativeForm();
            if (form != null)
            {
                RunFormationManager(ChangeType.Edit, form);
            }
        }

        private void mnuViewForm_Click(object sender, EventArgs e)
        {
            PU6DTO form = CurrentOperativeForm();
            if (form == null)
            {
                return;
            }
            try
            {
                // The form is read again by its id, so the view gets it from the database rather
                // than from the grid's DTO. The using block disposes the window when it closes.
                using (PU6ViewForm viewForm = new PU6ViewForm(new PU6DB().GetPU6Form(form.PU6Id)))
                {
                    viewForm.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Просмотр формы", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void mnuDeleteForms_Click(object sender, EventArgs e)
        {
            List<PU6DTO> forms = SelectedOperativeForms;
            if (forms.Count == 0)
            {
                return;
            }
            // The question shows how many forms are selected. Any answer but Yes stops before
            // anything is deleted.
            if (MessageBox.Show(this, string.Format("Удалить выбранные формы ({0})?", forms.Count), "Удаление форм",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return;
            }
            PU6DB pu6DB = new PU6DB();
            int notRemoved = 0;
            foreach (PU6DTO form in forms)
            {
                // Only a form that was really removed loses its stored check messages. A form that
                // failed to delete keeps its marking and is counted. For example, with 3 selected
                // and 1 failing, the message reports 1.
                if (pu6DB.Remove(form.PU6Id))
                {
                    invalidForms.Remove(form.PU6Id);
                }
                else
                {
                    notRemoved++;
                }
            }
            // RefreshAll also refills the filter lists, which sets every year, quarter and type
            // filter back to its first item. It runs even when some deletions failed.
            RefreshAll();
            if (notRemoved > 0)
            {
                MessageBox.Show(this, string.Format("Не удалось удалить форм: {0}. Подробности в журнале программы.", notRemoved),
                    "Удаление форм", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void mnuSetFillDate_Click(object sender, EventArgs e)
        {
            List<PU6DTO> forms = SelectedOperativeForms;
            if (forms.Count == 0)
            {
                return;
            }
            using (FillDateForm fillDateForm = new FillDateForm())
            {
                if (fillDateForm.ShowDialog(this) != DialogResult.OK)
                {
                    return;
                }
                try
                {
                    // A single call sets the chosen date on all selected forms by id. If it
                    // throws, the error is shown and the list is still refreshed below. A
                    // cancelled dialog returns before any refresh.
                    new PU6DB().UpdateFillDate(forms.Select(f => f.PU6Id).ToList(), fillDateForm.FillDate);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Дата заполнения", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            RefreshOperative();
        }

        /// <summary>
        /// Мастер ввода формы: новой или выбранной (она читается заново со всеми данными)
        /// </summary>
        private void RunFormationManager(ChangeType changeType, PU6DTO form)
        {
            try
            {
                // For Add the view model is null. For Edit the form is read again in full by id
                // and wrapped for the wizard.
                EditPU6ViewModel viewModel = form == null ? null : new EditPU6ViewModel(new PU6DB().GetPU6Form(form.PU6Id));
                FormationPU6FormManager manager = new FormationPU6FormManager(changeType, viewModel);
                // The handler is subscribed before Create, so every save made during the wizard
                // reaches FinishCreatingForm.
                manager.FinishCreatingForm += FormationManager_FinishCreatingForm;
                // Clearing savedForm stops a result from an earlier wizard run from being shown
                // again. It is non-null after Create only if the handler fired before Create
                // returned.
                savedForm = null;
                manager.Create();
                if (savedForm != null)
                {
                    ShowSavedForm(savedForm);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Форма ПУ-6", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Форма сохранена: запоминается результат ее проверки; список обновляется, когда мастер закрыт
        /// </summary>
        private void FormationManager_FinishCreatingForm(object sender, PU6ChangeEventArgs e)
        {
            // The stored messages follow the form's latest save. For example, form 15 saved
            // invalid gets an entry and a marked row; saved valid later, its entry is removed and
            // the row is no longer marked.
            if (e.IsValid)
            {
                invalidForms.Remove(e.PU6Id);
            }
            else
            {
                invalidForms[e.PU6Id] = e.ErrorMessages;
            }
            // If the wizard saves more than once, only the last save is kept and selected
            // afterwards.
            savedForm = e;
        }

        /// <summary>
        /// После сохранения формы (добавленной или измененной) перезаполнить фильтры, обновить списки и выделить сохраненную форму
        /// </summary>
        private void ShowSavedForm(PU6ChangeEventArgs e)
        {
            // RefreshAll rebinds the grids, so the old selection is lost. The loop then selects
            // again by id only the row of the saved form. If the filters hide that form, no row
            // ends up selected.
            RefreshAll();
            foreach (DataGridViewRow row in dgvOperative.Rows)
            {
                row.Selected = ((PU6DTO)row.DataBoundItem).PU6Id == e.PU6Id;
                if (row.Selected)
                {
                    // Moving the current cell also makes the saved form the current row, so Edit
                    // and View act on it next.
                    dgvOperative.CurrentCell = row.Cells[0];
                }
            }
        }

        private PU6DTO CurrentOperativeForm()
        {
            // The current row's bound DTO, or null when the grid has no current row.
            return dgvOperative.CurrentRow == null ? null : (PU6DTO)dgvOperative.CurrentRow.DataBoundItem;
        }

        private void dgvOperative_MarkInvalidForm(object sender, DataGridViewCellFormattingEventArgs e)
        {
            // A RowIndex of -1 is the header row, which has no bound form. Every cell of a failed
            // form's row gets the background colour.
            if (e.RowIndex >= 0 && invalidForms.ContainsKey(((PU6DTO)dgvOperative.Rows[e.RowIndex].DataBoundItem).PU6Id))
            {
                e.CellStyle.BackColor = Color.MistyRose;
            }
        }

        private void dgvOperative_CellToolTipTextNeeded(object sender, DataGridViewCellToolTipTextNeededEventArgs e)
        {
            List<RuleMessage> messages;
            // The null test covers a failed form stored with no message list. The tooltip puts
            // each message's text on its own line.
            if (e.RowIndex >= 0 && invalidForms.TryGetValue(((PU6DTO)dgvOperative.Rows[e.RowIndex].DataBoundItem).PU6Id, out messages) && messages != null)
            {
                e.ToolTipText = string.Join(Environment.NewLine, messages.Select(m => m.Text));
            }
        }
    }
}
