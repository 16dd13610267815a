/*
 * Extracts the .bin entries of a zip archive into the temporary folder. Any entry whose path
 * resolves outside that folder is skipped.
 */
using Ionic.Zip;
using System;
using System.IO;

namespace VELLABEX.Nabivalka.PU6.Utils
{
    public static class ZipBuddy
    {
        public static void ExtractZipToTempFolder(string filePath)
        {
            // An empty TmpFolder falls back to the current directory.
            string baseDir = Path.GetFullPath(string.IsNullOrEmpty(Dirs.TmpFolder) ? "." : Dirs.TmpFolder);
            // The trailing separator stops the prefix check from accepting a sibling folder, such
            // as "tmp2" for a base of "tmp".
            if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                baseDir += Path.DirectorySeparatorChar;
            using (ZipFile zip = ZipFile.Read(filePath))
            {
                foreach(ZipEntry entry in zip)
                {
                    // The ".bin" check is case-sensitive, so an entry ending in ".BIN" is skipped.
                    if(entry.FileName.EndsWith(".bin") && IsInsideFolder(baseDir, entry.FileName))
                        entry.Extract(Dirs.TmpFolder, ExtractExistingFileAction.OverwriteSilently);
                }
            }
        }

        private static bool IsInsideFolder(string baseDir, string entryName)
        {
            // GetFullPath resolves ".." segments, so an entry such as "../x.bin" resolves above
            // baseDir and fails the prefix check. The comparison ignores case.
            string target = Path.GetFullPath(Path.Combine(baseDir, entryName));
            return target.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase);
        }
    }
}
