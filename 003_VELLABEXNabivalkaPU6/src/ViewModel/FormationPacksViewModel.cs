/*
 * Splits a fixed list of PU6 forms into numbered packs, lets the user renumber them, and writes
 * them out. PreviewSplitOnPacks fills the bound Packs list from FormationPack, and RenumberPack
 * edits that list in place. FormatePacks copies the list, builds pack DTOs, asks for a target
 * folder, saves the packs through PackDB and then unloads them with PU6PackUnloader. Until a
 * preview has run, Packs is empty and the other calls have nothing to work on.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Utils;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class FormationPacksViewModel : ViewModelBase
    {
        private DgvFormationPackViewModel currentPack;
        public DgvFormationPackViewModel CurrentPack
        {
            get => currentPack;
            set
            {
                if (CurrentPack == value) return;
                currentPack = value;
                NotifyPropertyChanged("CurrentPack");
            }
        }

        private int newPackNum;
        public int NewPackNum
        {
            get => newPackNum;
            set
            {
                if (NewPackNum == value) return;
                // A negative number is stored as 1 with no change notification, so a bound control
                // is not told of the correction; zero passes through unchanged.
                if (value < 0)
                {
                    newPackNum = 1;
                    return;
                }
                newPackNum = value;
                NotifyPropertyChanged("NewPackNum");
            }
        }

        public SortableBindingList<DgvFormationPackViewModel> Packs =
            new SortableBindingList<DgvFormationPackViewModel>();

        private readonly FormationPack formationPack = new FormationPack();
        private readonly List<PU6DTO> pu6ListForPacking;

        public FormationPacksViewModel(List<PU6DTO> pu6ListForPacking)
        {
            this.pu6ListForPacking = pu6ListForPacking;
        }

        /// <summary>
        /// Returns false when the folder dialog is cancelled or IsUnload rejects the folder, and in
        /// both cases nothing is saved; otherwise it returns the result of UnloadPacks.
        /// </summary>
        public bool FormatePacks()
        {
            var packViewModels = GetPacks();
            var packDtoList = formationPack.FormatePack(packViewModels);

            var directoryPath = "";
            var lastDirectory = PU6PackUnloader.GetLastDirectory();
            using (var dialog = new FolderBrowserDialog())
            {
                dialog.ShowNewFolderButton = false;
                dialog.Description = @"Выберите папку для выгрузки пачек";
                if (lastDirectory != null) dialog.SelectedPath = lastDirectory.FullName;
                if (dialog.ShowDialog() == DialogResult.OK)
                {
                    directoryPath = dialog.SelectedPath;
                    // The chosen folder is remembered before the IsUnload check, so it is kept
                    // even when that check fails.
                    PU6PackUnloader.LastDirectoryPath = dialog.SelectedPath;
                    if (!PU6PackUnloader.IsUnload(packDtoList, dialog.SelectedPath)) return false;
                }
                else
                    return false;
            }
            // Packs are saved to the database before being written to disk, so a failed unload
            // still leaves them saved.
            var db = new PackDB();
            db.SavePacks(packDtoList);
            var flag = PU6PackUnloader.UnloadPacks(packDtoList, directoryPath);
            return flag;
        }

        public bool RenumberPack()
        {
            if (CurrentPack != null)
            {
                // GetPacks passes a copy of the current grid rows, and a null pack number is
                // passed as 0.
                if (formationPack.IsRenumberPackNum(CurrentPack.NumberPack.GetValueOrDefault(), NewPackNum, GetPacks()))
                {
                    foreach (var dgvPack in Packs)
                    {
                        // Only the first row whose number equals the selected pack's number is
                        // changed, and then the method returns.
                        if (CurrentPack.NumberPack == dgvPack.NumberPack)
                        {
                            dgvPack.NumberPack = NewPackNum;
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public void PreviewSplitOnPacks(long fromPackNum)
        {
            var packList = formationPack.GetPreviewSplitOnPacks(fromPackNum, pu6ListForPacking);

            // Clearing first makes each preview replace the previous one rather than add to it.
            Packs.Clear();
            foreach (var dgvPack in packList)
            {
                Packs.Add(dgvPack);
            }
        }

        private List<DgvFormationPackViewModel> GetPacks()
        {
            var list = new List<DgvFormationPackViewModel>();
            foreach (var dgvPack in Packs)
            {
                list.Add(dgvPack);
            }
            return list;
        }
    }
}
