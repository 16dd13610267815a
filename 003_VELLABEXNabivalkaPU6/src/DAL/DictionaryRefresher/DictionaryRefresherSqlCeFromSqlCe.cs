/*
 * Copies whole dictionary tables from one SQLite database into another by emptying each target
 * table and inserting every source row. The three public entry points cast both connections to
 * SQLiteConnection, open one transaction on the target, run a per-table helper for each name in
 * list order, and commit, or roll back and rethrow on the first failure. The helpers differ in how
 * the INSERT is built: from the target schema through a command builder, or from the source's
 * columns only. The auto-increment variant, after committing, moves each table's sqlite_sequence
 * entry to the largest copied id. Version checks against a pu6_old.sqlite3 file choose special
 * handling for two tables.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
    /// <summary>
    /// Every helper is static and works only on the connections and transaction passed in, so an
    /// instance holds no state between calls.
    /// </summary>
    public class DictionaryRefresherSqlCeFromSqlCe : DictionaryRefresher
    {
        public override void UpdateTables(IEnumerable<string> tableList, System.Data.IDbConnection sourceConnection, System.Data.IDbConnection targetConnection)
        {
            SQLiteConnection srcConnection = sourceConnection as SQLiteConnection;
            if (srcConnection == null) throw new Exception("Source Connection must be SQLiteConnection!");

            SQLiteConnection tgtConnection = targetConnection as SQLiteConnection;
            if (tgtConnection == null) throw new Exception("Target Connection must be SQLiteConnection!");

            // One transaction covers every table in the list, so a failure in any table leaves all
            // target tables as they were; reads from the source run outside it.
            using (SQLiteTransaction tgtTransaction = tgtConnection.BeginTransaction())
            {
                try
                {
                    foreach (string tableName in tableList)
                    {
                        UpdateTable(tableName, srcConnection, tgtConnection, tgtTransaction);
                    }

                    // Reached only after every table has been copied; an empty list commits an
                    // empty transaction.
                    tgtTransaction.Commit();
                }
                catch (Exception)
                {
                    tgtTransaction.Rollback();
                    // Rethrows the original exception after the rollback, so the caller sees the
                    // real cause.
                    throw;
                }

            }

        }

        /// <summary>
        /// Same flow as UpdateTables, but each INSERT names only the columns the source returns, so
        /// target-only columns take their defaults and the target may be wider than the source.
        /// </summary>
        public override void UpdateTablesWithOnlySourceColumns(IEnumerable<string> tableList, System.Data.IDbConnection sourceConnection, System.Data.IDbConnection targetConnection)
        {
            SQLiteConnection srcConnection = sourceConnection as SQLiteConnection;
            if (srcConnection == null) throw new Exception("Source Connection must be SQLiteConnection!");

            SQLiteConnection tgtConnection = targetConnection as SQLiteConnection;
            if (tgtConnection == null) throw new Exception("Target Connection must be SQLiteConnection!");

            using (SQLiteTransaction tgtTransaction = tgtConnection.BeginTransaction())
            {
                try
                {
                    foreach (string tableName in tableList)
                    {
                        UpdateTableWithOnlySourceColumns(tableName, srcConnection, tgtConnection, tgtTransaction);
                    }

                    tgtTransaction.Commit();
                }
                catch (Exception)
                {
                    tgtTransaction.Rollback();
                    throw;
                }
            }
        }

        /// <summary>
        /// Copies rows with their ids as stored in the source, then resets each table's id sequence
        /// so that new rows continue after the copied maximum.
        /// </summary>
        public override void UpdateTablesWithAutoIncrementId(IEnumerable<string> tableList, System.Data.IDbConnection sourceConnection, System.Data.IDbConnection targetConnection)
        {
            SQLiteConnection srcConnection = sourceConnection as SQLiteConnection;
            if (srcConnection == null) throw new Exception("Source Connection must be SQLiteConnection!");

            SQLiteConnection tgtConnection = targetConnection as SQLiteConnection;
            if (tgtConnection == null) throw new Exception("Target Connection must be SQLiteConnection!");

            // The two lists run in parallel: entry i of each belongs to the same table, and
            // SetInitialValueForAutoIncrementId reads them by the same index.
            List<string> tgtAutoIncrementColumnNames = new List<string>();
            List<string> oneToClosedSets = new List<string>();

            using (SQLiteTransaction tgtTransaction = tgtConnection.BeginTransaction())
            {
                try
                {
                    foreach (string tableName in tableList)
                    {
                        UpdateTableWithAutoIncrementId(tableName, srcConnection, tgtConnection, tgtTransaction, out string autoIncrementColumnName);

                        oneToClosedSets.Add(tableName);
                        tgtAutoIncrementColumnNames.Add(autoIncrementColumnName);
                    }

                    tgtTransaction.Commit();
                }
                catch (Exception)
                {
                    tgtTransaction.Rollback();
                    throw;
                }
            }

            // Runs after the transaction is committed and disposed, because the helper closes and
            // reopens the target connection; a failure here leaves the copied data in place.
            for (int i = 0; i < oneToClosedSets.Count; i++)
            {
                SetInitialValueForAutoIncrementId(tgtConnection, oneToClosedSets[i], tgtAutoIncrementColumnNames[i]);
            }
        }

        /// <summary>
        /// Chooses one of two copy paths by table name, with the match made case-insensitive by
        /// ToUpper.
        /// </summary>
        private static void UpdateTable(string tableName, SQLiteConnection sourceConnection, SQLiteConnection targetConnection,
            SQLiteTransaction targetTransaction)
        {
            // Report rows from a pu6_old database older than 3.1 go through a fixed column list
            // instead of SELECT *.
            if (tableName.ToUpper() == "TBLVELLABEXREPORTROW" && IsOutdatedVersionWhenComparedTo("3.1"))
            {
                PerformCustomCopyingProcess(sourceConnection, targetConnection, targetTransaction);
            }
            else
            {
                // For a pu6_old database older than 4.0, the source pack table first gets any
                // columns the target has and it lacks, so the SELECT * below lines up with the
                // target.
                if (tableName.ToUpper() == "TBLPU6PACK" && IsOutdatedVersionWhenComparedTo("4.0"))
                {
                    PrepareTbPU6PackTable(sourceConnection, targetConnection, targetTransaction);
                }

                // Emptying first makes the target an exact copy of the source rows rather than a
                // merge.
                string deleteCommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(tableName));
                using (SQLiteCommand delCommandTbl = new SQLiteCommand(deleteCommandText, targetConnection, targetTransaction))
                {
                    delCommandTbl.ExecuteNonQuery();
                }

                // The same SELECT serves both sides: on the source it reads the data, on the
                // target it only lets the command builder derive an INSERT from the target table's
                // schema.
                string commandText = string.Format("SELECT * FROM {0}", QuoteIdentifier(tableName));
                using (SQLiteCommand sqlCommandSelectSource = new SQLiteCommand(commandText, sourceConnection))
                using (SQLiteCommand sqlCommandSelectTarget = new SQLiteCommand(commandText, targetConnection, targetTransaction))
                using (SQLiteDataAdapter sqlDataAdapterSelectSource = new SQLiteDataAdapter(sqlCommandSelectSource))
                using (SQLiteDataAdapter sqlDataAdapterSelectTarget = new SQLiteDataAdapter(sqlCommandSelectTarget))
                using (SQLiteCommandBuilder sqlCommandBuilderSelectTarget = new SQLiteCommandBuilder(sqlDataAdapterSelectTarget))
                using (System.Data.DataSet dataSet = new System.Data.DataSet())
                {
                    sqlDataAdapterSelectTarget.InsertCommand = sqlCommandBuilderSelectTarget.GetInsertCommand();
                    // With Upsert, freshly loaded rows are marked as added, so the target
                    // adapter's Update below turns each of them into an INSERT.
                    sqlDataAdapterSelectSource.FillLoadOption = System.Data.LoadOption.Upsert;
                    sqlDataAdapterSelectSource.Fill(dataSet);
                    // Inserts every filled row through the target command, which is bound to the
                    // target transaction.
                    sqlDataAdapterSelectTarget.Update(dataSet);
                }
            }
        }

        /// <summary>
        /// Reports whether the softwareVersion stored in pu6_old.sqlite3, in the working directory,
        /// is lower than the given version.
        /// </summary>
        public static bool IsOutdatedVersionWhenComparedTo(string versionToCompareTo)
        {
            string filePath = @"pu6_old.sqlite3";
            // Without the old database there is nothing to convert, so neither special copy path
            // is taken.
            if (!System.IO.File.Exists(filePath)) return false;

            string commandText = $@"SELECT softwareVersion FROM tblPU6Param";
            // Used when tblPU6Param has no row or its softwareVersion is NULL, which makes any
            // later version count as newer.
            string currentVersionStr = "1.0";
            using (SQLiteConnection dbConnection = new SQLiteConnection($@"Data Source={filePath}"))
            {
                dbConnection.Open();
                using (SQLiteCommand dbCommand = new SQLiteCommand(commandText, dbConnection))
                {
                    var commandResult = dbCommand.ExecuteScalar();
                    if (commandResult != null && commandResult != DBNull.Value)
                        currentVersionStr = commandResult.ToString();
                }
            }

            // System.Version needs two to four numeric parts separated by dots; any other stored
            // text throws here.
            System.Version version1 = new System.Version(currentVersionStr);
            System.Version version2 = new System.Version(versionToCompareTo);

            // Example: stored "3.0.5" against "3.1" gives 3.0.5 < 3.1, so true; a stored "3.1"
            // against "3.1" compares equal and gives false.
            return version1.CompareTo(version2) < 0;
        }

        /// <summary>
        /// Replaces all target report rows with the source rows, reading only the listed columns;
        /// the command builder then inserts exactly those columns, and every listed column has to
        /// exist in both tables.
        /// </summary>
        private static void PerformCustomCopyingProcess(SQLiteConnection sourceConnection,
            SQLiteConnection targetConnection, SQLiteTransaction targetTransaction)
        {
            var deleteCommandText = "DELETE FROM TBLVELLABEXREPORTROW";
            using (SQLiteCommand delCommandTbl = new SQLiteCommand(deleteCommandText, targetConnection, targetTransaction))
            {
                delCommandTbl.ExecuteNonQuery();
            }

            var commandText = @"SELECT VELLABEXREPORTROWID,
                                    ORDERNUM,
                                    REASON,
                                    OKRBCODE,
                                    PAYERSUBDIVISION,
                                    SPECIALMARK,
                                    ACTIVITYTYPECODE,
                                    TARIFF,
                                    VELLABEXPROFESSIONID,
                                    PROFESSIONID,
                                    PROFESSIONDETAILID,
                                    VELLABEXREPORTID,
                                    VELLABEXPROFESSIONNAME,
	                                VELLABEXREPORTNUM,
	                                VELLABEXREPORTROWNUM,
	                                PAYERID,
	                                REASONID,
	                                SUBDIVISIONCODE,
	                                SUBCODE,
	                                SPECIALMARK2,
	                                WORKPLACESAMOUNT,
	                                BEGINDATE,
	                                ENDDATE,
	                                ROWTYPE,
	                                CANCELDATE,
	                                PARENTID,
	                                DELETEDBYROW,
	                                COMPLEXDOCTORCODE,
	                                ISPROFESSIONBYUSE,
	                                DELETEDBYREPORTNUM,
	                                PAYERSUBDIVISIONID,
	                                ISOKRBPROFESSION
                                FROM TBLVELLABEXREPORTROW";

            using (SQLiteCommand sqlCommandSelectSource = new SQLiteCommand(commandText, sourceConnection))
            using (SQLiteCommand sqlCommandSelectTarget = new SQLiteCommand(commandText, targetConnection, targetTransaction))
            using (SQLiteDataAdapter sqlDataAdapterSelectSource = new SQLiteDataAdapter(sqlCommandSelectSource))
            using (SQLiteDataAdapter sqlDataAdapterSelectTarget = new SQLiteDataAdapter(sqlCommandSelectTarget))
            using (SQLiteCommandBuilder sqlCommandBuilderSelectTarget = new SQLiteCommandBuilder(sqlDataAdapterSelectTarget))
            using (System.Data.DataSet dataSet = new System.Data.DataSet())
            {
                // The pattern matches UpdateTable: Upsert marks the rows as added, and Update
                // inserts them in the target transaction.
                sqlDataAdapterSelectTarget.InsertCommand = sqlCommandBuilderSelectTarget.GetInsertCommand();
                sqlDataAdapterSelectSource.FillLoadOption = System.Data.LoadOption.Upsert;
                sqlDataAdapterSelectSource.Fill(dataSet);
                sqlDataAdapterSelectTarget.Update(dataSet);
            }
        }

        private static void PrepareTbPU6PackTable(SQLiteConnection sourceConnection, SQLiteConnection targetConnection, SQLiteTransaction targetTransaction)
        {
            var command = @"SELECT name FROM pragma_table_info('tblPU6Pack')";
            List<string> sourceColumns = new List<string>();
            List<string> targetColumns = new List<string>();
            using (SQLiteCommand sourceCommand = new SQLiteCommand(command, sourceConnection))
            {
                var reader = sourceCommand.ExecuteReader();
                while (reader.Read())
                {
                    // Names are upper-cased on both sides so the comparison below ignores case.
                    sourceColumns.Add(reader.GetString(0).ToUpper());
                }
            }
            using (SQLiteCommand targetCommand = new SQLiteCommand(command, targetConnection))
            {
                var reader = targetCommand.ExecuteReader();
                while (reader.Read())
                {
                    targetColumns.Add(reader.GetString(0).ToUpper());
                }
            }

            if (sourceColumns.Count < targetColumns.Count) //If old pack table in pu6_old has less column need to add cols.
            {
                // Example: target columns A, B, C and source columns A, B give a difference of C,
                // which is then added to the source.
                var difference = targetColumns.Except(sourceColumns).ToList();
                foreach (var column in difference)
                {
                    // Every added column gets type numeric(18,2) and allows NULL, so existing
                    // source rows hold NULL in it.
                    string addNewColumnCommand = "ALTER TABLE [tblPU6Pack] ADD COLUMN " + QuoteIdentifier(column) + " numeric(18,2) NULL;";
                    // This alters the source database outside the target transaction, so a later
                    // rollback does not remove the added columns.
                    using (SQLiteCommand addColumn = new SQLiteCommand(addNewColumnCommand, sourceConnection))
                    {
                        addColumn.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Copies a table using only the columns the source returns, one INSERT per row, all inside
        /// the target transaction.
        /// </summary>
        private static void UpdateTableWithOnlySourceColumns(string tableName, SQLiteConnection sourceConnection,
            SQLiteConnection targetConnection, SQLiteTransaction targetTransaction)
        {
            string deleteCommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(tableName));
            using (SQLiteCommand delCommandTbl = new SQLiteCommand(deleteCommandText, targetConnection, targetTransaction))
            {
                delCommandTbl.ExecuteNonQuery();
            }

            string commandText = string.Format("SELECT * FROM {0}", QuoteIdentifier(tableName));
            using (SQLiteCommand sqlCommandSelectSource = new SQLiteCommand(commandText, sourceConnection))
            using (SQLiteDataAdapter sqlDataAdapterSelectSource = new SQLiteDataAdapter(sqlCommandSelectSource))
            using (System.Data.DataSet dataSet = new System.Data.DataSet())
            {
                // Upsert matters less here because rows are inserted by hand and their row state
                // is not used.
                sqlDataAdapterSelectSource.FillLoadOption = System.Data.LoadOption.Upsert;
                sqlDataAdapterSelectSource.Fill(dataSet);

                List<string> columnNames = new List<string>();
                List<string> parameterNames = new List<string>();
                // The source column order fixes both the INSERT column list and the parameter
                // names; each parameter is named "@" plus the column name.
                foreach (System.Data.DataColumn column in dataSet.Tables[0].Columns)
                {
                    columnNames.Add(column.ColumnName);
                    parameterNames.Add($"@{column.ColumnName}");
                }

                var insertCommandText = GetInsertCommandText(columnNames, tableName);

                foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                {
                    // A new command is built per row; for columns ID and NAME, a row (5, "x") runs
                    // INSERT INTO "tbl" ("ID","NAME") VALUES (@ID,@NAME) with @ID = 5 and @NAME =
                    // "x".
                    using (SQLiteCommand delCommand = new SQLiteCommand(insertCommandText, targetConnection, targetTransaction))
                    {
                        for (int i = 0; i < columnNames.Count; i++)
                        {
                            delCommand.Parameters.AddWithValue(parameterNames[i], row[columnNames[i]]);
                        }

                        delCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Works like UpdateTableWithOnlySourceColumns and also reports a column name for
        /// SetInitialValueForAutoIncrementId to reset the sequence by.
        /// </summary>
        private static void UpdateTableWithAutoIncrementId(string tableName, SQLiteConnection sourceConnection,
            SQLiteConnection targetConnection, SQLiteTransaction targetTransaction, out string autoIncrementColumnName)
        {
            // SQLite has no IDENTITY_INSERT: an INTEGER PRIMARY KEY column takes the copied ids as they are.
            string deleteCommandText = string.Format("DELETE FROM {0}", QuoteIdentifier(tableName));
            using (SQLiteCommand delCommandTbl = new SQLiteCommand(deleteCommandText, targetConnection, targetTransaction))
            {
                delCommandTbl.ExecuteNonQuery();
            }

            string selectCommandText = $"SELECT * FROM {QuoteIdentifier(tableName)}";

            using (SQLiteCommand sqlCommandSelectSource = new SQLiteCommand(selectCommandText, sourceConnection))
            using (SQLiteDataAdapter sqlDataAdapterSelectSource = new SQLiteDataAdapter(sqlCommandSelectSource))
            using (System.Data.DataSet dataSet = new System.Data.DataSet())
            {
                sqlDataAdapterSelectSource.FillLoadOption = System.Data.LoadOption.Upsert;
                sqlDataAdapterSelectSource.Fill(dataSet);

                // Ids are copied like any other column, so target rows keep the same ids as the
                // source.
                List<string> columnNames = new List<string>();
                List<string> parameterNames = new List<string>();
                autoIncrementColumnName = dataSet.Tables[0].Columns[0].ColumnName; // изначально считаем, что первое поле всегда является AutoIncrement-Identity. 
                foreach (System.Data.DataColumn column in dataSet.Tables[0].Columns)
                {
                    columnNames.Add(column.ColumnName);

                    parameterNames.Add($"@{column.ColumnName}");
                }

                var insertCommandText = GetInsertCommandText(columnNames, tableName);

                foreach (System.Data.DataRow row in dataSet.Tables[0].Rows)
                {
                    using (SQLiteCommand delCommand = new SQLiteCommand(insertCommandText, targetConnection, targetTransaction))
                    {
                        for (int i = 0; i < columnNames.Count; i++)
                        {
                            delCommand.Parameters.AddWithValue(parameterNames[i], row[columnNames[i]]);
                        }

                        delCommand.ExecuteNonQuery();
                    }
                }
            }
        }

        /// <summary>
        /// Sets the table's sqlite_sequence entry to the largest value in the given column, so the
        /// next generated id is one above it.
        /// </summary>
        private static void SetInitialValueForAutoIncrementId(SQLiteConnection connection, string tableName, string autoIncrementColumnName)
        {
            // Stays 1 when the reader returns no row.
            long currentMaxValue = 1;

            using (SQLiteCommand command = new SQLiteCommand(
                        $"select max({QuoteIdentifier(autoIncrementColumnName)}) from {QuoteIdentifier(tableName)}", connection))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                if (reader.Read())
                {
                    // An empty table gives a NULL maximum and so 1, making the next id 2; a
                    // maximum of 57 makes the next id 58.
                    currentMaxValue = (reader.IsDBNull(0)) ? 1 : reader.GetInt64(0);
                }
            }

            // The caller's connection is closed and reopened here, so it is open again when this
            // method returns.
            connection.Close();
            connection.Open();

            // SQLite keeps the last id of an AUTOINCREMENT table in sqlite_sequence; the next id is one more.
            using (SQLiteCommand command = new SQLiteCommand(
                "UPDATE sqlite_sequence SET seq = @seq WHERE name = @name COLLATE NOCASE",
                connection))
            {
                // The UPDATE changes nothing when sqlite_sequence has no entry for the table,
                // which is the case for tables without AUTOINCREMENT or never inserted into.
                command.Parameters.AddWithValue("@seq", currentMaxValue);
                command.Parameters.AddWithValue("@name", tableName);
                command.ExecuteScalar();
            }
        }

        private static string GetInsertCommandText(List<string> columnNames, string tableName)
        {
            StringBuilder strBldColumns = new StringBuilder($"INSERT INTO {QuoteIdentifier(tableName)} (");
            foreach (string column in columnNames)
            {
                strBldColumns.Append(QuoteIdentifier(column));
                strBldColumns.Append(",");
            }

            // Drops the trailing comma left after the last column name.
            strBldColumns.Remove(strBldColumns.Length - 1, 1);
            strBldColumns.Append(") VALUES (");

            foreach (string column in columnNames)
            {
                // Placeholders are not quoted, so they match the "@" plus column name parameters
                // that the callers add.
                strBldColumns.Append("@");
                strBldColumns.Append(column);
                strBldColumns.Append(",");
            }

            strBldColumns.Remove(strBldColumns.Length - 1, 1);
            strBldColumns.Append(");");
            return strBldColumns.ToString();
        }

        /// <summary>
        /// Wraps a name in double quotes and doubles any quote inside it, so my"tab becomes
        /// "my""tab"; a null name becomes "".
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }
    }
}
