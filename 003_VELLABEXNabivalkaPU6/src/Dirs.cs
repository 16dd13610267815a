/*
 * Prepares an empty scratch folder, named by TmpFolder, under the application base directory and
 * deletes anything left there. AppDir and TmpPath stay null until Init runs, and any failure is
 * only logged.
 */
using System;
using System.IO;

namespace VELLABEX.Nabivalka.PU6
{
    public class Dirs
    {
        public static string TmpFolder = "temp";
        public static string AppDir;
        public static string TmpPath;
        public static void Init()
        {
            AppDir = AppDomain.CurrentDomain.BaseDirectory;
            string tmpPath = Path.Combine(AppDir, TmpFolder);
            TmpPath = Path.Combine(AppDir, TmpFolder);
            try
            {
                if(Directory.Exists(tmpPath))
                {
                    // The recursive delete removes files left by an earlier run along with the
                    // folder.
                    Directory.Delete(tmpPath, true);
                }
                Directory.CreateDirectory(tmpPath);
            }
            catch(Exception e)
            {
                Program.Log.Error(e.Message, e);
            }           
        }
    }
}
