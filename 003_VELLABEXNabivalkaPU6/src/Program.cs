/*
 * Starts the application in a fixed order. It configures logging, sets a Russian culture on the
 * main thread and logs unhandled exceptions. It then upgrades the database and imports any bundled
 * initial-data archive. Finally it prepares directories, makes sure the PDF converter is unpacked
 * and runs the main form.
 */
namespace VELLABEX.Nabivalka.PU6
{
  using Common.Paths;
  using log4net;
  using System;
  using System.Globalization;
  using System.Threading;
  using System.Windows.Forms;
  using BLL;
  using Utils;

  internal static class Program
  {
    [STAThread]
    static void Main()
    {
      log4net.Config.XmlConfigurator.Configure();
      Log.Info("Запуск");

      SetRussianCulture();

      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

      // The database upgrade runs before the initial data is written.
      DatabaseChecking.UpgradeToNewVersion();

      FillDatabaseFromFile();


      // The bare file names used before this point resolve against the starting directory; the
      // current directory is switched to Dirs.AppDir only when WkHtmlUnzipper is constructed on
      // the next line.
      Dirs.Init();

      new WkHtmlUnzipper(Log).ExtractIfNeceessary();

      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      var mainForm = new MainForm();
      Application.Run(mainForm);
    }

    public static string currArea = "operative";

    public static readonly ILog Log = LogManager.GetLogger("");

    /// <summary>
    /// Runs only when initData.zip is present. A failed write is logged, reported in a message box
    /// and rethrown, which ends startup. Either way the finally block deletes the temp folder and
    /// the archive, so an import is attempted once per archive.
    /// </summary>
    private static void FillDatabaseFromFile()
    {
      if (!System.IO.File.Exists("initData.zip"))
        return;

      Log.Info("Распаковка данных...");
      ZipBuddy.ExtractZipToTempFolder("initData.zip");

      try
      {
        Log.Info("Запись данных из файла в БД");
        new SqLiteDataWriter().WriteDataToSqlite();
      }
      catch(Exception ex)
      {
        Log.Error("Ошибка при записи данных из файла");
        MessageBox.Show("В ходе импорта данных произошла ошибка! " + ex.Message, "Импорт", MessageBoxButtons.OK, MessageBoxIcon.Error, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
        throw;
      }
      finally
      {
        if (System.IO.Directory.Exists("temp"))
          System.IO.Directory.Delete("temp", true);

        if (System.IO.File.Exists("initData.zip"))
          System.IO.File.Delete("initData.zip");
      }
    }

    public static global::System.Globalization.CultureInfo
    ci = global::System.Globalization.CultureInfo.CreateSpecificCulture("ru-RU");

    /// <summary>
    /// Changes the shared public ci object itself, so every other user of Program.ci sees comma
    /// decimals and space grouping: 1234.5 formats as "1 234,5".
    /// </summary>
    private static void SetRussianCulture()
    {
      ci.NumberFormat.NumberDecimalSeparator = ",";
      ci.NumberFormat.NumberGroupSeparator = " ";

      Thread.CurrentThread.CurrentCulture = ci;
      Thread.CurrentThread.CurrentUICulture = ci;
    }

    /// <summary>
    /// The handler only logs the exception object; it does not stop the process from terminating.
    /// </summary>
    private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
    {
      Log.FatalFormat("Unhandled exception: {0}", e.ExceptionObject);
    }
  }
}
