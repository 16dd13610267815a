/*
 * Makes sure wkhtmltopdf.exe exists in the application directory, otherwise extracting it from
 * wkhtmltopdf.7z with 7za.exe. The constructor sets the process-wide current directory to
 * Dirs.AppDir, so all relative names resolve there from then on.
 */
using System.Diagnostics;
using System.IO;
using log4net;

namespace VELLABEX.Nabivalka.PU6
{
  public class WkHtmlUnzipper
  {
    private readonly ILog _log;
    private readonly string wkBinaruName = "wkhtmltopdf.exe";

    public WkHtmlUnzipper(ILog log)
    {
      _log = log;
      Directory.SetCurrentDirectory(Dirs.AppDir);
    }

    public void ExtractIfNeceessary()
    {
      if (File.Exists(wkBinaruName))
        return;

      ExtractWkHtmlBinary();
    }

    private void ExtractWkHtmlBinary()
    {
      _log.Info("extracting wkhtmltopdf");
      var startInfo = new ProcessStartInfo
      {
        FileName = "7za.exe",
        UseShellExecute = false,
        RedirectStandardError = true,
        RedirectStandardOutput = true,
        Arguments = "x wkhtmltopdf.7z"
      };
      using (var process = Process.Start(startInfo))
      {
        // Reads both redirected streams in full while 7za runs, waits for it to finish and logs them.
        var errorsTask = process.StandardError.ReadToEndAsync();
        var output = process.StandardOutput.ReadToEnd();
        var errors = errorsTask.Result;
        process.WaitForExit();

        _log.Info(output);
        _log.Info(errors);
      }
    }
  }
}
