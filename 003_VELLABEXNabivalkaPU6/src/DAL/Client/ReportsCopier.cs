/*
 * Imports reports from a separate SQLite report file into the client database. The constructor
 * opens a connection to the file, which stays open until Dispose; the client side uses
 * BaseDB.GetConnection. CopyReports first checks or saves the payer. Then, in one client
 * transaction, it wipes the client's report tables and copies the reports, import dates, rows and
 * replies whose reply has status 5. After the commit it repairs row links, refreshes the
 * dictionaries when the source version is newer, and returns two counts. Copy does each table
 * transfer by filling a DataSet from the source and inserting through a command that
 * SQLiteCommandBuilder generates for the client.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher;
using VELLABEX.Nabivalka.PU6.DAL.Exceptions;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class ReportsCopier : BaseDB, IDisposable
    {
        /// <summary>
        /// This is the source connection used by the payer, version, count and copy queries;
        /// CopyDictionaries opens a second connection from reportsConnectionString.
        /// </summary>
        private readonly SQLiteConnection reportsConnection;
        private readonly string reportsConnectionString;

        /// <summary>
        /// ExecuteScalar takes the first column of the first row, so only the first payer in the
        /// source's tblPayer is compared.
        /// </summary>
        private const string SelectPayerId = "SELECT payerId FROM tblPayer";
        private const string SelectPayerUNP = "SELECT unp FROM tblPayer";

        /// <summary>
        /// Only reports whose reply has status 5 are copied. Ordering by id makes the inserts
        /// follow the source ids.
        /// </summary>
        private const string SelectReportsCmd =
            "SELECT r.* " +
            "FROM tblVELLABEXReport r " +
            "    INNER JOIN tblVELLABEXReply rep ON r.vellabexReportId = rep.vellabexReportId " +
            "WHERE 1 = 1 " +
            "AND rep.vellabexStatus = 5 " +
            "ORDER BY r.vellabexReportId ";

        /// <summary>
        /// Uses rr.*, so the client table must accept every column of the source table;
        /// IsReportsVersionBefore_2_3 switches to an explicit list for older sources.
        /// </summary>
        private const string SelectRowsCmd =
            "SELECT rr.* " +
            "FROM tblVELLABEXReportRow rr " +
            "   INNER JOIN tblVELLABEXReply rep ON rr.vellabexReportId = rep.vellabexReportId " +
            "WHERE 1 = 1 " +
            "AND rep.vellabexStatus = 5 " +
            "ORDER BY rr.vellabexReportRowId ";
        
        private const string SelectRepliesCmd =
            "SELECT rep.* " +
            "FROM tblVELLABEXReply rep " +
            "WHERE 1 = 1 " +
            "AND rep.vellabexStatus = 5 " +
            "ORDER BY rep.vellabexReportId ";
        
        /// <summary>
        /// Runs on the client after the reports have been copied in the same transaction. The
        /// addition table was emptied just before, so every copied report gets exactly one row
        /// stamped with SQLite's date('now'), which is the current UTC date as text.
        /// </summary>
        private const string InsertImportDateCmd =
            "INSERT INTO tblVELLABEXReportAddition(vellabexReportId, importDate) " +
            "SELECT vellabexReportId, date('now') " +
            "FROM tblVELLABEXReport " +
            "ORDER BY vellabexReportId ";

        /// <summary>
        /// The connection opens at construction time, so the caller must Dispose the copier to
        /// close it.
        /// </summary>
        public ReportsCopier(string reportDBFileName)
        {
            reportsConnectionString = $"Data Source={reportDBFileName}";
            reportsConnection = new SQLiteConnection(reportsConnectionString);
            reportsConnection.Open();
        }

        /// <summary>
        /// Copy reports from server to client database.
        /// </summary>
        /// <param name="countReportsInSource">Количество отчетов для загрузки.</param>
        /// <param name="countLoadedReports">Количество загруженных отчетов.</param>
        public void CopyReports(out int countReportsInSource, out int countLoadedReports)
        {
            // The payer check runs before the transaction and changes nothing on a mismatch. If
            // the client already has a payer, the source payer must match it in both id and UNP,
            // or DifferentPayersException is thrown. Otherwise the source payer is saved, and that
            // save stays even if the copy below fails.
            var payerDb = new PayerDB();
            if (payerDb.PayerExists())
            {
                if (!ArePayersTheSame())
                    throw new DifferentPayersException();
            }
            else
            {
                var payerDto = payerDb.GetPayerForImportReportRows(reportsConnectionString);
                payerDb.SavePayer(payerDto);
            }

            // The wipe and the copy share one transaction, so a failure in any copy step rolls
            // back to the reports the client had before.
            var conn = GetConnection();
            using (var tx = conn.BeginTransaction())
            {
                try
                {
                    var reportDb = new ReportDB();
                    reportDb.DeleteAllReports(conn, tx);
                    CopyNewReports(conn, tx);
                    tx.Commit();
                }
                catch (Exception)
                {
                    tx.Rollback();
                    throw;
                }
            }
            
            // These fix-ups run after the commit and outside any transaction, so an exception from
            // here on leaves the newly copied reports in place without the fix-ups that follow.
            new VELLABEXRowDB().UpdateComplexDoctorCodeForReportRows();
            new VELLABEXRowDB().UpdateOkrbProfessionSubCodeForReportRows();
            FixDeletedByForUnloadedReportsRows();

            CopyDictionaries();
            SetSubCodeToZeroForOKRBProfessionInDictionary();

            // The source count includes reports that have no reply, but the loaded count only
            // includes status-5 ones. Example: a source with 7 status-5 reports, 2 reports with no
            // reply and 1 with another status gives countReportsInSource 9 and countLoadedReports
            // 7.
            countReportsInSource = GetAcceptedOrWithoutReplyReportCountInSource();
            countLoadedReports = ReportDB.GetAcceptedReportCount();
        }

        /// <summary>
        /// При копировании отчетов есть возможность, что строка, удаляющая (delete) строку, не была загружена.
        /// Для таких строк сбрасываются признаки отмены.
        /// </summary>
        private void FixDeletedByForUnloadedReportsRows()
        {
            var conn = GetConnection();
            // Finds rows whose deletedByRow holds the id of a row that does not exist on the
            // client, for example a row from a report that was not copied because its reply did
            // not have status 5.
            var cmd = new SQLiteCommand(
                "select vellabexReportRowId from tblVELLABEXReportRow r " + 
                " where deletedByRow is not null " +
                " and not exists (select * from tblVELLABEXReportRow rr where rr.vellabexReportRowId = r.deletedByRow)",
                conn);

            // All ids are collected and the reader is closed before any updates run on the same
            // connection.
            var rowsToFix = new List<int>();
            using (var rdr = cmd.ExecuteReader())
            {
                while (rdr.Read())
                {
                    rowsToFix.Add(Convert.ToInt32(rdr.GetDecimal(0)));
                }
            }

            cmd.Dispose();

            foreach (var id in rowsToFix)
            {
                // One UPDATE per row clears cancelDate, deletedByRow and deletedByReportNum, so
                // the row no longer counts as cancelled.
                cmd = new SQLiteCommand(
                    "update tblVELLABEXReportRow set cancelDate = null, deletedByRow = null, deletedByReportNum = null " +
                    " where vellabexReportRowId = @rowId",
                    conn);
                cmd.Parameters.AddWithValue("@rowId", id);
                cmd.ExecuteNonQuery();
                cmd.Dispose();
            }
        }

        /// <summary>
        /// Copy dictionaries from server db to client db.
        /// </summary>
        public void CopyDictionaries()
        {
            using (var thisConn = GetConnection())
            {
                using (var reportsConn = new SQLiteConnection(reportsConnectionString))
                {
                    reportsConn.Open();

                    var thisDictVer = GetDictionariesVersion(thisConn, "tblPU6Param");
                    var reportsDictVer = GetDictionariesVersion(reportsConn, "tblReportParam");
                    // A missing or unreadable version counts as 0, so a client without a stored
                    // version is refreshed whenever the source version is above 0; equal versions
                    // skip the refresh.
                    if (thisDictVer < reportsDictVer)
                    {
                        var refresher = new DictionaryRefresherSqlCeFromSqlCe();
                        // Синхронизация стандартных таблиц с ссылочной целостностью
                        var tablesToUpdate = new List<string>
                        {
                            "TBLCOMPLEXDOCTOR", 
                            "TBLVELLABEXACTIVITYTYPECODE", 
                            "TBLVELLABEXProfession", 
                            "TBLPROFESSIONDETAIL", 
                            "TBLTARIFF", 
                            "TBLVELLABEXACTIVITYTYPECODE_TARIFF",
                        };
                        
                        refresher.UpdateTables(tablesToUpdate, reportsConn, thisConn);
                        
                        // Синхронизация таблиц, в которые добавлены локальные поля, 
                        // без переноса локальных полей из целевой таблицы.
                        var tables2ToUpdate = new List<string>
                        {
                            "TBLVELLABEXPROFESSIONOKRB", 
                            "TBLVELLABEXSPECIALMARK",
                        };
                        
                        refresher.UpdateTablesWithOnlySourceColumns(tables2ToUpdate, reportsConn, thisConn);
                        
                        // The new version is stored only after both table groups have updated
                        // without throwing, so a failed refresh is tried again on the next import.
                        SetDictionariesVersion(thisConn, "tblPU6Param", reportsDictVer);
                    }
                }
            }
        }

        /// <summary>
        /// The table name is put into the SQL as text, which is why only fixed names are passed in.
        /// A NULL scalar makes Convert.ToInt32 throw, and any exception gives 0; ExecuteScalar
        /// returning null (no row) gives 0.
        /// </summary>
        private static int GetDictionariesVersion(SQLiteConnection conn, string paramTableName)
        {
            string sql = $"select dictionariesVersion from {paramTableName}";
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                try
                {
                    return Convert.ToInt32(cmd.ExecuteScalar());
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        private void SetDictionariesVersion(SQLiteConnection conn, string paramTableName, int dictionariesVersion)
        {
            string sql = $"update {paramTableName} set dictionariesVersion = @dictVer";
            using (var cmd = new SQLiteCommand(sql, conn))
            {
                cmd.Parameters.AddWithValue("@dictVer", dictionariesVersion);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Turns NULL SubCode values in the OKRB profession dictionary into 0. It runs on every
        /// import, whether or not the dictionaries were refreshed.
        /// </summary>
        private static void SetSubCodeToZeroForOKRBProfessionInDictionary()
        {
            using (var cmd = new SQLiteCommand(
                "update tblVELLABEXProfessionOKRB set SubCode = 0 where subCode is null", 
                GetConnection()))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Количество отчетов к загрузке
        /// </summary>
        private int GetAcceptedOrWithoutReplyReportCountInSource()
        {
            var count = 0;
            // The LEFT JOIN with "is null" also counts reports that have no reply at all, which
            // the copy queries exclude.
            var sql =  "select count(*) " +
                       "from tblVELLABEXReport report " +
                       "LEFT JOIN tblVELLABEXReply reply on report.VELLABEXReportId = reply.VELLABEXReportId " +
                       "where reply.VELLABEXStatus = 5 or reply.VELLABEXStatus is null;";
            
            using (var cmd = new SQLiteCommand(sql, reportsConnection))
            {
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    count = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                }
            }

            return count;
        }

        private bool ArePayersTheSame()
        {
            var db = new PayerDB();
            // The match needs both the payer id and the UNP to be equal; either one differing
            // counts as a different payer.
            var payerDto = db.GetPayer(Int32.MinValue);
            var reportPayerId = GetReportsPayerId();
            var reportPayerUNP = GetReportsPayerUNP();

            return reportPayerId == payerDto.PayerId && reportPayerUNP == payerDto.UNP;
        }

        private int GetReportsPayerId()
        {
            int payerId;
            using (var cmd = new SQLiteCommand(SelectPayerId, reportsConnection))
            {
                // An empty tblPayer gives a null scalar, which Convert.ToInt32 turns into 0.
                payerId = Convert.ToInt32(cmd.ExecuteScalar());
            }

            return payerId;
        }

        private int GetReportsPayerUNP()
        {
            int payerUNP;
            using (var cmd = new SQLiteCommand(SelectPayerUNP, reportsConnection))
            {
                payerUNP = Convert.ToInt32(cmd.ExecuteScalar());
            }

            return payerUNP;
        }

        private void CopyNewReports(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // Reports are copied first because InsertImportDate selects from the reports just
            // inserted; rows and replies follow.
            CopyReports(conn, tx);
            InsertImportDate(conn, tx);
            CopyRows(conn, tx);
            CopyReplies(conn, tx);
        }

        private void CopyReports(SQLiteConnection conn, SQLiteTransaction tx)
        {
            Copy(SelectReportsCmd, conn, tx);
        }

        private static void InsertImportDate(SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(InsertImportDateCmd, conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }
        
        private void CopyRows(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // For sources older than 2.3 the rows are copied through an explicit column list
            // instead of rr.*. Only these columns are transferred, and the generated INSERT lists
            // only them.
            if (IsReportsVersionBefore_2_3(reportsConnection))
            {
                string selectCmdWithoutOKRBFields = 
                    "SELECT rr.VELLABEXREPORTROWID, rr.ORDERNUM, rr.REASON, rr.OKRBCODE, rr.PAYERSUBDIVISION, rr.SPECIALMARK, " +
                    "rr.ACTIVITYTYPECODE, rr.TARIFF, rr.VELLABEXPROFESSIONID, rr.PROFESSIONID, rr.PROFESSIONDETAILID, rr.VELLABEXREPORTID, " +
                    "rr.VELLABEXPROFESSIONNAME, rr.VELLABEXREPORTNUM, rr.VELLABEXREPORTROWNUM, rr.PAYERID, rr.REASONID, rr.SUBDIVISIONCODE, " +
                    "rr.SUBCODE, rr.SPECIALMARK2, rr.WORKPLACESAMOUNT, rr.BEGINDATE, rr.ENDDATE, rr.ROWTYPE, rr.CANCELDATE, " +
                    "rr.PARENTID, rr.DELETEDBYROW, rr.COMPLEXDOCTORCODE, rr.ISPROFESSIONBYUSE, rr.DELETEDBYREPORTNUM, " +
                    "rr.PAYERSUBDIVISIONID, rr.ISOKRBPROFESSION " +
                    "FROM tblVELLABEXReportRow rr " +
                    "   INNER JOIN tblVELLABEXReply rep ON rr.vellabexReportId = rep.vellabexReportId " +
                    "WHERE 1 = 1 " +
                    "AND rep.vellabexStatus = 5 " +
                    "ORDER BY rr.vellabexReportRowId ";
                
                Copy(selectCmdWithoutOKRBFields, conn, tx);
            }
            else 
                Copy(SelectRowsCmd, conn, tx);
        }

        /// <summary>
        /// A missing or NULL NABIRALKAVERSION counts as "1.0", which is older than 2.3. Version
        /// compares the parts as numbers, so "2.10" is newer than "2.3". A string with fewer than
        /// two parts, such as "2", makes the Version constructor throw ArgumentException.
        /// </summary>
        private bool IsReportsVersionBefore_2_3(SQLiteConnection conn)
        {
            string selectVersionSql = "SELECT NABIRALKAVERSION FROM tblReportParam";
            string version = "1.0";
            using (var cmd = new SQLiteCommand(selectVersionSql, conn))
            {
                var result = cmd.ExecuteScalar();
                if (result != null && result != DBNull.Value)
                    version = result.ToString();
            }
            
            Version reportsVersion = new Version(version);
            Version version2_3 = new Version("2.3");
            return reportsVersion.CompareTo(version2_3) < 0;
        }

        private void CopyReplies(SQLiteConnection conn, SQLiteTransaction tx)
        {
            Copy(SelectRepliesCmd, conn, tx);
        }

        /// <summary>
        /// The select text runs against the source to get the data. The same text on a client
        /// command inside the transaction is used only so SQLiteCommandBuilder can work out the
        /// target table and columns for the INSERT. Filling with LoadOption.Upsert leaves the
        /// loaded rows marked as added, so Update sends each one through the generated INSERT. An
        /// empty result inserts nothing.
        /// </summary>
        private void Copy(string selectText, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using var selectCommand = new SQLiteCommand(selectText, reportsConnection);
            using var insertCommand = new SQLiteCommand(selectText, conn, tx);
            using var repliesAdapter = new SQLiteDataAdapter(selectCommand);
            using var insertAdapter = new SQLiteDataAdapter(insertCommand);
            using var builder = new SQLiteCommandBuilder(insertAdapter);
            using var dataTable = new DataSet();
            
            insertAdapter.InsertCommand = builder.GetInsertCommand();

            repliesAdapter.FillLoadOption = LoadOption.Upsert;
            repliesAdapter.Fill(dataTable);
            insertAdapter.Update(dataTable);
        }

        /// <summary>
        /// Closes only the source connection; the client connection from GetConnection is not
        /// touched here.
        /// </summary>
        public void Dispose()
        {
            if (reportsConnection != null)
            {
                reportsConnection.Close();
                reportsConnection.Dispose();
            }
        }
    }
}
