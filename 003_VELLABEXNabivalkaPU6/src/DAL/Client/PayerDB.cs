/*
 * Reads and writes the payer record kept in the SQLite table TBLPAYER, and answers whether a payer
 * exists or has its conclusion flag set. Each getter builds a command and passes it to a private
 * reader that maps the first row, if there is one, into a VELLABEXPayerDTO. The command runs
 * either on the shared connection from GetConnection or on a new connection opened from a given
 * connection string. Each save method starts a transaction and inserts or updates depending on
 * whether a payer row can already be read. It then runs the statement through Execute and commits
 * only when exactly one row changed. SavePayerAndClearDB also clears reports and packs before
 * updating.
 */
using System;
using System.Data;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using System.Data.SQLite;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public partial class PayerDB: BaseDB, IPayerDBBase
    {
        /// <summary>
        /// There is no WHERE clause, and the readers map only the first row returned, so the table
        /// is treated as holding one payer. The column order here fixes the ordinals 0 to 7 that
        /// GetPayer(SQLiteCommand) reads.
        /// </summary>
        private static readonly string selectCmd =
            @"SELECT payerId, unp, cShortName, FSZNREGDATE, CREGDATE, DONOTCHECKREGANDLIQDATES, LiqSolutionDate, CPAYERSTATECODE FROM TBLPAYER";
        
        /// <summary>
        /// A shorter projection of the first three columns, which
        /// GetPayerForImportReportRows(SQLiteCommand) reads at ordinals 0 to 2.
        /// </summary>
        private static readonly string selectForImportReportRowsCmd =
            @"SELECT payerId, unp, cShortName FROM TBLPAYER";

        /// <summary>
        /// These parameter names must match the ones Execute adds. Table columns not listed here,
        /// such as isConclusion, are left to what SQLite stores for omitted columns.
        /// </summary>
        private static readonly string insertCmd =
            @"INSERT INTO TBLPAYER (payerId, unp, cShortName, FSZNREGDATE, CREGDATE, DONOTCHECKREGANDLIQDATES, LiqSolutionDate, CPAYERSTATECODE) VALUES (@payerId, @unp, @cShortName, @FSZNREGDATE, @CREGDATE, @DONOTCHECKREGANDLIQDATES, @LiqSolutionDate, @CPAYERSTATECODE)";

        /// <summary>
        /// There is no WHERE clause, so every row in TBLPAYER is rewritten. Execute counts success
        /// as exactly one affected row, so this update reports success only while the table holds a
        /// single payer row.
        /// </summary>
        private static readonly string updateCmd =
            @"UPDATE TBLPAYER SET payerId = @payerId, unp = @unp, cShortName = @cShortName, FSZNREGDATE = @FSZNREGDATE, CREGDATE = @CREGDATE, DONOTCHECKREGANDLIQDATES = @DONOTCHECKREGANDLIQDATES, LiqSolutionDate = @LiqSolutionDate, CPAYERSTATECODE = @CPAYERSTATECODE ";

        /// <summary>
        /// Возвращает плательщика
        /// </summary>
        /// <param name="command">SQLiteCommand</param>
        /// <returns>Объект, задающий плательщика</returns>
        private static VELLABEXPayerDTO GetPayer(SQLiteCommand command)
        {
            // Stays null when the query returns no rows. PayerExists and both save methods read
            // that null as "no payer yet".
            VELLABEXPayerDTO result = null;
            using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                // Only the first row is mapped, and any further rows are ignored.
                if (reader.Read())
                {
                    result = new VELLABEXPayerDTO();
                    // Each NULL column is replaced with the value BaseDTO.GetNullValue returns for
                    // that field's type, so callers test fields with BaseDTO.IsNullValue instead
                    // of checking for DBNull. Integer columns go through Convert.ToInt32, which
                    // accepts the boxed value whatever integer type the provider returns, for
                    // example Int64.
                    result.PayerId = reader.IsDBNull(0)
                        ? BaseDTO.GetNullValue<int>(result.PayerId)
                        : Convert.ToInt32(reader.GetValue(0));
                    result.UNP = reader.IsDBNull(1) ? BaseDTO.GetNullValue<int>(result.UNP) : Convert.ToInt32(reader.GetValue(1));
                    result.ShortName = reader.IsDBNull(2) ? BaseDTO.GetNullValue<string>(result.ShortName) : reader.GetString(2);
                    result.FSZNRegDate = reader.IsDBNull(3)
                        ? BaseDTO.GetNullValue<DateTime>(result.FSZNRegDate)
                        : reader.GetDateTime(3);
                    result.GosRegDate = reader.IsDBNull(4) ? BaseDTO.GetNullValue<DateTime>(result.GosRegDate) : reader.GetDateTime(4);
                    result.DoNotCheckRegAndLiqDates = reader.IsDBNull(5)
                        ? BaseDTO.GetNullValue<int>(result.DoNotCheckRegAndLiqDates)
                        : Convert.ToInt32(reader.GetValue(5));
                    result.LiqSolutionDate = reader.IsDBNull(6)
                        ? BaseDTO.GetNullValue<DateTime>(result.LiqSolutionDate)
                        : reader.GetDateTime(6);
                    result.PayerStateCode = reader.IsDBNull(7)
                        ? BaseDTO.GetNullValue<int>(result.PayerStateCode)
                        : Convert.ToInt32(reader.GetValue(7));
                }
            }

            return result;
        }

        /// <summary>
        /// Maps the first row the same way as GetPayer(SQLiteCommand), but fills only PayerId, UNP
        /// and ShortName. The other DTO fields keep whatever the VELLABEXPayerDTO constructor gives
        /// them.
        /// </summary>
        private static VELLABEXPayerDTO GetPayerForImportReportRows(SQLiteCommand command)
        {
            VELLABEXPayerDTO result = null;
            using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                if (reader.Read())
                {
                    result = new VELLABEXPayerDTO();
                    result.PayerId = reader.IsDBNull(0)
                        ? BaseDTO.GetNullValue<int>(result.PayerId)
                        : Convert.ToInt32(reader.GetValue(0));
                    result.UNP = reader.IsDBNull(1) ? BaseDTO.GetNullValue<int>(result.UNP) : Convert.ToInt32(reader.GetValue(1));
                    result.ShortName = reader.IsDBNull(2) ? BaseDTO.GetNullValue<string>(result.ShortName) : reader.GetString(2);
                }
            }

            return result;
        }

        /// <summary>
        /// Runs the full select on the shared connection. The command is disposed here but this
        /// method does not dispose the connection, and the result is null when the table is empty.
        /// </summary>
        public VELLABEXPayerDTO GetPayer(int payerID = int.MinValue)
        {
            VELLABEXPayerDTO result;
            using (SQLiteCommand command = new SQLiteCommand(selectCmd, GetConnection()))
            {
                result = GetPayer(command);
            }
            return result;
        }

        /// <summary>
        /// The lighter counterpart of GetPayer: it reads only the three columns in
        /// selectForImportReportRowsCmd, on the shared connection.
        /// </summary>
        public VELLABEXPayerDTO GetPayerForImportReportRows(int payerID = int.MinValue)
        {
            VELLABEXPayerDTO result;
            using (SQLiteCommand command = new SQLiteCommand(selectForImportReportRowsCmd, GetConnection()))
            {
                result = GetPayerForImportReportRows(command);
            }
            return result;
        }

        /// <summary>
        /// Reads the payer from a different database file. It opens its own connection from the
        /// given string and disposes it before returning, without calling GetConnection.
        /// </summary>
        public VELLABEXPayerDTO GetPayer(string connectionString)
        {
            VELLABEXPayerDTO result;
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(selectCmd, connection))
                {
                    result = GetPayer(command);
                }
            }
            return result;
        }

        /// <summary>
        /// The same as GetPayer(string), but with the three-column projection.
        /// </summary>
        public VELLABEXPayerDTO GetPayerForImportReportRows(string connectionString)
        {
            VELLABEXPayerDTO result;
            using (var connection = new SQLiteConnection(connectionString))
            {
                connection.Open();
                using (SQLiteCommand command = new SQLiteCommand(selectForImportReportRowsCmd, connection))
                {
                    result = GetPayerForImportReportRows(command);
                }
            }
            return result;
        }

        public bool SavePayer(VELLABEXPayerDTO payer)
        {
            var conn = GetConnection();
            // The transaction is begun on a connection obtained from GetConnection and is passed
            // together with conn to the insert or update, so the statement runs inside it.
            var tx = GetConnection().BeginTransaction();
            try
            {
                //Если записи нет, то добавляем, иначе обновляем
                var result = GetPayer() == null ? InsertPayer(payer, conn, tx) : UpdatePayer(payer, conn, tx);
                // For example, on an empty table GetPayer() returns null and insertCmd adds the
                // first row. Execute returns true only when exactly one row was affected, and any
                // other count rolls the whole transaction back.
                if (result)
                    tx.Commit();
                else
                    tx.Rollback();

                return result;
            }
            catch
            {
                // Any exception is rolled back and reported as false rather than rethrown, so
                // callers learn of failures only through the return value.
                tx.Rollback();
                return false;
            }
        }

        /// <summary>
        /// Сохраняет данные по плательщику обрабатываемого файла и полностью обнуляет предыдущую обработку в БД.
        /// </summary>
        public bool SavePayerAndClearDB(VELLABEXPayerDTO payer)
        {
            var conn = GetConnection();
            var tx = GetConnection().BeginTransaction();
            try
            {
                //Если записи нет, то добавляем, иначе обновляем
                var result = GetPayer() == null ? InsertPayer(payer, conn, tx) : UpdatePayerAndClearDB(payer, conn, tx);
                // Clearing happens only on the update branch: on a first save the insert branch
                // just adds the payer row and leaves reports and packs alone.
                if (result)
                    tx.Commit();
                else
                    tx.Rollback();

                return result;
            }
            catch
            {
                tx.Rollback();
                return false;
            }
        }

        private static bool InsertPayer(VELLABEXPayerDTO payer, SQLiteConnection conn, SQLiteTransaction tx)
        {
            return Execute(insertCmd, payer, conn, tx);
        }

        private static bool UpdatePayer(VELLABEXPayerDTO payer, SQLiteConnection conn, SQLiteTransaction tx)
        {
            return Execute(updateCmd, payer, conn, tx);
        }
        
        /// <summary>
        /// The order matters here. Reports are deleted first, then packs, and the payer row is
        /// rewritten last. All three steps receive the caller's conn and tx, and committing or
        /// rolling back is left to SavePayerAndClearDB.
        /// </summary>
        private static bool UpdatePayerAndClearDB(VELLABEXPayerDTO payer, SQLiteConnection conn, SQLiteTransaction tx)
        {
            //Удаляем предыдущие данные по отчетному периоду.
            ReportDB rDb = new ReportDB();
            rDb.DeleteAllReports(conn, tx);

            //Удаляем все данные по некорректным пакетам, которые были записаны в БД.
            PackDB pDb = new PackDB();
            pDb.RemoveAllPacks(conn, tx);

            //Записываем новые данные.
            return Execute(updateCmd, payer, conn, tx);
        }

        /// <summary>
        /// Binds all eight parameters used by both insertCmd and updateCmd, so the two statements
        /// share one binding path. PayerId, UNP and ShortName are bound as they are, with no null
        /// test. Null-valued date fields are bound as whatever BaseDTO.GetNullValue returns.
        /// Null-valued integer fields are bound as DBNull.Value, so the two kinds of empty field
        /// are written differently.
        /// </summary>
        private static bool Execute(string cmdText, VELLABEXPayerDTO payer, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var command = new SQLiteCommand(cmdText, conn, tx))
            {
                command.Parameters.Add(CreateInputParameter("@payerId", DbType.Int32, payer.PayerId));
                command.Parameters.Add(CreateInputParameter("@unp", DbType.Int32, payer.UNP));
                command.Parameters.Add(CreateInputParameter("@cShortName", DbType.String, payer.ShortName));
                command.Parameters.Add(CreateInputParameter("@FSZNREGDATE", DbType.DateTime, BaseDTO.IsNullValue(payer.FSZNRegDate) ? BaseDTO.GetNullValue<DateTime>(payer.FSZNRegDate) : payer.FSZNRegDate));
                command.Parameters.Add(CreateInputParameter("@CREGDATE", DbType.DateTime, BaseDTO.IsNullValue(payer.GosRegDate) ? BaseDTO.GetNullValue<DateTime>(payer.GosRegDate) : payer.GosRegDate));
                command.Parameters.Add(CreateInputParameter("@DONOTCHECKREGANDLIQDATES", DbType.Int32, BaseDTO.IsNullValue(payer.DoNotCheckRegAndLiqDates) ? DBNull.Value : (object) payer.DoNotCheckRegAndLiqDates));
                command.Parameters.Add(CreateInputParameter("@LiqSolutionDate", DbType.DateTime, BaseDTO.IsNullValue(payer.LiqSolutionDate) ? BaseDTO.GetNullValue<DateTime>(payer.LiqSolutionDate) : payer.LiqSolutionDate));
                command.Parameters.Add(CreateInputParameter("@CPAYERSTATECODE", DbType.Int32, BaseDTO.IsNullValue(payer.PayerStateCode) ? DBNull.Value : (object)payer.PayerStateCode));
                // Success means exactly one affected row. Zero rows gives false, and so does more
                // than one row from the unfiltered update.
                return command.ExecuteNonQuery() == 1;
            }
        }

        /// <summary>
        /// Наличие плательщика
        /// </summary>
        /// <returns>Если плательщика в БД нет, то возвращает false</returns>
        public bool PayerExists()
        {
            // Reuses the full select on the shared connection, so any row in TBLPAYER counts as an
            // existing payer.
            var payer = GetPayer();
            return payer != null;
        }

        /// <summary>
        /// Указывает был ли установлен заключительный или согласованный плат. файл по текущему РП или все внесенные изменения сделаны, но не подписаны
        /// </summary>
        /// <returns>true - был установлен заключительный или согласованный плат. файл, false - не установлен</returns>
        public bool IsConclusionAvailableForPayer()
        {
            // Only the first row's isConclusion is read, and a NULL is treated as 0.
            string cmdText = "select isConclusion from tblPayer";
            bool result = false;
            using (var command = new SQLiteCommand(cmdText, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
                {
                    if (reader.Read())
                    {
                        int readResult = reader.IsDBNull(0) ? 0 : Convert.ToInt32(reader.GetValue(0));
                        // Only the exact value 1 gives true. An empty table, a NULL, 0 or any
                        // other number gives false.
                        if (readResult == 1)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

    }
}
