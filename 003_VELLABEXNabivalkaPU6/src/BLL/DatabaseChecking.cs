/*
 * Replaces the working SQLite database file with a newly installed one and carries user data
 * across. The previous file is kept under an "old" name, and groups of tables are copied from it
 * into the new file. A denomination pass may run afterwards. The old file is then deleted, or it
 * is restored if copying failed. All steps share the static file names, and the renames must
 * finish before any copy opens a connection.
 */
using log4net;
using Microsoft.Win32;
using VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher;
using System;
using System.Data.SQLite;
using System.IO;

namespace VELLABEX.Nabivalka.PU6.BLL
{
	public class DatabaseChecking
	{
		/// <summary>
		/// The four names are relative paths, so they resolve against the process's current
		/// directory.
		/// </summary>
		private static readonly ILog log;
		private static string databaseInstallName;
		private static string databaseName;
		private static string databaseOldName;
		private static string databaseOldNameBackup;
		private static string extra1DeleteString;
		static DatabaseChecking()
		{
			log = LogManager.GetLogger("");
			databaseInstallName = "pu6_install.sqlite3";
			databaseName = "pu6.sqlite3";
			databaseOldName = "pu6_old.sqlite3";
			databaseOldNameBackup = "pu6_old.sqlite3.bak";
			
			// Clears Extra1 on activity periods whose ActivityTypeCode contains the given text,
			// but only for rows whose parent tblPU6 record has no PU6PackId. Rows already placed
			// in a pack keep their value.
			extra1DeleteString = "UPDATE tblPU6ActivityPeriod SET Extra1 = null WHERE ActivityTypeCode Like '%ПОЛЕФАКТ%' and Extra1 is not null AND EXISTS ( SELECT 1 FROM tblPU6 WHERE tblPU6.PU6ID = tblPU6ActivityPeriod.PU6Id AND tblPU6.PU6PackId is null )";
		}

