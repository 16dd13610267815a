/*
 * Writes HTML to files in Dirs.TmpPath and hands them to the operating system to open. The HTML is
 * either opened directly as an .html file or first converted to PDF by WkHtmlToPdfWrapper. File
 * names come from the current Unix time in seconds, so two calls in the same second reuse a name
 * and overwrite the earlier file.
 */
using System;
using System.Diagnostics;
using System.IO;
using log4net;
using VELLABEX.Nabivalka.PU6.Utils.HTMLPDFConverter;

namespace VELLABEX.Nabivalka.PU6
{
    public class DocOpener
    {
        private readonly ILog _log;

        public DocOpener(ILog log)
        {
            _log = log;
        }

        public void OpenInBrowser(string html)
        {
            string path = GenerateFileName(".html");
            File.WriteAllText(path, html);

            Process.Start(path);
        }

        public void OpenPDF(string html, PageOrientation pageOrientation = PageOrientation.Portrait)
        {
            // The .html source and the .pdf output share this base name and differ only in
            // extension.
            string fileName = UnixTimeStamp().ToString();
            string filePath = Path.Combine(Dirs.TmpPath, fileName);
            File.WriteAllText(filePath + ".html", html);
            WkHtmlToPdfWrapper pdfGen = new WkHtmlToPdfWrapper(pageOrientation);
            pdfGen.Start(filePath + ".html", filePath + ".pdf");
            Process wordProcess = new Process();
            wordProcess.StartInfo = new ProcessStartInfo(filePath + ".pdf");
            wordProcess.StartInfo.UseShellExecute = true;
            // Mono's shell-execute of a document fails: on Unix the document goes to xdg-open.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
                wordProcess.StartInfo = new ProcessStartInfo("xdg-open", "\"" + filePath + ".pdf\"") { UseShellExecute = false };
            wordProcess.Start();
        }

        public string GenerateFileName(string extension)
        {
            // Dots are stripped from the extension, so ".html" and "html" both give a name like
            // 1700000000.html.
            string fileName = UnixTimeStamp().ToString() + "." + extension.Replace(".", "");
            return Path.Combine(Dirs.TmpPath, fileName);
        }

        public int UnixTimeStamp()
        {
            // Whole seconds since the Unix epoch in UTC, with the fraction dropped by the cast.
            return (Int32)(DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }
    }
}
