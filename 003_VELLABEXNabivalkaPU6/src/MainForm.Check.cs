/*
 * Adds Print and Check items to the forms menu and handles them. Print loads the selected
 * operative forms in full, copies each form's payer number into the form and sends the list to the
 * printer, logging and showing any failure. Check runs a PU6FormsChecker over the selected forms,
 * or over every listed form when none is selected, and then passes the checker to a results
 * dialog.
 */
using System;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.Forms;

namespace VELLABEX.Nabivalka.PU6
{
    /// <summary>
    /// Печать и проверка форм оперативного списка
    /// </summary>
    public partial class MainForm
    {
        private ToolStripMenuItem mnuPrintForms;
        private ToolStripMenuItem mnuCheckForms;

        partial void InitCheckCommands()
        {
            // The click handler goes to the constructor, so no separate Click hookup is needed.
            // InitFormCommands runs earlier in the MainForm constructor, so these two items come
            // after the form items in the menu.
            mnuPrintForms = new ToolStripMenuItem("Печать", null, mnuPrintForms_Click) { Name = "mnuPrintForms" };
            mnuCheckForms = new ToolStripMenuItem("Проверить", null, mnuCheckForms_Click) { Name = "mnuCheckForms" };
            mnuForms.DropDownItems.Add(mnuPrintForms);
            mnuForms.DropDownItems.Add(mnuCheckForms);
        }

        /// <summary>
        /// Печать выделенных форм целиком, со страхователем
        /// </summary>
        private void mnuPrintForms_Click(object sender, EventArgs e)
        {
            // The property builds a new list from the grid's selected rows on each read, so it is
            // read once and kept in a local.
            var forms = SelectedOperativeForms;
            if (forms.Count == 0)
            {
                MessageBox.Show("Выделите формы для печати.", "Печать", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            try
            {
                // Only the loaded full forms are printed, not the grid's DTOs. Any failure in
                // loading, copying the payer number or printing falls into the one catch below.
                var fullForms = PU6FormsChecker.LoadFullForms(forms);
                // формы вне пачки не хранят номер плательщика, печать берет его из формы
                fullForms.ForEach(f => f.PayerId = f.Payer.PayerId);
                Printer.Print(fullForms);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex.Message, ex);
                MessageBox.Show(ex.Message, "Ошибка печати", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Проверка выделенных форм (если не выделено ни одной - всех форм списка) и показ результатов
        /// </summary>
        private void mnuCheckForms_Click(object sender, EventArgs e)
        {
            // With no selection the whole list is checked. The second empty test covers an
            // operative list that has no rows at all.
            var forms = SelectedOperativeForms;
            if (forms.Count == 0)
                forms = OperativeForms;
            if (forms.Count == 0)
            {
                MessageBox.Show("Нет форм для проверки.", "Проверка", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            var checker = new PU6FormsChecker();
            // The finally restores the cursor even if Check throws. That exception is not caught
            // here, so in that case no results dialog is shown.
            Cursor = Cursors.WaitCursor;
            try
            {
                checker.Check(forms);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // The dialog gets the checker itself, after Check has run on it.
            using (var form = new ValidationResultForm(checker))
                form.ShowDialog(this);
        }
    }
}