		public static void UpgradeToNewVersion()
		{
			SplashForm splashForm;
			bool flag;
			bool flag2;

			// First run after a clean install: there is no working file yet, so the installed file
			// is renamed into place and no data is migrated.
			if (!File.Exists(databaseName) && File.Exists(databaseInstallName))
			{
				try
				{
					File.Move(databaseInstallName, databaseName);
				}
				catch (Exception exception)
				{
					log.Error("", exception);
				}
				return;
			}
			
			// Migration runs only when both the installed file and the working file exist.
			if (!File.Exists(databaseInstallName) || !File.Exists(databaseName))
				return;

			splashForm = new SplashForm();
			splashForm.ShowSplashScreen("Пожалуйста, дождитесь окончания обновления ПО");
			try
			{
				// Any earlier old file is copied to the .bak name before it is deleted, because
				// the next move needs that name to be free.
				if(File.Exists(databaseOldName))
				{
					File.Copy(databaseOldName, databaseOldNameBackup, true);
					File.Delete(databaseOldName);
				}
				// The order matters: the working file becomes the old file first, which frees its
				// name for the installed file. If either move throws, the splash is closed and
				// nothing is copied.
				File.Move(databaseName, databaseOldName);
				File.Move(databaseInstallName, databaseName);
			}
			catch (Exception exception1)
			{
				log.Error("", exception1);
				splashForm.CloseForm();
				return;
			}
		
			// flag records whether the first two copy groups succeeded and drives the rollback
			// below. flag2 records whether the denomination step succeeded.
			flag = true;
			flag2 = true;

			#region Обновление данных в таблицах
			System.Collections.Generic.List<string> tablesList = new System.Collections.Generic.List<string>()
			{
				"TBLPU6Pack",
				"TBLPU6ActivityPeriod",
				"TBLPU6Contribution",
				"TBLPU6Person",
				"tblVELLABEXReply",
				"tblVELLABEXReplyMessage",
				"tblVELLABEXReport",
				"tblVELLABEXReportRow",
				"tblVELLABEXReportAddition"
			};

			//если мы обновляемся с версии <4, то не делаем обновление таблицы
			if (!DictionaryRefresherSqlCeFromSqlCe.IsOutdatedVersionWhenComparedTo("4.0"))
			{
				tablesList.Add("TblASURPaid");
			}

			DictionaryRefresherSqlCeFromSqlCe dictionaryRefresherSqlCeFromSqlCe =
				new DictionaryRefresherSqlCeFromSqlCe();
			try
			{
				// Each group opens its own pair of connections, with the old file as the source
				// and the new file as the destination. The connections are disposed before the
				// next group starts.
				using (SQLiteConnection sourceConnection = new SQLiteConnection(string.Format("Data Source={0}", databaseOldName)))
				{
					using (SQLiteConnection destinationConnection = new SQLiteConnection(string.Format("Data Source={0}", databaseName)))
					{
						sourceConnection.Open();
						destinationConnection.Open();
						dictionaryRefresherSqlCeFromSqlCe.UpdateTables(tablesList, sourceConnection, destinationConnection);
						// This runs inside the same try as the copy, so if it throws, flag is
						// cleared and a rollback is triggered.
						DeleteExtra1(destinationConnection);
					}
				}
			}
			catch (Exception exception1)
			{
				flag = false;
				log.Error("", exception1);
			}

			tablesList = new System.Collections.Generic.List<string>()
			{
				"TBLPayer",
				"TBLPU6"
			};
			try
			{
				using (SQLiteConnection sourceConnection = new SQLiteConnection(String.Format("Data Source={0}", databaseOldName)))
				{
					using (SQLiteConnection destinationConnection = new SQLiteConnection(String.Format("Data Source={0}", databaseName)))
					{
						sourceConnection.Open();
						destinationConnection.Open();

						// TBLPayer and TBLPU6 are copied through a separate refresher method. A
						// failure here also clears flag.
						dictionaryRefresherSqlCeFromSqlCe.UpdateTablesWithOnlySourceColumns(tablesList,
							sourceConnection, destinationConnection);
					}
				}
			}
			catch (Exception exception1)
			{
				flag = false;
				log.Error("", exception1);
			}

			tablesList = new System.Collections.Generic.List<string>()
			{
				"tblAverageSalary"
			};
			try
			{
				using (SQLiteConnection sourceConnection = new SQLiteConnection(String.Format("Data Source={0}", databaseOldName)))
				{
					using (SQLiteConnection destinationConnection = new SQLiteConnection(String.Format("Data Source={0}", databaseName)))
					{
						sourceConnection.Open();
						destinationConnection.Open();

						dictionaryRefresherSqlCeFromSqlCe.UpdateTables(tablesList, sourceConnection, destinationConnection);
					}
				}
			}
			catch (Exception exception1)
			{
				// A failure copying tblAverageSalary is only logged. It touches neither flag, so
				// it never causes a rollback.
				log.Error("", exception1);
			}
			#endregion

			#region Деноминирование данных
			// Runs only when IsOutdatedVersionWhenComparedTo("3.0") returns true. It works on the
			// new file alone, and its failure clears flag2.
			if (DictionaryRefresherSqlCeFromSqlCe.IsOutdatedVersionWhenComparedTo("3.0"))
			{ 
				DictionaryRefresherDenoHelper denoHelper = new DictionaryRefresherDenoHelper();
			
				try
				{
					using (SQLiteConnection destinationConnection = new SQLiteConnection(String.Format("Data Source={0}", databaseName)))
					{
						destinationConnection.Open();
						denoHelper.PerformDeno(destinationConnection);
					}
					log.Info("Деноминирование данных произведено успешно.");
				}
				catch (Exception exception1)
				{
					flag2 = false;
					log.Error("Деноминирование таблиц. " + exception1.StackTrace, exception1);
				}
			
			}
			#endregion
						
			// The non-short-circuit & evaluates all three operands. The old file is removed only
			// when both flags are true. If flag is false, the new file is discarded and the old
			// one is renamed back. If only flag2 is false, both files stay.
			if (File.Exists(databaseOldName) & flag & flag2)
			{
				File.Delete(databaseOldName);
			}
			else
			{
				if (!flag)
				{
					File.Delete(databaseName);
					File.Move(databaseOldName, databaseName);
				}
			}

			// These report-row updates run on every path that reaches this point, including after
			// a rollback.
			PU6.DAL.Client.VELLABEXRowDB pu6RowDb = new PU6.DAL.Client.VELLABEXRowDB();
			pu6RowDb.UpdateComplexDoctorCodeForReportRows();
			pu6RowDb.UpdateOkrbProfessionSubCodeForReportRows();
			
			splashForm.CloseForm();
		}

		/// <summary>
		/// При переносе данных информация о дополнительном поле 1 для полевой 
		/// деятельности переносит информацию о часах или минутах из 2 поля
		/// Данный метод удаляет данную информацию
		/// </summary>
		private static void DeleteExtra1(SQLiteConnection conn)
		{
			// The statement is executed on the caller's open connection, and the affected-row
			// count is discarded.
			using (var oSQLiteCommand = new SQLiteCommand(extra1DeleteString, conn))
			{
				oSQLiteCommand.ExecuteNonQuery();
			}
		}
	}
}
