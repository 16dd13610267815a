/*
 * The packs menu: forming packs from the chosen operative forms, the transfers window, and for the
 * pack selected in the archive: unloading it again, printing it and deleting it with its forms.
 */
using System;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Forms;
using VELLABEX.Nabivalka.PU6.Utils;

namespace VELLABEX.Nabivalka.PU6
{
    public partial class MainForm
    {
        partial void InitPackCommands()
        {
            // The separator splits the commands for building packs and transfers from the commands
            // that act on the pack selected in the archive.
            mnuPacks.DropDownItems.AddRange(new ToolStripItem[]
            {
                new ToolStripMenuItem("Сформировать пачки", null, mnuFormatePacks_Click) { Name = "mnuFormatePacks" },
                new ToolStripMenuItem("Перечисления", null, mnuTransfers_Click) { Name = "mnuTransfers" },
                new ToolStripSeparator(),
                new ToolStripMenuItem("Выгрузить пачку повторно", null, mnuUnloadPack_Click) { Name = "mnuUnloadPack" },
                new ToolStripMenuItem("Печать пачки", null, mnuPrintPack_Click) { Name = "mnuPrintPack" },
                new ToolStripMenuItem("Удалить пачку", null, mnuDeletePack_Click) { Name = "mnuDeletePack" }
            });
        }

        private void mnuFormatePacks_Click(object sender, EventArgs e)
        {
            // Packs are formed only from forms selected in the operative grid. With none selected,
            // the user gets a hint and nothing else happens.
            var forms = SelectedOperativeForms;
            if (forms.Count == 0)
            {
                MessageBox.Show("Выберите оперативные формы ПУ-6 для формирования пачек.", "Формирование пачек", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }
            long fromPackNum;
            using (var enterNumberPackForm = new EnterNumberPackForm())
            {
                // A cancelled number dialog ends the command before anything is loaded. The
                // starting pack number is read before the dialog is disposed.
                if (enterNumberPackForm.ShowDialog(this) != DialogResult.OK) return;
                fromPackNum = enterNumberPackForm.FromPackNum;
            }
            // в файл пачки выгружаются периоды работы и суммы по месяцам
            var pu6DB = new PU6DB();
            // Each selected DTO is filled in place. The same objects then go to FormationPacksForm
            // together with the starting number.
            foreach (PU6DTO pu6 in forms)
                pu6DB.FillPU6FormWithInnerObjects(pu6);
            using (var formationPacksForm = new FormationPacksForm(forms, fromPackNum))
                formationPacksForm.ShowDialog(this);
            // The refresh runs however the packs dialog closed, so both the operative list and the
            // archive show the current state.
            RefreshAll();
        }

        private void mnuTransfers_Click(object sender, EventArgs e)
        {
            using (var asurPaidForm = new ASURPaidForm())
                asurPaidForm.ShowDialog(this);
        }

        /// <summary>
        /// Выбранная в архиве пачка с плательщиком, формами и данными о перечислениях; null, если пачка не выбрана
        /// </summary>
        private PackDTO GetSelectedPackWithForms()
        {
            // SelectedPack is the current row of the packs grid, which allows only one selected
            // row.
            if (SelectedPack == null)
            {
                MessageBox.Show("Выберите пачку в архиве.", "Пачки", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return null;
            }
            var packDB = new PackDB();
            // The pack is read again by id and then filled with its payer, forms and transfer
            // data, so the grid's DTO is not what gets unloaded or printed.
            var pack = packDB.GetPack(SelectedPack.PU6PackId);
            packDB.FillPackWithInnerObjects(pack);
            return pack;
        }

        private void mnuUnloadPack_Click(object sender, EventArgs e)
        {
            // Both commands go through RunOnSelectedPack and differ only in the action applied and
            // the message caption.
            RunOnSelectedPack(pack => PU6PackUnloader.UnloadPack(pack), "Выгрузка пачки");
        }

        private void mnuPrintPack_Click(object sender, EventArgs e)
        {
            RunOnSelectedPack(Printer.Print, "Печать пачки");
        }

        /// <summary>
        /// Действие над выбранной пачкой архива с ее формами; ошибка показывается пользователю
        /// </summary>
        private void RunOnSelectedPack(Action<PackDTO> action, string caption)
        {
            // Errors while loading the pack or running the action are logged and shown under the
            // caption. A null pack has already shown its own hint.
            try
            {
                var pack = GetSelectedPackWithForms();
                if (pack != null)
                    action(pack);
            }
            catch (Exception ex)
            {
                Program.Log.Error(ex.Message, ex);
                MessageBox.Show(ex.Message, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void mnuDeletePack_Click(object sender, EventArgs e)
        {
            // Deletion uses the grid's DTO directly, with no reload. The question names the pack
            // number, and any answer but Yes stops.
            var pack = SelectedPack;
            if (pack == null) return;
            if (MessageBox.Show(string.Format("Удалить пачку № {0} вместе с её формами?", pack.PackNum), "Удаление пачки",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes) return;
            // A false result means the pack was not removed. The lists are refreshed either way.
            if (!new PackDB().RemovePack(pack.PU6PackId))
                MessageBox.Show("Пачка не удалена, подробности в журнале программы.", "Удаление пачки", MessageBoxButtons.OK, MessageBoxIcon.Error);
            RefreshAll();
        }
    }
}
