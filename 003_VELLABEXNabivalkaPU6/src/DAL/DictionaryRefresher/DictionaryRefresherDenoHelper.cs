/*
 * Rescales every stored money amount in an SQLite database down by a factor of 10000, then
 * rebuilds document and pack totals from the rescaled rows, all inside one transaction.
 * PerformDeno runs the steps in a fixed order: contribution rows, document rows, pack rows and
 * average salaries are rescaled, and then FixDenoTotals overwrites document and pack sums with
 * aggregates of the already rescaled rows. Loaders read whole tables into small row objects and
 * turn SQL NULL into decimal.MinValue. Persist methods turn decimal.MinValue back into NULL when
 * they write. Any exception rolls the transaction back, so no partial conversion is kept.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;

namespace VELLABEX.Nabivalka.PU6.DAL.DictionaryRefresher
{
    /// <summary>
    /// Класс, содержащий алгоритм деноминации выплатных документов.
    /// </summary>
    public class DictionaryRefresherDenoHelper
    {
        /// <summary>
        /// The connection must already be open. Nothing here marks a database as converted, so a
        /// second call on the same database divides the already converted amounts by 10000 again.
        /// </summary>
        public void PerformDeno(SQLiteConnection targetConn)
        {
            // Every load and update below is bound to this transaction, so each step reads the
            // values written by the steps before it.
            using (var tx = targetConn.BeginTransaction())
            {
                try
                {
                    // Contributions go first because FixDenoTotals later sums their rescaled
                    // PaymentSum and ContributionSum into the documents.
                    DenominatePU6Contribs(targetConn, tx);
                    DenominatePU6Forms(targetConn, tx);
                    DenominatePU6Packs(targetConn, tx);
                    DenominateAvgSalaries(targetConn, tx);
                    // This must run last: it reads the rescaled contribution and document rows.
                    // Documents without contribution rows and packs without documents are not
                    // touched here and keep their plainly rescaled values.
                    FixDenoTotals(targetConn, tx);
                    tx.Commit();
                }
                catch (System.Exception)
                {
                    // After the rollback the original exception is rethrown, so the caller sees
                    // the failure.
                    tx.Rollback();
                    throw;
                }
            }
        }

        #region private principal methods

        /// <summary>
        /// Сперва суммы взносов группируем по документам и сохраняем итоги в строки документов.
        /// Затем документы группируем по пачкам, исключая документы без пачки (long.MinValue).
        /// Суммы по каждой группе сохраняем в БД в строку соответствующей пачки документов.
        /// </summary>
        private void FixDenoTotals(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // The values are substituted with string.Format. Numbers are formatted with the
            // invariant culture so the SQL always gets a dot as the decimal separator.
            var pu6packUpdateCmdStr = "Update tblPU6 set PaymentSum={0}, ContributionSum={1} where pu6Id={2}";
            var packUpdateCmdStr = "Update tblPU6Pack set PaymentSum = {0}, ContributionSum = {1}, Contribution = {2} where pu6PackId = {3}";
            //делаем агрегаты для ПУ6
            var pu6ContribList = LoadPU6ContribsFromDB(conn, tx);
            // Contribution rows are grouped by their document id, giving one total per document.
            var groupPu6ContribList = pu6ContribList.GroupBy(с => с.PU6Id);
            foreach (var group in groupPu6ContribList)
            {
                var pu6Id = group.Key;
                // A NULL is kept only when every row in the group is NULL. Otherwise the NULLs are
                // skipped: 1.50, NULL and 2.25 give 3.75.
                var totalSum = group.Any(elt => elt.PaymentSum != decimal.MinValue) ? group.Where(elt => elt.PaymentSum != decimal.MinValue).Sum(elt => elt.PaymentSum) : decimal.MinValue;
                var totalContribSum = group.Any(elt => elt.ContributionSum != decimal.MinValue) ? group.Where(elt => elt.ContributionSum != decimal.MinValue).Sum(elt => elt.ContributionSum) : decimal.MinValue;
                // Only PaymentSum and ContributionSum of the document are replaced. Its
                // Contribution column keeps the value written by DenominatePU6Forms.
                using (var cmd = new SQLiteCommand(string.Format(pu6packUpdateCmdStr, totalSum == decimal.MinValue ? "NULL" : totalSum.ToString(CultureInfo.InvariantCulture), totalContribSum == decimal.MinValue ? "NULL" : totalContribSum.ToString(CultureInfo.InvariantCulture), pu6Id), conn, tx))
                {
                    cmd.ExecuteNonQuery();
                }
            }
            //делаем агрегаты для пачек ПУ6 из этих значений по группировке ПУ6
            var pu6FormsList = LoadPU6FormsFromDB(conn, tx);
            // Documents whose pack id was NULL were loaded as long.MinValue and are left out of
            // every pack total.
            var formsWithAffiliatedPackList = pu6FormsList.Where(elt => elt.PU6PackId != long.MinValue);
            var groupPu6FormsList = formsWithAffiliatedPackList.GroupBy(f => f.PU6PackId);
            foreach (var group in groupPu6FormsList)
            {
                var packId = group.Key;
                // Mapping NULL to zero inside the sum gives the same result as filtering the NULLs
                // out, as the next two lines do.
                var totalSum = group.Any(elt => elt.PaymentSum != decimal.MinValue) ? group.Sum(elt => elt.PaymentSum == decimal.MinValue ? decimal.Zero : elt.PaymentSum) : decimal.MinValue;
                var totalContribSum = group.Any(elt => elt.ContributionSum != decimal.MinValue) ? group.Where(elt => elt.ContributionSum != decimal.MinValue).Sum(elt => elt.ContributionSum) : decimal.MinValue;
                var totalContribution = group.Any(elt => elt.Contribution != decimal.MinValue) ? group.Where(elt => elt.Contribution != decimal.MinValue).Sum(elt => elt.Contribution) : decimal.MinValue;
                // Only packs that have at least one document are updated. ContributionSum and
                // Contribution are both replaced here, unlike the document update above.
                using (var cmd = new SQLiteCommand(string.Format(packUpdateCmdStr, totalSum == decimal.MinValue ? "NULL" : totalSum.ToString(CultureInfo.InvariantCulture), totalContribSum == decimal.MinValue ? "NULL" : totalContribSum.ToString(CultureInfo.InvariantCulture), totalContribution == decimal.MinValue ? "NULL" : totalContribution.ToString(CultureInfo.InvariantCulture), packId), conn, tx))
                {
                    cmd.ExecuteNonQuery();
                }
            }
        }

        private void DenominateAvgSalaries(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var avgSalaryList = LoadAverageSalaryFromDB(conn, tx);
            foreach (var avgSalary in avgSalaryList)
            {
                // A NULL value comes back from DivideBy10000 as decimal.MinValue, and such rows
                // are skipped, so they stay NULL in the table.
                avgSalary.Value = DivideBy10000(avgSalary.Value);
                if (avgSalary.Value == decimal.MinValue)
                    continue;
                PersistTblAvgSalaryChangesToDb(conn, tx, avgSalary);
            }
        }

        private void DenominatePU6Contribs(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var pu6ContribList = LoadPU6ContribsFromDB(conn, tx);
            foreach (var contrib in pu6ContribList)
            {
                // The tariff is stored as a percentage: 22 becomes 0.22.
                var tariffInNewReal = contrib.Tariff / 100M;
                // PaymentSum is rescaled before the check, so the condition below sees the new
                // amount.
                contrib.PaymentSum = DivideBy10000(contrib.PaymentSum);
                // This branch takes a NULL or zero tariff, and a payment that is zero, negative or
                // NULL (decimal.MinValue is also <= 0). Here the stored contribution is just
                // rescaled on its own and not recomputed.
                if (contrib.Tariff == decimal.MinValue || contrib.Tariff == 0M || contrib.PaymentSum <= 0M)
                {
                    contrib.ContributionSum = DivideBy10000(contrib.ContributionSum);
                    PersistTblPU6ContributionChangesToDb(conn, tx, contrib);
                    continue;
                }
                // In the other branch the contribution is recomputed from the rescaled payment.
                // For a payment of 1234500 and a tariff of 22: 123.45 × 0.22 = 27.159, rounded to
                // 27.16.
                var tentativeTotal = tariffInNewReal * contrib.PaymentSum;
                if (tentativeTotal >= 0.01M)
                {
                    contrib.ContributionSum = Math.Round(tentativeTotal, 2, MidpointRounding.AwayFromZero);
                }
                else
                {
                    // When the product is below one kopeck, the contribution is raised to 0.01 and
                    // the payment is derived back from it. For a payment of 0.03 and a tariff of
                    // 22, the product is 0.0066, so the contribution becomes 0.01 and the payment
                    // becomes 0.01 / 0.22 = 0.04545…, rounded to 0.05.
                    contrib.ContributionSum = 0.01M;
                    contrib.PaymentSum = Math.Round(contrib.ContributionSum / tariffInNewReal, 2, MidpointRounding.AwayFromZero);
                }
                PersistTblPU6ContributionChangesToDb(conn, tx, contrib);
            }
        }

        private void DenominatePU6Forms(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var pu6FormsList = LoadPU6FormsFromDB(conn, tx);
            foreach (var pu6 in pu6FormsList)
            {
                // The three sums are rescaled independently. No consistency between them is
                // enforced at this step.
                pu6.PaymentSum = DivideBy10000(pu6.PaymentSum);
                pu6.ContributionSum = DivideBy10000(pu6.ContributionSum);
                pu6.Contribution = DivideBy10000(pu6.Contribution);
                PersistTblPU6ChangesToDb(conn, tx, pu6);
            }
        }

        private void DenominatePU6Packs(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var pu6packList = LoadPU6PacksFromDB(conn, tx);
            foreach (var pack in pu6packList)
            {
                pack.PaymentSum = DivideBy10000(pack.PaymentSum);
                pack.ContributionSum = DivideBy10000(pack.ContributionSum);
                pack.Contribution = DivideBy10000(pack.Contribution);
                PersistTblPU6PackChangesToDb(conn, tx, pack);
            }
        }

        #endregion

        #region private utils

        #region I/0 db methods

        /// <summary>
        /// The loaders take every row of their table with no filter. Nullable money columns go
        /// through ParseDbDecimal.
        /// </summary>
        private List<DenoPU6Contrib> LoadPU6ContribsFromDB(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var cmdStr = "Select PU6CID, PU6Id, PaymentSum, ContributionSum, Tariff from TBLPU6Contribution";
            var res = new List<DenoPU6Contrib>();
            using (var cmd = new SQLiteCommand(cmdStr, conn, tx))
            {
                cmd.CommandType = CommandType.Text;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        res.Add(new DenoPU6Contrib()
                        {
                            Id = reader.GetInt64(reader.GetOrdinal("pu6cId")),
                            PU6Id = reader.GetInt64(reader.GetOrdinal("pu6id")),
                            PaymentSum = ParseDbDecimal(reader, "PaymentSum"),
                            ContributionSum = ParseDbDecimal(reader, "ContributionSum"),
                            Tariff = ParseDbDecimal(reader, "Tariff")
                        });
                    }
                }
            }

            return res;
        }

        private List<DenoPU6> LoadPU6FormsFromDB(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var cmdStr = "select pu6id, pu6PackId, PaymentSum, ContributionSum, Contribution from tblPU6";
            var res = new List<DenoPU6>();
            using (var cmd = new SQLiteCommand(cmdStr, conn, tx))
            {
                cmd.CommandType = CommandType.Text;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        res.Add(new DenoPU6()
                        {
                            Id = reader.GetInt64(reader.GetOrdinal("pu6Id")),
                            PU6PackId = reader.IsDBNull(reader.GetOrdinal("pu6PackId")) ? long.MinValue : reader.GetInt64(reader.GetOrdinal("pu6PackId")),
                            PaymentSum = ParseDbDecimal(reader, "PaymentSum"),
                            ContributionSum = ParseDbDecimal(reader, "ContributionSum"),
                            Contribution = ParseDbDecimal(reader, "Contribution")
                        });
                    }
                }
            }

            return res;
        }

        private List<DenoPU6Pack> LoadPU6PacksFromDB(SQLiteConnection conn, SQLiteTransaction tx)
        {
            var cmdStr = "select pu6PackId, PaymentSum, ContributionSum, Contribution from tblPU6Pack";
            var res = new List<DenoPU6Pack>();
            using (var cmd = new SQLiteCommand(cmdStr, conn, tx))
            {
                cmd.CommandType = CommandType.Text;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        res.Add(new DenoPU6Pack()
                        {
                            Id = reader.GetInt64(reader.GetOrdinal("pu6PackId")),
                            PaymentSum = ParseDbDecimal(reader, "PaymentSum"),
                            ContributionSum = ParseDbDecimal(reader, "ContributionSum"),
                            Contribution = ParseDbDecimal(reader, "Contribution")
                        });
                    }
                }
            }

            return res;
        }

        private List<DenoAvgSalary> LoadAverageSalaryFromDB(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // Average salary rows have no id column. They are later addressed by Year and Month.
            var cmdStr = "Select Year, Month, Value from tblAverageSalary";
            var res = new List<DenoAvgSalary>();
            using (var cmd = new SQLiteCommand(cmdStr, conn, tx))
            {
                cmd.CommandType = CommandType.Text;
                using (var reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        res.Add(new DenoAvgSalary()
                        {
                            Year = reader.GetInt32(reader.GetOrdinal("Year")),
                            Month = reader.GetInt32(reader.GetOrdinal("Month")),
                            Value = ParseDbDecimal(reader, "Value")
                        });
                    }
                }
            }

            return res;
        }

        private void PersistTblPU6ContributionChangesToDb(SQLiteConnection conn, SQLiteTransaction tx, DenoPU6Contrib contr)
        {
            var cmdStr = "Update TBLPU6Contribution set PaymentSum={0}, ContributionSum={1} where PU6CID={2}";
            // decimal.MinValue is written as SQL NULL, which reverses the mapping done by
            // ParseDbDecimal.
            using (var cmd = new SQLiteCommand(string.Format(cmdStr, contr.PaymentSum == decimal.MinValue ? "NULL" : contr.PaymentSum.ToString(CultureInfo.InvariantCulture), contr.ContributionSum == decimal.MinValue ? "NULL" : contr.ContributionSum.ToString(CultureInfo.InvariantCulture), contr.Id), conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void PersistTblPU6ChangesToDb(SQLiteConnection conn, SQLiteTransaction tx, DenoPU6 pu6)
        {
            var cmdStr = "Update tblPU6 set PaymentSum={0}, ContributionSum={1}, Contribution={2} where pu6Id={3}";
            using (var cmd = new SQLiteCommand(string.Format(cmdStr, pu6.PaymentSum == decimal.MinValue ? "NULL" : pu6.PaymentSum.ToString(CultureInfo.InvariantCulture), pu6.ContributionSum == decimal.MinValue ? "NULL" : pu6.ContributionSum.ToString(CultureInfo.InvariantCulture), pu6.Contribution == decimal.MinValue ? "NULL" : pu6.Contribution.ToString(CultureInfo.InvariantCulture), pu6.Id), conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void PersistTblPU6PackChangesToDb(SQLiteConnection conn, SQLiteTransaction tx, DenoPU6Pack pack)
        {
            var cmdStr = "Update tblPU6Pack set PaymentSum={0}, ContributionSum={1}, Contribution={2} where pu6PackId={3}";
            using (var cmd = new SQLiteCommand(string.Format(cmdStr, pack.PaymentSum == decimal.MinValue ? "NULL" : pack.PaymentSum.ToString(CultureInfo.InvariantCulture), pack.ContributionSum == decimal.MinValue ? "NULL" : pack.ContributionSum.ToString(CultureInfo.InvariantCulture), pack.Contribution == decimal.MinValue ? "NULL" : pack.Contribution.ToString(CultureInfo.InvariantCulture), pack.Id), conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        private void PersistTblAvgSalaryChangesToDb(SQLiteConnection conn, SQLiteTransaction tx, DenoAvgSalary avgSalary)
        {
            // The update matches every row with the same Year and Month, so duplicate periods
            // would all receive this value.
            var cmdStr = "Update tblAverageSalary set Value={0} where Year={1} and Month={2}";
            using (var cmd = new SQLiteCommand(
                string.Format(cmdStr, avgSalary.Value == decimal.MinValue ? "NULL" : avgSalary.Value.ToString(CultureInfo.InvariantCulture), avgSalary.Year, avgSalary.Month), conn, tx))
            {
                cmd.ExecuteNonQuery();
            }
        }

        #endregion

        /// <summary>
        /// NULL is mapped to decimal.MinValue, which serves as the in-memory marker for a missing
        /// amount throughout this class.
        /// </summary>
        private decimal ParseDbDecimal(SQLiteDataReader reader, string columnName)
        {
            return reader.IsDBNull(reader.GetOrdinal(columnName)) ? decimal.MinValue : reader.GetDecimal(reader.GetOrdinal(columnName));
        }

        /// <summary>
        /// Divides by 10000 and rounds to two places, with midpoint values rounded away from zero.
        /// For example, 1234567 becomes 123.4567, which rounds to 123.46, and 50 becomes 0.005,
        /// which rounds to 0.01. Zero stays zero.
        /// </summary>
        private decimal DivideBy10000(decimal value)
        {
            // The NULL marker passes through unchanged. Dividing it would turn it into an ordinary
            // number and lose the NULL.
            if (value == decimal.MinValue)
                return value;
            var decnote = Math.Round(value / 10000, 2, MidpointRounding.AwayFromZero);
            // A non-zero amount is never rounded to zero: 49 gives 0.0049, which rounds to 0.00,
            // so 0.01 is used instead, and -49 gives -0.01.
            if (decnote == 0.0M && value != 0.0M)
            {
                // Если сумма не нулевая, но после округления обнулилась - ставим минимальную копейку нужного знака.
                if (value > decimal.Zero)
                {
                    decnote = 0.01M;
                }
                else
                {
                    decnote = -0.01M;
                }
            }
            return decnote;
        }


        #endregion
    }
}
