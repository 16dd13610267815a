/*
 * Gives the client database access to the loaded report tables. It lists the reports whose reply
 * has status 5 together with their start, reply form and import dates, and counts such reports. It
 * can also empty all four report tables. DeleteAllReports has two overloads: the parameterless one
 * runs in its own transaction, and the other joins a caller's transaction so the wipe can be
 * combined with other work, as ReportsCopier does when it imports.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// БД для проекта "2.x_Набивалка"
    /// </summary>
    public class ReportDB : BaseDB
    {
        /// <summary>
        /// Both joins are inner joins, so a report is listed only if it has a reply and a row in
        /// tblVELLABEXReportAddition. The WHERE clause repeats the first join condition and adds
        /// the status filter. Column order fixes the ordinals that GetReports(SQLiteCommand) reads.
        /// </summary>
        private static readonly string selectCmd = "SELECT r.vellabexReportId, r.startDate, reply.formDate, a.importDate " +
                                                   "FROM tblVELLABEXReport r " +
                                                   "  INNER JOIN tblVELLABEXReply reply ON r.vellabexReportId = reply.vellabexReportId " +
                                                   "  INNER JOIN tblVELLABEXReportAddition a ON r.vellabexReportId = a.vellabexReportId " +
                                                   "WHERE r.vellabexReportId = reply.vellabexReportId " +
                                                   "  AND reply.vellabexStatus = 5 ";
                                                   
        private static readonly string deleteReports = "DELETE FROM tblVELLABEXReport";
        private static readonly string deleteRows = "DELETE FROM tblVELLABEXReportRow";
        private static readonly string deleteReplies = "DELETE FROM tblVELLABEXReply";
        private static readonly string deleteImportDates = "DELETE FROM tblVELLABEXReportAddition";

        /// <summary>
        /// Получение списка отчетов, статус которых = Принят
        /// </summary>
        public List<Report> GetReports()
        {
            using (var cmd = new SQLiteCommand(selectCmd, GetConnection()))
            {
                return GetReports(cmd);
            }
        }

        /// <summary>
        /// Builds one Report for each result row, in the order the query returns them; no rows give
        /// an empty list, not null.
        /// </summary>
        private static List<Report> GetReports(SQLiteCommand commnad)
        {
            var reports = new List<Report>();
            using var rdr = commnad.ExecuteReader(CommandBehavior.SingleResult);
            while (rdr.Read())
            {
                var report = new Report();
                // The id is read as a decimal and converted to int; Convert.ToInt32 rounds a
                // fractional value to the nearest even number, so 7.5 becomes 8 and 6.5 becomes 6.
                report.ReportId = Convert.ToInt32(rdr.GetDecimal(0));
                report.StartDate = rdr.GetDateTime(1);
                report.ReplyFormDate = rdr.GetDateTime(2);
                report.ImportDate = rdr.GetDateTime(3);
                reports.Add(report);
            }

            return reports;
        }
        
        /// <summary>
        /// Wraps the wipe in its own transaction: if any of the four deletes throws, the rollback
        /// keeps all tables as they were, and the exception is rethrown to the caller.
        /// </summary>
        public void DeleteAllReports()
        {
            var conn = GetConnection();
            using var tx = conn.BeginTransaction();
            try
            {
                DeleteAllReports(conn, tx);
                tx.Commit();
            }
            catch (Exception)
            {
                tx.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Удалить все отчеты
        /// </summary>
        public void DeleteAllReports(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // Replies, rows and import dates are deleted before the reports they refer to, so
            // report rows are never left pointing at reports that are gone while the transaction
            // is open.
            DeleteReplies(conn, tx);
            DeleteRows(conn, tx);
            DeleteImportDates(conn, tx);
            DeleteReports(conn, tx);
        }

        private static void DeleteReports(SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(deleteReports, conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private static void DeleteRows(SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(deleteRows, conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }
        
        private static void DeleteReplies(SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(deleteReplies, conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }
        
        private static void DeleteImportDates(SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(deleteImportDates, conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Количество принятых отчетов, загруженных в клиентскую БД
        /// </summary>
        public static int GetAcceptedReportCount()
        {
            // The count stays 0 if the reader returns no row and becomes -1 if the value is NULL.
            var count = 0;
            // Unlike GetReports, this query does not join tblVELLABEXReportAddition, so a report
            // without an import date is still counted, and the two results can differ.
            var selectCount =  "select count(*) " +
                               "from tblVELLABEXReport report " +
                               "inner join tblVELLABEXReply reply on report.VELLABEXReportId = reply.VELLABEXReportId " +
                               "where reply.VELLABEXStatus = 5;";
            
            using (var cmd = new SQLiteCommand(selectCount, GetConnection()))
            {
                using var reader = cmd.ExecuteReader();
                if (reader.Read())
                {
                    count = reader.IsDBNull(0) ? -1 : reader.GetInt32(0);
                }
            }

            return count;
        }
    }
}
