using System.Drawing;
using System.IO;

namespace VELLABEX.Nabivalka.Helpers
{
    public static class BitmapUtils
    {
        /// <summary>
        /// Значок из файла рядом с программой; без файла - значок по умолчанию (null)
        /// </summary>
        public static Icon LoadIcon(string path)
        {
            return File.Exists(path) ? new Icon(path) : null;
        }
    }
}
