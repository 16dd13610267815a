/*
 * Stores average salary values keyed by year and month in tblAverageSalary and implements
 * IAverageSalaryDB. Reads run on the shared connection from BaseDB and turn NULL columns into
 * BaseDTO null sentinels, while DTO fields holding those sentinels are written as NULL.
 * SaveAverageSalary replaces a whole year at once by deleting its rows and inserting the given
 * list inside one transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class AverageSalaryDB : BaseDB, IAverageSalaryDB
    {
        /// <summary>
        /// Column order here must stay YEAR, MONTH, VALUE, because ParseReader reads the columns by
        /// position 0, 1 and 2.
        /// </summary>
        public static string selectCommandByYear = "select YEAR, MONTH, VALUE from tblAverageSalary where YEAR = @YEAR order by MONTH;";
        public static string selectCommandByYearAndMonth = "select VALUE from tblAverageSalary where YEAR = @YEAR and MONTH = @MONTH;";
        public static string deleteCommandByYear = "delete from tblAverageSalary where YEAR = @YEAR;";
        public static string insertCommand = "insert into tblAverageSalary (YEAR, MONTH, VALUE) values(@YEAR, @MONTH, @VALUE);";

        /// <summary>
        /// MIN and MAX are aggregates, so this yields one row even on an empty table, with both
        /// columns NULL then.
        /// </summary>
        public static string selectRangeYearCommand = "select min(Year), max(Year) from tblAverageSalary;";

        /// <summary>
        /// Returns the stored value for one month; when there is no row, the value is NULL, or year
        /// or month is the null sentinel (bound as NULL, which matches nothing in SQL), the result
        /// becomes long.MaxValue instead of the sentinel.
        /// </summary>
        public decimal GetAverageSalary(int year, int month)
        {
            decimal salary = BaseDTO.Decimal_NullValue;
            using (var cmd = new SQLiteCommand(selectCommandByYearAndMonth, GetConnection()))
            {
                cmd.Parameters.Add(
                    CreateInputParameter("@YEAR", DbType.Int32,
                        BaseDTO.IsNullValue(year) ? DBNull.Value : (object) year));
                cmd.Parameters.Add(
                    CreateInputParameter("@MONTH", DbType.Int32,
                        BaseDTO.IsNullValue(month) ? DBNull.Value : (object) month));
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        salary = reader.IsDBNull(0) ? BaseDTO.GetNullValue(salary) : reader.GetDecimal(0);
                    }
                }
            }
            if (BaseDTO.IsNullValue(salary))
            {
                salary = long.MaxValue;
            }
            return salary;
        }

        public List<AverageSalaryDTO> GetAverageSalaries(int year)
        {
            var result = new List<AverageSalaryDTO>();
            using (var cmd = new SQLiteCommand(selectCommandByYear, GetConnection()))
            {
                cmd.Parameters.Add(
                    CreateInputParameter("@YEAR", DbType.Int32,
                        BaseDTO.IsNullValue(year) ? DBNull.Value : (object) year));
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        AverageSalaryDTO dto = ParseReader(reader);
                                
                        result.Add(dto);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns a two-element array, index 0 the smallest year and index 1 the largest; an empty
        /// table gives the int null sentinel in both slots.
        /// </summary>
        public int[] GetMinAndMaxYear()
        {
            var result = new int[2];
            using (var cmd = new SQLiteCommand(selectRangeYearCommand, GetConnection()))
            {
                using (var reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        result[0] = reader.IsDBNull(0) ? BaseDTO.GetNullValue(result[0]) : reader.GetInt32(0);
                        result[1] = reader.IsDBNull(1) ? BaseDTO.GetNullValue(result[1]) : reader.GetInt32(1);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Deleting first and then inserting makes the list the complete content for that year, so
        /// an empty list leaves the year with no rows. Each DTO's Year is overwritten with the year
        /// argument, changing the caller's objects. Any failure, including a null list, rolls back
        /// so the old rows stay, and the exception is rethrown.
        /// </summary>
        public void SaveAverageSalary(int year, List<AverageSalaryDTO> salaries)
        {
            SQLiteConnection conn = GetConnection();
            SQLiteTransaction tx = conn.BeginTransaction();
            try
            {
                DeleteAverageSalaryByYear(year, conn, tx);
                foreach (AverageSalaryDTO dto in salaries)
                {
                    dto.Year = year;
                    Insert(dto, conn, tx);
                }
                tx.Commit();
            }
            catch (Exception)
            {
                tx.Rollback();
                throw;
            }
        }

        /// <summary>
        /// Runs on the caller's connection and transaction so it takes part in SaveAverageSalary's
        /// all-or-nothing write.
        /// </summary>
        private static void Insert(AverageSalaryDTO averageSalary, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(insertCommand, conn, tx))
            {
                cmd.Parameters.Add(
                    CreateInputParameter("@YEAR", DbType.Int32,
                        BaseDTO.IsNullValue(averageSalary.Year) ? DBNull.Value : (object) averageSalary.Year));
                cmd.Parameters.Add(
                    CreateInputParameter("@MONTH", DbType.Int32,
                        BaseDTO.IsNullValue(averageSalary.Month) ? DBNull.Value : (object) averageSalary.Month));
                cmd.Parameters.Add(
                    CreateInputParameter("@VALUE", DbType.Decimal,
                        BaseDTO.IsNullValue(averageSalary.Value) ? DBNull.Value : (object) averageSalary.Value));
                cmd.ExecuteNonQuery();
            }
        }

        private static void DeleteAverageSalaryByYear(int year, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (var cmd = new SQLiteCommand(deleteCommandByYear, conn, tx))
            {
                cmd.Parameters.Add(
                    CreateInputParameter("@YEAR", DbType.Int32,
                        BaseDTO.IsNullValue(year) ? DBNull.Value : (object) year));
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Fills a new DTO from positions 0 to 2; a NULL column gets the null sentinel for that
        /// field's type.
        /// </summary>
        private static AverageSalaryDTO ParseReader(SQLiteDataReader reader)
        {
            var result = new AverageSalaryDTO();
            result.Year = reader.IsDBNull(0) ? BaseDTO.GetNullValue(result.Year) : reader.GetInt32(0);
            result.Month = reader.IsDBNull(1) ? BaseDTO.GetNullValue(result.Month) : reader.GetInt32(1);
            result.Value = reader.IsDBNull(2) ? BaseDTO.GetNullValue(result.Value) : reader.GetDecimal(2);
            return result;
        }
    }
}
