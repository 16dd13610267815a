/*
 * The persons' commands of the main window: the persons journal, loading persons from a file,
 * unloading them to a file and clearing them, each with its counts reported in a message box.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm
    {
        /// <summary>
        /// Each label|pattern pair is one choice in the file dialogs. Text files are offered first
        /// and all files second.
        /// </summary>
        private const string PersonFileFilter = "Текстовые файлы (*.txt)|*.txt|Все файлы (*.*)|*.*";

        partial void InitPersonCommands()
        {
            mnuPersons.DropDownItems.Add(new ToolStripMenuItem("Журнал ЗЛ", null, mnuPersonsJournal_Click) { Name = "mnuPersonsJournal" });
            mnuPersons.DropDownItems.Add(new ToolStripSeparator());
            mnuPersons.DropDownItems.Add(new ToolStripMenuItem("Загрузить ЗЛ из файла...", null, mnuPersonsLoad_Click) { Name = "mnuPersonsLoad" });
            mnuPersons.DropDownItems.Add(new ToolStripMenuItem("Выгрузить ЗЛ в файл...", null, mnuPersonsUnload_Click) { Name = "mnuPersonsUnload" });
            mnuPersons.DropDownItems.Add(new ToolStripMenuItem("Очистить список ЗЛ", null, mnuPersonsClear_Click) { Name = "mnuPersonsClear" });
        }

        private void mnuPersonsJournal_Click(object sender, EventArgs e)
        {
            // The journal opens as a modal window and is disposed when it closes.
            using (var form = new Forms.PersonsForm(false))
            {
                form.ShowDialog(this);
            }
        }

        private void mnuPersonsLoad_Click(object sender, EventArgs e)
        {
            string fileName;
            // Only the chosen file name is kept. The dialog is disposed before the load starts.
            using (var dialog = new OpenFileDialog { Title = "Загрузка ЗЛ из файла", Filter = PersonFileFilter })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                fileName = dialog.FileName;
            }

            int countPersonsInFile, countLoadedPersons;
            List<PersonDTO> incorrectEnsNumFormatPersons;
            // A false result shows one generic error. On success the three out values give the
            // counts and the persons whose insurance number was rejected.
            if (!new PersonManual().LoadPersonFromFile(fileName, out countPersonsInFile, out countLoadedPersons, out incorrectEnsNumFormatPersons))
            {
                MessageBox.Show(this, "Ошибка при загрузке ЗЛ из файла. Подробности в журнале программы.", "Загрузка ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // For example, with 10 records in the file, 8 loaded and 2 rejected numbers, the
            // message gives 10 and 8 and then lists the two rejected persons.
            string message = string.Format("Записей в файле: {0}.\r\nЗагружено ЗЛ: {1}.", countPersonsInFile, countLoadedPersons);
            if (incorrectEnsNumFormatPersons.Count > 0)
            {
                message += string.Format("\r\nНе загружены ЗЛ с неверным страховым номером ({0}):", incorrectEnsNumFormatPersons.Count);
                // Each rejected person goes on its own line: insurance number, then last, first
                // and middle names.
                foreach (PersonDTO person in incorrectEnsNumFormatPersons)
                    message += string.Format("\r\n{0} {1} {2} {3}", person.EnsuranceNumber, person.LastName, person.FirstName, person.MiddleName);
            }
            MessageBox.Show(this, message, "Загрузка ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        private void mnuPersonsUnload_Click(object sender, EventArgs e)
        {
            string fileName;
            // The dialog suggests persons.txt as the file name. Only a file chosen with OK is
            // written.
            using (var dialog = new SaveFileDialog { Title = "Выгрузка ЗЛ в файл", Filter = PersonFileFilter, FileName = "persons.txt" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK) return;
                fileName = dialog.FileName;
            }

            int countUnloadedPersons;
            // On success the message gives the number of persons written. On failure it points to
            // the program log.
            if (new PersonManual().UnloadPersonToFile(fileName, out countUnloadedPersons))
                MessageBox.Show(this, string.Format("Выгружено ЗЛ: {0}.", countUnloadedPersons), "Выгрузка ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Information);
            else
                MessageBox.Show(this, "Ошибка при выгрузке ЗЛ в файл. Подробности в журнале программы.", "Выгрузка ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private void mnuPersonsClear_Click(object sender, EventArgs e)
        {
            // The count is read before the question so the user sees how many persons would go.
            int count = new PersonDB().GetPersons().Count;
            if (MessageBox.Show(this, string.Format("Удалить из списка все ЗЛ ({0})?", count), "Очистка списка ЗЛ",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;

            new PersonManual().ClearPersons();
            // The remaining persons are counted again after clearing. The deleted number is the
            // before count minus the after count: for example, 120 before and 5 left reads
            // "Удалено ЗЛ: 115. Осталось ЗЛ: 5."
            int left = new PersonDB().GetPersons().Count;
            MessageBox.Show(this, string.Format("Удалено ЗЛ: {0}. Осталось ЗЛ: {1}.", count - left, left),
                "Очистка списка ЗЛ", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
    }
}
