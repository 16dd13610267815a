/*
 * Writes PU6 packs to text files in the windows-1251 code page, one file per pack, named after the
 * payer id and pack number. The shared LastDirectoryPath holds the last folder used.
 * GetLastDirectory prefers that folder and falls back to the configured unloadPacksDirectory.
 * UnloadPack lets the user pick a folder and updates the field, and UnloadPacks sets it from its
 * argument. UnloadPacks overwrites existing files without asking, so a batch's overwrite
 * confirmation comes only from IsUnload, which a caller has to run first.
 */
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    internal static class PU6PackUnloader
    {
        /// <summary>
        /// Empty until a folder is chosen or passed in, and static, so every unload changes where
        /// the next folder dialog opens.
        /// </summary>
        public static string LastDirectoryPath = "";
        
        /// <summary>
        ///  Выгрузить пачки ПУ6.
        /// </summary>
        /// <param name="packs">Пачки</param>
        /// <param name="unloadDirectoryName">Каталог для выгрузки</param>
        /// <returns></returns>
        public static bool UnloadPacks(IEnumerable<PackDTO> packs, string unloadDirectoryName)
        {
            // Stored before any file is written, so later dialogs start in this folder even if a
            // write throws.
            LastDirectoryPath = unloadDirectoryName;
            StringBuilder resultMessage = new StringBuilder(string.Format("Пачки выгружены в каталог {0}", LastDirectoryPath));
            foreach (PackDTO p in packs)
            {
                string fileName = GetFileName(p);
                string filePath = string.Format("{0}\\{1}", LastDirectoryPath, fileName);
                var text = PU6PackConverter.PU6PackToText(p);
                // WriteAllText replaces any file with the same name, and the text is encoded in
                // the Cyrillic windows-1251 code page.
                File.WriteAllText(filePath, text, Encoding.GetEncoding("windows-1251"));
                // Each file name goes on its own line under the heading, so the final message
                // lists every file that was written.
                resultMessage.Append("\r\n" + fileName);
            }
            MessageBox.Show(resultMessage.ToString(), "Выгрузка пачек", MessageBoxButtons.OK, MessageBoxIcon.Information);
            // Reaching this line means every write finished; a failed write throws instead of
            // returning false.
            return true;
        }

        /// <summary>
        /// Returns false when the dialog is cancelled or the user declines to overwrite, and true
        /// once the file is written and reported.
        /// </summary>
        public static bool UnloadPack(PackDTO pack)
        {
            DirectoryInfo dir = GetLastDirectory();
            using (var frmDlgFolder = new FolderBrowserDialog())
            {
                frmDlgFolder.ShowNewFolderButton = false;
                frmDlgFolder.Description = "Выберите папку для выгрузки пачек";
                // GetLastDirectory may create the configured folder so that the dialog has an
                // existing place to start.
                frmDlgFolder.SelectedPath = dir.FullName;
                if (frmDlgFolder.ShowDialog() == DialogResult.OK)
                {
                    // Remembered even if the user then declines to overwrite, so the next dialog
                    // still opens here.
                    LastDirectoryPath = frmDlgFolder.SelectedPath;
                    if (IsExistPackFileWithSuchNumber(pack, LastDirectoryPath))
                    {
                        if (MessageBox.Show("В папке, куда выгружаются пачки, уже содержатся пачки с такими же номерами.\r\nВы действительно хотите перезаписать эти пачки?", "Внимание", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                        {
                            return false;
                        }
                    }
                    string fileName = GetFileName(pack);
                    string filePath = string.Format("{0}\\{1}", LastDirectoryPath, fileName);
                    var text = PU6PackConverter.PU6PackToText(pack);
                    File.WriteAllText(filePath, text, Encoding.GetEncoding("windows-1251"));
                    string resultMessage = string.Format("Пачка выгружена в каталог {0}\r\n{1}", LastDirectoryPath, fileName);

                    MessageBox.Show(resultMessage, "Выгрузка пачки", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Prompts once for each pack whose file already exists, and the first Cancel returns false
        /// at once. With three clashing packs, the user may be asked up to three times. If nothing
        /// clashes, it returns true with no prompt.
        /// </summary>
        public static bool IsUnload(IEnumerable<PackDTO> packs, string unloadDirectoryName)
        {
            foreach (PackDTO p in packs)
            {
                if (IsExistPackFileWithSuchNumber(p, unloadDirectoryName))
                {
                    if (MessageBox.Show("В папке, куда выгружаются пачки, уже содержатся пачки с такими же номерами.\r\nВы действительно хотите перезаписать эти пачки?", "Внимание", MessageBoxButtons.OKCancel, MessageBoxIcon.Information) != DialogResult.OK)
                    {
                        return false;
                    }
                }

            }
            return true;
        }

        /// <summary>
        /// Выгружена ли пачка с таким номером в каталог unloadDirectoryName?
        /// </summary>
        /// <param name="packDTO">Пачка, проверяемая на факт выгрузки в каталог</param>
        /// <param name="unloadDirectoryName">Каталог выгрузки пачек</param>
        /// <returns>true - уже есть пачка с таким номером в данном каталоге,
        ///  иначе false</returns>
        private static bool IsExistPackFileWithSuchNumber(PackDTO packDTO, string unloadDirectoryName)
        {
            // Only the name is checked, so any file with the same payer id and pack number counts
            // as a clash, whatever its content.
            string filePath = Path.Combine(unloadDirectoryName, GetFileName(packDTO));
            return File.Exists(filePath);
        }

        /// <summary>
        /// Получить последний каталог на который указывает конфиги дял выгрузки пачек.
        /// </summary>
        /// <returns>Каталог для выгрузки пачек</returns>
        public static DirectoryInfo GetLastDirectory()
        {
            DirectoryInfo dir = null;
            // An empty path, or a folder that has since been removed, falls through to the
            // configured setting.
            if (!string.IsNullOrEmpty(LastDirectoryPath))
            {
                dir = new DirectoryInfo(LastDirectoryPath);
                if (dir.Exists)
                {
                    return dir;
                }
            }
            string directoryName = ConfigurationManager.AppSettings["unloadPacksDirectory"];
            dir = new DirectoryInfo(directoryName);
            if (!dir.Exists)
            {
                // The configured folder is created here so that later writes to it do not fail on
                // a missing directory.
                dir.Create();
            }
            return dir;
        }

        /// <summary>
        /// Получить имя файла для выгрузки пачки
        /// </summary>
        /// <param name="pack">Пачка, имя файла которой необходимо получить</param>
        /// <returns>Имя файла</returns>
        public static string GetFileName(PackDTO pack)
        {
            // The payer id is padded to nine digits and the pack number to five: payer 123 with
            // pack 7 gives pp600000012300007.txt.
            return string.Format("pp6{0:d9}{1:d5}.txt", pack.PayerId, pack.PackNum);
        }
    }
}
