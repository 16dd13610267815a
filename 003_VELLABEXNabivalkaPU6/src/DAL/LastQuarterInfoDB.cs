/*
 * Reads summary figures from tblPU6 rows. For rows whose pu6PackId is null, it returns the newest
 * year and quarter group with its form count and three summed amounts, which can be narrowed by
 * year, quarter and tariff. It also lists the distinct years and tariffs among those rows, and the
 * distinct years among rows that do have a pack id. Both public GetLastQuarterInfo overloads build
 * a command on the GetConnection connection and pass it to the private overload, which reads at
 * most one row. Each method disposes its own command and reader before returning.
 */
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace VELLABEX.Nabivalka.PU6.DAL
{
    class LastQuarterInfoDB : BaseDB
    {
        #region SELECT

        /// <summary>
        /// Grouping by year and quarter, sorting both descending and keeping one row gives only the
        /// newest quarter. The ifnull wrappers make a group whose amounts are all NULL sum to 0
        /// rather than NULL, so the reader's GetDecimal calls get a number.
        /// </summary>
        private const string selectCmd = "SELECT " +
            "   year, " +
            "   quarter, " +
            "   COUNT(*) AS formsCount, " +
            "   SUM(ifnull(paymentSum, 0)) AS paymentSum, " +
            "   SUM(ifnull(contributionSum, 0)) AS contributionSum, " +
            "   SUM(ifnull(contribution, 0)) AS contribution " +
            "   FROM tblPU6 WHERE pu6PackId IS NULL GROUP BY year, quarter ORDER BY year DESC, quarter DESC " + " limit 1";

        /// <summary>
        /// A parameter equal to zero switches its own filter off. For example, Year 2020, Quarter 0
        /// and Tariff 0 give the newest quarter within 2020 across all tariffs. Tariff is compared
        /// with a decimal zero because it is bound as DbType.Decimal.
        /// </summary>
        private const string selectFilterCmd = "SELECT " +
            "   year, " +
            "   quarter, " +
            "   COUNT(*) AS formsCount, " +
            "   SUM(ifnull(paymentSum, 0)) AS paymentSum, " +
            "   SUM(ifnull(contributionSum, 0)) AS contributionSum, " +
            "   SUM(ifnull(contribution, 0)) AS contribution " +
            "   FROM tblPU6 WHERE pu6PackId IS NULL " +
            "and (Year = @Year OR @Year = 0) and (Quarter = @Quarter OR @Quarter = 0) and (Tariff = @Tariff OR @Tariff = CAST(0 as decimal))" +
            " GROUP BY year, quarter ORDER BY year DESC, quarter DESC " + "limit 1";

        /// <summary>
        /// Null pu6PackId selects the same rows the two quarter queries aggregate.
        /// </summary>
        private const string selectActualYearsCmd = "select distinct year from tblPU6 where PU6PackId is null";

        private const string selectActualTariffsCmd = "select distinct tariff from tblPU6 where PU6PackId is null";
        #endregion

        #region SELECT METHODS

        /// <summary>
        /// Returns null when no tblPU6 row has a null pu6PackId.
        /// </summary>
        public LastQuarterInfo GetLastQuarterInfo()
        {
            LastQuarterInfo result;
            using (SQLiteCommand realCommand = new SQLiteCommand(selectCmd, GetConnection()))
            {
                result = GetLastQuarterInfo(realCommand);
            }
            return result;
        }

        /// <summary>
        /// Passing 0 for year or quarter, or 0m for tariff, drops that condition from the filter.
        /// </summary>
        public LastQuarterInfo GetLastQuarterInfo(int year, int quarter, decimal tariff)
        {
            LastQuarterInfo result;
            using (SQLiteCommand realCommand = new SQLiteCommand(selectFilterCmd, GetConnection()))
            {
                realCommand.Parameters.Add(CreateInputParameter("@Year", System.Data.DbType.Int32, year));
                realCommand.Parameters.Add(CreateInputParameter("@Quarter", System.Data.DbType.Int32, quarter));
                realCommand.Parameters.Add(CreateInputParameter("@Tariff", System.Data.DbType.Decimal, tariff));

                result = GetLastQuarterInfo(realCommand);
            }
            return result;
        }

        /// <summary>
        /// Only the first row is read, and columns are taken by position in the select list. Year
        /// and quarter are read as Int16, so stored values must fit that range. Returns null on an
        /// empty result. Only the command and reader are disposed here; the connection is left as
        /// GetConnection returned it.
        /// </summary>
        private static LastQuarterInfo GetLastQuarterInfo(SQLiteCommand cmd)
        {
            LastQuarterInfo result = null;
            using (SQLiteDataReader reader = cmd.ExecuteReader())
            {
                if (reader.Read())
                {
                    result = new LastQuarterInfo();
                    result.Year = reader.GetInt16(0);
                    result.Quarter = reader.GetInt16(1);
                    result.FormsCount = reader.GetInt32(2);
                    result.PaymentSum = reader.GetDecimal(3);
                    result.ContributionSum = reader.GetDecimal(4);
                    result.Contribution = reader.GetDecimal(5);
                }
            }
            return result;
        }

        public List<int> GetYearsInOperativeTab()
        {
            List<int> result = new List<int>();
            using (SQLiteCommand command = new SQLiteCommand(selectActualYearsCmd, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL years are skipped rather than added as a value.
                        if (!reader.IsDBNull(0))
                        {
                            result.Add(reader.GetInt16(0));
                        }
                    }
                }
            }
            return result;
        }

        public List<decimal> GetTariffsInOperativeTab()
        {
            List<decimal> result = new List<decimal>();
            using (SQLiteCommand command = new SQLiteCommand(selectActualTariffsCmd, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            result.Add(reader.GetDecimal(0));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors GetYearsInOperativeTab but takes rows that already have a PU6PackId.
        /// </summary>
        public List<int> GetYearsInArchieveTab()
        {
            List<int> result = new List<int>();
            const string select = "select distinct year from tblPU6 where PU6PackId is not null";
            using (SQLiteCommand command = new SQLiteCommand(select, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            result.Add(reader.GetInt16(0));
                        }
                    }
                }
            }
            return result;
        }
        #endregion
    }
}
