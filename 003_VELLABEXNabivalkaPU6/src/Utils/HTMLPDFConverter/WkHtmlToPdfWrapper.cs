/*
 * Converts an HTML file to PDF with wkhtmltopdf.exe from the program's folder and waits for it;
 * a non-zero exit code becomes a WkHtmlToPdfException with the converter's error output.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace VELLABEX.Nabivalka.PU6.Utils.HTMLPDFConverter
{
    public enum PageOrientation
    {
        Portrait,
        Landscape
    }

    public class WkHtmlToPdfWrapper
    {
        private readonly PageOrientation _pageOrientation;

        public WkHtmlToPdfWrapper(PageOrientation pageOrientation)
        {
            _pageOrientation = pageOrientation;
        }

        public void Start(string htmlPath, string pdfPath)
        {
            var startInfo = new ProcessStartInfo
            {
                FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wkhtmltopdf.exe"),
                Arguments = string.Format("-q -s A4 -O {0} --encoding utf-8 \"{1}\" \"{2}\"", _pageOrientation, htmlPath, pdfPath),
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(startInfo))
            {
                var errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new WkHtmlToPdfException(process.ExitCode, errors);
            }
        }
    }
}
