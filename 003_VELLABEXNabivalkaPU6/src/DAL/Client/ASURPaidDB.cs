/*
 * Reads and writes rows of tblASURPaid, each holding a year, a quarter, a yearly amount, three
 * monthly amounts and an edit date, through the shared connection that BaseDB hands out. Every
 * read goes through GetASURPaidRecords, which maps reader columns onto ASURPaid objects and turns
 * database NULLs into type defaults via FetchReturnedValue. AddASURPaidRecord first looks up any
 * row with the same year and quarter and refuses a conflicting one, then chooses InsertRecord or
 * UpdateRecord by IsNew(). The period lookup and the latest-period query treat more than one
 * returned row as an error.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class ASURPaidDB : BaseDB
    {
        /// <summary>
        /// Base column list shared by GetTransfers and GetASURPaidRecordByYearQuarter; the latter
        /// appends its own WHERE clause to this text, so it must end without a clause of its own.
        /// </summary>
        private static readonly string selectCmd =
           "SELECT p.Id, p.Year, p.Quarter, p.PayedYear, p.Month1, p.Month2, p.Month3, p.EditDate FROM tblASURPaid p";

        #region methods for fill DataGridView

        /// <summary>
        /// Returns every row of the table with no filter or ordering; an empty table gives an empty
        /// list.
        /// </summary>
        public List<ASURPaid> GetTransfers()
        {
            using (SQLiteCommand command = new SQLiteCommand(selectCmd, GetConnection()))
            {
                return GetASURPaidRecords(command);
            }
        }

        #endregion fill dataGridView

        private static readonly string insertCmd =
            "INSERT INTO tblASURPaid(Year, Quarter, PayedYear, Month1, Month2, Month3, EditDate) VALUES(@Year, @Quarter, @PayedYear, @Month1, @Month2, @Month3, @EditDate)";

        private static readonly string updateCmd =
            "UPDATE tblASURPaid SET Year = @Year, Quarter = @Quarter, PayedYear = @PayedYear, Month1 = @Month1, Month2 = @Month2, Month3 = @Month3, EditDate = @EditDate WHERE Id = @Id";

        private static readonly string deleteCmd =
            "DELETE FROM tblASURPaid WHERE Id = @Id";

        #region Helpers

        /// <summary>
        /// Runs the given command and maps each row by column name, so it serves any query
        /// returning these eight columns. The reader is disposed before returning, while the
        /// command and connection stay with the caller.
        /// </summary>
        private static List<ASURPaid> GetASURPaidRecords(SQLiteCommand commnad)
        {
            List<ASURPaid> records = new List<ASURPaid>();

            using (SQLiteDataReader reader = commnad.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    ASURPaid record = new ASURPaid
                    {
                        Id = FetchReturnedValue<int>(reader.GetValue(reader.GetOrdinal("ID"))),
                        Year = FetchReturnedValue<string>(reader.GetValue(reader.GetOrdinal("Year"))),
                        Quarter = FetchReturnedValue<string>(reader.GetValue(reader.GetOrdinal("Quarter"))),
                        PayedYear = FetchReturnedValue<decimal>(reader.GetValue(reader.GetOrdinal("PayedYear"))),
                        Month1 = FetchReturnedValue<decimal>(reader.GetValue(reader.GetOrdinal("Month1"))),
                        Month2 = FetchReturnedValue<decimal>(reader.GetValue(reader.GetOrdinal("Month2"))),
                        Month3 = FetchReturnedValue<decimal>(reader.GetValue(reader.GetOrdinal("Month3"))),
                        EditDate = FetchReturnedValue<DateTime>(reader.GetValue(reader.GetOrdinal("EditDate")))
                    };

                    records.Add(record);
                }
            }

            return records;
        }

        /// <summary>
        /// A NULL column gives default(T), so a missing amount reads as 0, a missing Year or
        /// Quarter as null and a missing EditDate as DateTime.MinValue. Convert.ChangeType lets an
        /// integer the provider returns in a wider type still land in an int property.
        /// </summary>
        private static T FetchReturnedValue<T>(Object value)
        {
            return (value != DBNull.Value) ? (T) Convert.ChangeType(value, typeof(T)) : default(T);
        }

        #endregion Helpers

        #region Methods for Add, Update, Delete

        public bool AddASURPaidRecord(ASURPaid asurPaid)
        {
            if (asurPaid == null)
                throw new ArgumentNullException("ASURPaid");

            // Year and Quarter are held as strings and converted here; a non-numeric string throws
            // FormatException before anything is written, and a null string converts to 0.
            ASURPaid rec = GetASURPaidRecordByYearQuarter(Convert.ToInt32(asurPaid.Year),
                Convert.ToInt32(asurPaid.Quarter));
            if (rec != null)
            {
                // A row for the same period blocks the save unless it is the very row being
                // edited: a new record always conflicts, an existing one only when its Id differs
                // from the found row's.
                if (asurPaid.IsNew() || (!asurPaid.IsNew() && asurPaid.Id != rec.Id))
                    throw new Domain.PU6.BLL.DuplicatedASURPaidException(
                        string.Format(
                            "В БД уже существует запись о перечислениях за указанный период: год {0}, квартал {1}!",
                            asurPaid.Year, asurPaid.Quarter));
            }

            // Success means at least one row was affected; an update whose Id matches no row
            // returns false rather than throwing.
            int result = asurPaid.IsNew() ? InsertRecord(asurPaid) : UpdateRecord(asurPaid);

            return result != 0;
        }

        /// <summary>
        /// Получение самой свежей созданной записи
        /// </summary>
        public ASURPaid GetMaxASURPaidRecord()
        {
            // Picks the row with the latest period; LIMIT 1 keeps the result to at most one row,
            // and an empty table returns null.
            string commandText = getMaxRecordCmd;

            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                List<ASURPaid> records = GetASURPaidRecords(command);

                switch (records.Count)
                {
                    case 1:
                        return records[0];
                    case 0:
                        return null;
                    default:
                        throw new ApplicationException(String.Format("Method GetMaxASURPaidRecord returns {0} rows",
                            records.Count));
                }
            }
        }

        /// <summary>
        /// Получение записи по заданным параметрам: год и квартал
        /// </summary>
        public ASURPaid GetASURPaidRecordByYearQuarter(int year, int quarter)
        {
            // Both values are bound as parameters; zero rows give null, and two or more rows for
            // one period throw, since AddASURPaidRecord relies on each period appearing once.
            string commandText = selectCmd + " WHERE Year = @Year AND Quarter = @Quarter ";

            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, year));
                command.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32, quarter));

                List<ASURPaid> records = GetASURPaidRecords(command);

                switch (records.Count)
                {
                    case 1:
                        return records[0];
                    case 0:
                        return null;
                    default:
                        throw new ApplicationException(String.Format(
                            "Method GetASURPaidRecordByYearQuarter returns {0} rows", records.Count));
                }
            }
        }

        /// <summary>
        /// Every value is converted before binding, so a non-numeric Year or Quarter throws here;
        /// an EditDate equal to the DTO null sentinel is stored as NULL, otherwise the record's own
        /// date is written.
        /// </summary>
        private int InsertRecord(ASURPaid asurPaid)
        {
            int result;

            using (SQLiteCommand command = new SQLiteCommand(insertCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, Convert.ToInt32(asurPaid.Year)));
                command.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32,
                    Convert.ToInt32(asurPaid.Quarter)));
                command.Parameters.Add(CreateInputParameter("@PayedYear", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.PayedYear)));
                command.Parameters.Add(CreateInputParameter("@Month1", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month1)));
                command.Parameters.Add(CreateInputParameter("@Month2", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month2)));
                command.Parameters.Add(CreateInputParameter("@Month3", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month3)));
                command.Parameters.Add(Domain.Base.BaseDTO.IsNullValue(asurPaid.EditDate)
                    ? CreateInputParameter("@EditDate", DbType.DateTime, DBNull.Value)
                    : CreateInputParameter("@EditDate", DbType.DateTime, asurPaid.EditDate));

                result = command.ExecuteNonQuery();
            }

            return result;
        }

        /// <summary>
        /// Binds Year and Quarter as the raw strings under DbType.Int32, and always stamps EditDate
        /// with the current local time, ignoring the date on the record.
        /// </summary>
        private static int UpdateRecord(ASURPaid asurPaid)
        {
            int result;

            using (SQLiteCommand command = new SQLiteCommand(updateCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@Id", DbType.Int32, asurPaid.Id));
                command.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, asurPaid.Year));
                command.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32, asurPaid.Quarter));
                command.Parameters.Add(CreateInputParameter("@PayedYear", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.PayedYear)));
                command.Parameters.Add(CreateInputParameter("@Month1", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month1)));
                command.Parameters.Add(CreateInputParameter("@Month2", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month2)));
                command.Parameters.Add(CreateInputParameter("@Month3", DbType.Decimal,
                    Convert.ToDecimal(asurPaid.Month3)));
                command.Parameters.Add(CreateInputParameter("@EditDate", DbType.DateTime, DateTime.Now));

                result = command.ExecuteNonQuery();
            }

            return result;
        }

        public int DeleteASURPaidRecord(int id)
        {
            // int.MinValue is rejected as an unset id; any other id, even one that matches no row,
            // runs the delete and returns the affected-row count.
            if (id == int.MinValue)
                throw new ArgumentNullException("ASURPaid");

            int result;

            using (SQLiteCommand command = new SQLiteCommand(deleteCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@Id", DbType.Int32, id));

                result = command.ExecuteNonQuery();
            }

            return result;
        }

        #endregion Methods for Add, Update, Delete

        /// <summary>
        /// Ranks periods by year*4 + quarter so that a later quarter of the same year and any
        /// quarter of a later year both sort higher: year 5 quarter 4 gives 24, year 6 quarter 1
        /// gives 25. The extra ww column is ignored by GetASURPaidRecords.
        /// </summary>
        private static readonly string getMaxRecordCmd =
            "SELECT er.* FROM (SELECT q.year*4 + q.quarter AS ww,q.* FROM tblASURPaid q) AS er ORDER BY ww DESC limit 1;";
    }
}
