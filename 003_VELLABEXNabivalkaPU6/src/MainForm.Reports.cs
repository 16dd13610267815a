/*
 * Adds two items to the reports menu: loading accepted reports from a database file chosen by the
 * user (.sqlite3, .sqlite or .db), and a window to view and print them. Loading runs a
 * ReportsCopier on the file. A file belonging to another payer gets a warning, any other error is
 * logged and shown, and success reports how many reports were loaded out of how many were found.
 */
using System;
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.DAL.Exceptions;
using VELLABEX.Nabivalka.PU6.Forms;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm
    {
        partial void InitReportCommands()
        {
            // Both items are created first and their Click handlers attached afterwards, before
            // they are added to the menu.
            var mnuImportReports = new ToolStripMenuItem("Загрузить перечни из файла...") { Name = "mnuImportReports" };
            var mnuBrowseReports = new ToolStripMenuItem("Просмотр и печать перечней...") { Name = "mnuBrowseReports" };
            mnuImportReports.Click += mnuImportReports_Click;
            mnuBrowseReports.Click += mnuBrowseReports_Click;
            mnuReports.DropDownItems.AddRange(new ToolStripItem[] { mnuImportReports, mnuBrowseReports });
        }

        /// <summary>
        /// Загрузка принятых перечней и справочников из выбранного файла БД перечней
        /// </summary>
        private void mnuImportReports_Click(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog { Title = "Файл перечней", Filter = "Файлы БД (*.sqlite3;*.sqlite;*.db)|*.sqlite3;*.sqlite;*.db|Все файлы (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) != DialogResult.OK)
                    return;

                int countReportsInSource, countLoadedReports;
                Cursor = Cursors.WaitCursor;
                try
                {
                    // The copier is disposed as soon as copying ends, before any message box
                    // opens.
                    using (var copier = new ReportsCopier(dialog.FileName))
                    {
                        copier.CopyReports(out countReportsInSource, out countLoadedReports);
                    }
                }
                catch (DifferentPayersException)
                {
                    MessageBox.Show("Перечни в файле относятся к другому плательщику. Загрузка не выполнена.",
                        "Загрузка перечней", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
                catch (Exception ex)
                {
                    Program.Log.Error("Загрузка перечней", ex);
                    MessageBox.Show("При загрузке перечней произошла ошибка: " + ex.Message,
                        "Загрузка перечней", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                finally
                {
                    // The finally runs on the early returns from both catches as well, so the wait
                    // cursor never stays on.
                    Cursor = Cursors.Default;
                }

                // This line runs only when CopyReports returned normally, so both counts are set.
                // For example, 7 loaded out of 10 shows "7 из 10".
                MessageBox.Show(string.Format("Загружено принятых перечней: {0} из {1}.", countLoadedReports, countReportsInSource),
                    "Загрузка перечней", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void mnuBrowseReports_Click(object sender, EventArgs e)
        {
            using (var form = new ReportsForm())
            {
                form.ShowDialog(this);
            }
        }
    }
}
