/*
 * Fills the service menu with windows for payer data, settings, last quarter totals, average
 * salary and the version dialog. Each item builds a new form on click, and ShowServiceForm shows
 * it modally and disposes it. Only the payer data item refreshes the main lists, and only when
 * that dialog closes with OK.
 */
using System.Windows.Forms;
using VELLABEX.Nabivalka.PU6.Forms;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm
    {
        partial void InitServiceCommands()
        {
            mnuService.DropDownItems.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("Данные страхователя...", null, (s, e) => ShowServiceForm(new PayerDataForm(), true)) { Name = "mnuPayerData" },
                new ToolStripMenuItem("Настройки...", null, (s, e) => ShowServiceForm(new PU6SettingsForm(), false)) { Name = "mnuSettings" },
                new ToolStripMenuItem("Итоги последнего квартала...", null, (s, e) => ShowServiceForm(new LastQuarterInfoForm(), false)) { Name = "mnuLastQuarterInfo" },
                new ToolStripMenuItem("Средняя заработная плата...", null, (s, e) => ShowServiceForm(new AverageSalaryForm(), false)) { Name = "mnuAverageSalary" },
                new ToolStripSeparator(),
                new ToolStripMenuItem("О программе...", null, (s, e) => ShowServiceForm(new VersionForm(), false)) { Name = "mnuVersion" }
            });
        }

        /// <summary>
        /// Открывает окно сервиса; после сохранения данных страхователя списки перечитываются,
        /// так как смена страхователя удаляет пачки
        /// </summary>
        private void ShowServiceForm(Form form, bool refreshAfterSave)
        {
            // Because using (form) disposes the window passed in, each click must build a new one,
            // which the lambdas above do.
            using (form)
            {
                if (form.ShowDialog(this) == DialogResult.OK && refreshAfterSave)
                    RefreshAll();
            }
        }
    }
}
