/*
 * Each test wraps its body in a TestDatabase. Its constructor fixes the thread culture, builds the
 * database from pu6_install.sql, closes the program's shared BaseDB connection and makes the new
 * folder current. Dispose reverses these steps and deletes the folder. Test parallelisation is
 * turned off for the whole assembly because the current directory and the static connection are
 * shared by the whole process.
 */
using System;
using System.Data.SQLite;
using System.Globalization;
using System.IO;
using System.Threading;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VELLABEX.Nabivalka.PU6.Tests
{
    /// <summary>
    /// A fresh folder with a database made from the shipped schema SQL; the program's relative file
    /// names resolve there while the test runs.
    /// </summary>
    public class TestDatabase : IDisposable
    {
        /// <summary>
        /// Captured when the instance is built, before the constructor changes directory, so
        /// Dispose can go back.
        /// </summary>
        private readonly string _previousDirectory = Directory.GetCurrentDirectory();
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "pu6test_" + Guid.NewGuid().ToString("N"));

        public TestDatabase(string fileName = "pu6.sqlite3")
        {
            // Tests compare formatted text such as 1500,50 and 6,0, so the culture is fixed to a
            // comma decimal separator and a space group separator.
            var culture = CultureInfo.CreateSpecificCulture("ru-RU");
            culture.NumberFormat.NumberDecimalSeparator = ",";
            culture.NumberFormat.NumberGroupSeparator = " ";
            Thread.CurrentThread.CurrentCulture = culture;
            Directory.CreateDirectory(Folder);
            Create(Path.Combine(Folder, fileName));
            // Drops any connection BaseDB still holds, so later program calls open the database in
            // the new folder.
            BaseDB.CloseConnection();
            Directory.SetCurrentDirectory(Folder);
        }

        public static void Create(string path)
        {
            // The schema script is read from the test binaries' folder, not from the current
            // directory.
            var script = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pu6_install.sql"));
            using (var connection = new SQLiteConnection("Data Source=" + path))
            {
                connection.Open();
                // The whole script, with all its statements, runs as a single command.
                using (var command = new SQLiteCommand(script, connection))
                    command.ExecuteNonQuery();
            }
        }

        public void Execute(string sql)
        {
            // Always pu6.sqlite3, whatever name the constructor used.
            using (var command = new SQLiteCommand(sql, new SQLiteConnection("Data Source=" + Path.Combine(Folder, "pu6.sqlite3")).OpenAndReturn()))
            {
                command.ExecuteNonQuery();
                // The using block disposes only the command, so its connection is disposed here.
                command.Connection.Dispose();
            }
        }

        public void Dispose()
        {
            BaseDB.CloseConnection();
            Directory.SetCurrentDirectory(_previousDirectory);
            // Runs pending finalizers so that file handles still held by undisposed objects are
            // released before the folder is deleted.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // A folder that is still locked is left behind rather than failing the test.
            try { Directory.Delete(Folder, true); } catch (IOException) { }
        }
    }
}
