/*
 * Reads and writes packs in the SQLite table tblPU6Pack and maps each row onto PackDTO through one
 * fixed column order. Pack removal and saving also touch the pack's forms in tblPU6, which are
 * handled through PU6DB. Reads run their own commands on GetConnection() and turn SQL NULLs into
 * PackDTO null markers; writes turn those markers back into DBNull. Multi-step changes run inside
 * one SQLiteTransaction that is committed only after every step succeeds, and overloads taking
 * conn and tx let callers fold those steps into a larger transaction. FillPackWithInnerObjects
 * attaches the payer, ASUR payment figures and forms to a pack already read.
 */
namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    using VELLABEX.Domain.PU6.BLL;
    using VELLABEX.Domain.PU6.DAL;
    using VELLABEX.Domain.PU6.DTO;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Data.Common;
    using System.Data.SQLite;
    using System.Text;

    /// <summary>
    /// The SQL text lives in static strings. All three pack selects list the same 17 columns in the
    /// same order, PU6PACKID first and ASURPAIDMONTH3 last, because ParseReader reads them by
    /// ordinal 0 to 16. The insert and update statements bind one named parameter per column.
    /// </summary>
    public class PackDB : BaseDB, IPackDB
    {
        /// <summary>
        /// Общая SQL-инструкция для выборки пачек без фильтров.
        /// </summary>
        public static string selectCommand =
          "select PU6PACKID, PACKNUM, PAYERID, UNN, PAYERNAME, \r\n" +
            "            PU6TYPE, YEAR, QUARTER, PAYMENTSUM, CONTRIBUTIONSUM, CONTRIBUTION, PU6COUNT, \r\n" +
            "            CREATIONDATE, PAYEDYEAR, ASURPAIDMONTH1, ASURPAIDMONTH2, ASURPAIDMONTH3 from tblPU6Pack;";

        /// <summary>
        /// SQL-инструкция для выборки пачек по PK.
        /// </summary>
        public static string selectCommandByPackId =
          "select PU6PACKID, PACKNUM, PAYERID, UNN, PAYERNAME, \r\n" +
            "            PU6TYPE, YEAR, QUARTER, PAYMENTSUM, CONTRIBUTIONSUM, CONTRIBUTION, PU6COUNT, \r\n" +
            "            CREATIONDATE, PAYEDYEAR, ASURPAIDMONTH1, ASURPAIDMONTH2, ASURPAIDMONTH3 from tblPU6Pack where PU6PackId = @PU6PackId;";

        /// <summary>
        /// SQL-инструкция для выборки пачек по фильтру.
        /// </summary>
        public static string selectCommandByFilter =
          "select distinct p.PU6PACKID, p.PACKNUM, p.PAYERID, p.UNN, p.PAYERNAME, \r\n" +
            "            p.PU6TYPE, p.YEAR, p.QUARTER, p.PAYMENTSUM, \r\n" +
            "            p.CONTRIBUTIONSUM, p.CONTRIBUTION, p.PU6COUNT,  p.CREATIONDATE, p.PAYEDYEAR, p.ASURPAIDMONTH1, p.ASURPAIDMONTH2, p.ASURPAIDMONTH3 \r\n" +
            "            from tblPU6Pack as p left join tblPU6 as f on p.PU6PackId = f.PU6PackId where (1=1) ";

        /// <summary>
        /// SQL-инструкция для вставки новой пачки.
        /// </summary>
        public static string insertCommand =
          "insert into tblPU6Pack \r\n" +
            "            (PU6PACKID, PACKNUM, PAYERID, UNN, PAYERNAME, PU6TYPE, YEAR, QUARTER, PAYMENTSUM, \r\n" +
            "            CONTRIBUTIONSUM, CONTRIBUTION, PU6COUNT, CREATIONDATE, PAYEDYEAR, ASURPAIDMONTH1, ASURPAIDMONTH2, ASURPAIDMONTH3) \r\n" +
            "            values(@PU6PACKID, @PACKNUM, @PAYERID, @UNN, @PAYERNAME, @PU6TYPE, @YEAR, @QUARTER, @PAYMENTSUM, \r\n" +
            "            @CONTRIBUTIONSUM, @CONTRIBUTION, @PU6COUNT, @CREATIONDATE, @PAYEDYEAR, @ASURPAIDMONTH1, @ASURPAIDMONTH2, @ASURPAIDMONTH3);";

        /// <summary>
        /// SQL-инструкция для обновления существующей пачки.
        /// </summary>
        public static string updateCommand =
          "update tblPU6Pack set PACKNUM = @PACKNUM, PAYERID = @PAYERID, UNN = @UNN, PAYERNAME = @PAYERNAME,\r\n" +
            "            PU6TYPE = @PU6TYPE, YEAR = @Year, QUARTER = @Quarter, PAYMENTSUM = @PaymentSum, \r\n" +
            "            CONTRIBUTIONSUM = @ContributionSum, CONTRIBUTION = @Contribution, \r\n" +
            "            PU6COUNT = @PU6Count,  CREATIONDATE = @CREATIONDATE, PAYEDYEAR = @PAYEDYEAR, ASURPAIDMONTH1 = @ASURPAIDMONTH1,\r\n" +
            "            ASURPAIDMONTH2 = @ASURPAIDMONTH2, ASURPAIDMONTH3 = @ASURPAIDMONTH3 where PU6PackId = @PU6PackId;";

        /// <summary>
        /// SQL-инструкция для выборки следующего идентификатора пачки
        /// </summary>
        public static string getIncrementPU6PackId =
          "select max(PU6PackId) from tblPU6Pack;";

        /// <summary>
        /// SQL-инструкция для удаления существующей пачки.
        /// </summary>
        public static string deleteCommand =
          "delete from tblPU6Pack where PU6PackId = @PU6PackId;";

        /// <summary>
        /// SQL-инструкция для поиска пачки по заданному уникальному идентификатору.
        /// </summary>
        public static string isExistPackIdCommand =
          "select count(*) from tblPU6Pack where PU6PackId = @PU6PackId;";

        /// <summary>
        /// SQL-инструкция для поиска номера пачки.
        /// </summary>
        public static string isExistPackNumCommand =
          "select count(*) from tblPU6Pack where PackNum = @PackNum;";

        /// <summary>
        /// SQL-инструкция для выборки номеров пачек.
        /// </summary>
        public static string selectPackNums =
          "select PackNum from tblPU6Pack order by PackNum;";

        /// <summary>
        /// SQL-инструкция для выборки идентификаторов пачек.
        /// </summary>
        public static string selectPackIds =
          "select pu6PackId from tblPU6Pack";


        /// <summary>
        /// SQL-инструкция для выборки максимального номера пачки.
        /// </summary>
        public static string selectMaxPackNum =
          "select max(PackNum) from tblPU6Pack;";

        /// <summary>
        /// SQL-инструкция для выборки максимального идентификатора пачки.
        /// </summary>
        public static string selectMaxPU6PackId =
          "select max(PU6PackId) from tblPU6Pack;";

        /// <summary>
        /// SQL-инструкция для выборки количества пачек.
        /// </summary>
        public static string selectCountPack =
          "select count(*) from tblPU6Pack;";

        /// <summary>
        /// Возвращает пачку по заданному уникальному идентификатору.
        /// </summary>
        /// <param name="packId">Уникальный идентификатор пачки.</param>
        public PackDTO GetPack(long packId)
        {
            // Stays null when no row has the given id, so callers must check for null rather than
            // expect an exception.
            PackDTO pack = null;

            using (SQLiteCommand com = new SQLiteCommand(selectCommandByPackId, GetConnection()))
            {
                // The id is passed as an Int64 parameter instead of being concatenated into the
                // SQL text.
                com.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, packId));

                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    // The id is matched on equality, so at most the first row is read; a single if
                    // is enough.
                    if (reader.Read())
                    {
                        // The payer is fetched with the fixed argument int.MinValue rather than
                        // the row's PAYERID, and it is fetched only when a row was found.
                        VELLABEXPayerDTO payer = new PayerDB().GetPayer(int.MinValue);

                        pack = ParseReader(reader);
                        // ParseReader leaves Payer unset, so it is filled here after parsing.
                        pack.Payer = payer;
                    }
                }
            }
            return pack;
        }

        public int GetCountPack()
        {
            // Starts at 0, which is returned unchanged if the reader yields no row.
            int countPack = 0;
            using (SQLiteCommand com = new SQLiteCommand(selectCountPack, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // A NULL in the single result column becomes PackDTO's null marker for an
                        // int, not 0.
                        countPack = (reader.IsDBNull(0)) ? PackDTO.GetNullValue(countPack) : reader.GetInt32(0);
                    }
                }
            }
            return countPack;
        }

        /// <summary>
        /// Возвращает все пачки.
        /// </summary>
        public List<PackDTO> GetAllPacks()
        {
            // Returns an empty list, not null, when the table has no rows.
            List<PackDTO> packs = new List<PackDTO>();

            using (SQLiteCommand com = new SQLiteCommand(selectCommand, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    packs = new List<PackDTO>();
                    // One payer object is fetched before the loop and shared by every pack in the
                    // list, so changing it through one pack shows in all of them.
                    VELLABEXPayerDTO payer = new PayerDB().GetPayer(int.MinValue);

                    while (reader.Read())
                    {
                        // Each row is parsed independently; the SQL has no ORDER BY, so the list
                        // order is whatever SQLite returns.
                        PackDTO pack = ParseReader(reader);
                        pack.Payer = payer;
                        packs.Add(pack);
                    }
                }
            }
            return packs;
        }

        /// <summary>
        /// Возвращает пачки по фильтру.
        /// </summary>
        public List<PackDTO> GetPacksByFilter(
            int year,
            int quarter,
            PU6Type pu6Type,
            long packNum,
            string lastName,
            string ensuranceNum,
            string activityTypeCode,
            decimal tariff)
        {
            // The base text ends in "where (1=1)", so each filter below can be appended as " and
            // (...)" whatever its position. The left join onto tblPU6 yields one row per form, and
            // "distinct" folds those rows back into one per pack.
            StringBuilder sb = new StringBuilder(selectCommandByFilter);

            // Zero or negative arguments mean "no filter" for every numeric criterion. When a
            // criterion is active, ifnull(..., -1) on both sides makes a NULL column value match a
            // NULL parameter. For example, year 2020 keeps only packs whose Year is 2020.
            if (year > 0) { sb.Append(" and (ifnull(p.Year, -1) = ifnull(@Year, -1)) "); }
            if (quarter > 0) { sb.Append(" and (ifnull(p.Quarter, -1) = ifnull(@Quarter, -1)) "); }
            // Only this criterion compares against a string: the enum is stored as text, so the
            // parameter below goes through PU6TypeConverter.ToStr.
            if (pu6Type > 0) { sb.Append(" and (p.PU6Type = @PU6Type) "); }
            if (packNum > 0) { sb.Append(" and (ifnull(p.PackNum, -1) = ifnull(@PackNum, -1)) "); }
            // Both sides replace 'Ё' with 'Е', so a surname stored with either letter matches a
            // search typed with either. Because f comes from a left join, a pack without forms has
            // NULL in the f columns and drops out of the result whenever any form-level filter
            // (name, insurance number, activity code, tariff) is active.
            if (!String.IsNullOrEmpty(lastName)) { sb.Append(" and (REPLACE(f.LName,'Ё','Е') LIKE REPLACE(@LName,'Ё','Е')) "); }
            if (!String.IsNullOrEmpty(ensuranceNum)) { sb.Append(" and (f.EnsuranceNum LIKE @EnsuranceNum) "); }
            if (!String.IsNullOrEmpty(activityTypeCode)) { sb.Append(" and (f.ActivityTypeCode LIKE @ActivityTypeCode) "); }
            if (tariff > 0) { sb.Append(" and (f.Tariff = @Tariff) "); }

            // Returns an empty list, not null, when nothing matches.
            List<PackDTO> packs = new List<PackDTO>();

            using (SQLiteCommand cm = new SQLiteCommand(sb.ToString(), GetConnection()))
            {
                cm.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, year));
                cm.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32, quarter));
                // This parameter is bound only when its clause was appended, because ToStr is
                // applied only to a positive enum value.
                if (pu6Type > 0) { cm.Parameters.Add(CreateInputParameter("@PU6Type", DbType.String, PU6TypeConverter.ToStr(pu6Type))); }
                cm.Parameters.Add(CreateInputParameter("@PackNum", DbType.Int64, packNum));
                // A trailing "%" makes each LIKE a prefix match. For example, lastName "Иван"
                // becomes "Иван%" and also matches "Иванов".
                cm.Parameters.Add(CreateInputParameter("@LName", DbType.String, lastName + "%"));
                cm.Parameters.Add(CreateInputParameter("@EnsuranceNum", DbType.String, ensuranceNum + "%"));
                cm.Parameters.Add(CreateInputParameter("@ActivityTypeCode", DbType.String, activityTypeCode + "%"));
                cm.Parameters.Add(CreateInputParameter("@Tariff", DbType.Decimal, tariff));

                using (SQLiteDataReader reader = cm.ExecuteReader())
                {
                    packs = new List<PackDTO>();

                    while (reader.Read())
                    {
                        // Unlike GetPack and GetAllPacks, packs from this query get no Payer
                        // assigned.
                        PackDTO pack = ParseReader(reader);
                        packs.Add(pack);
                    }
                }
            }
            return packs;
        }

        /// <summary>
        /// Проверяет, есть ли уже пачка с таким номером (в базе один страхователь).
        /// </summary>
        /// <param name="payerId">Код страхователя</param>
        /// <param name="packNum">Номер пачки</param>
        public bool IsPackNumExists(int payerId, long packNum)
        {
            // Only packNum reaches the query, so a number already used under any payer id reports
            // true.
            return IsExistPack(packNum);
        }

        /// <summary>
        /// Удаляет указанную пачку.
        /// </summary>
        /// <param name="packId">Идентификатор пачки.</param>
        public bool RemovePack(long packId)
        {
            SQLiteConnection conn = GetConnection();
            // The transaction covers both the form deletions and the pack deletion in the
            // overload, so a failure part way leaves neither removed.
            SQLiteTransaction tx = conn.BeginTransaction();

            try
            {
                RemovePack(packId, conn, tx);
                tx.Commit();
            }
            catch (Exception e)
            {
                // Errors are logged and turned into a false result instead of being rethrown to
                // the caller.
                Log.Error(String.Format("Ошибка при удалении пачки! (packId = {0})", packId), e);
                tx.Rollback();
                // Rollback undoes any forms already deleted for this pack before the error.
                return false;
            }

            return true;
        }

        #region IPackDB Members

        /// <summary>
        /// Удаляет пачку.
        /// </summary>
        public void RemovePack(long packId, SQLiteConnection conn, SQLiteTransaction tx)
        {
            // Works inside the caller's transaction and does not commit; the caller decides
            // whether to commit or roll back.
            PU6DB puDB = new PU6DB();
            // The form ids are collected in full before any row is removed, so the deletes do not
            // run while the list is still being read.
            var pu6Ids = puDB.GetPU6Ids(packId, conn, tx);

            foreach (long id in pu6Ids)
            {
                // Forms are deleted before their pack, so no tblPU6 row is left pointing at a
                // PU6PackId that no longer exists.
                puDB.Remove(id, conn, tx);
            }

            using (SQLiteCommand com = new SQLiteCommand(deleteCommand, conn, tx))
            {
                com.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, packId));
                // Deleting an id that does not exist affects no rows and raises no error.
                com.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Removes every pack and its forms as one unit: either all are gone after commit, or a
        /// rollback restores everything.
        /// </summary>
        public void RemoveAllPacks()
        {
            SQLiteConnection conn = GetConnection();
            SQLiteTransaction tx = conn.BeginTransaction();

            try
            {
                RemoveAllPacks(conn, tx);
                tx.Commit();
            }
            catch (Exception)
            {
                tx.Rollback();
                // Unlike RemovePack, this rethrows the error after rollback, so callers see the
                // failure.
                throw;
            }
        }

        public void RemoveAllPacks(SQLiteConnection conn, SQLiteTransaction tx)
        {
            // The full id list is built first and its reader is closed before any delete starts.
            // This list is read through GetConnection(), not through the conn and tx passed in.
            List<long> packIds = GetAllPackIds();

            foreach (long packId in packIds)
            {
                // Each pack is removed through the same conn and tx, so all deletions share the
                // caller's transaction.
                RemovePack(packId, conn, tx);
            }
        }

        /// <summary>
        /// Выбирает все идентификаторы пачек
        /// </summary>
        public List<long> GetAllPackIds()
        {
            // Always set inside the reader block, so an empty table returns an empty list.
            List<long> packIds;            

            using (SQLiteCommand com = new SQLiteCommand(selectPackIds, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    packIds = new List<long>();

                    while (reader.Read())
                    {
                        // Ids are read as Int64, matching how PU6PackId is bound elsewhere.
                        long packId = reader.GetInt64(0);
                        packIds.Add(packId);
                        
                    }
                }
            }
            return packIds;
        }

        /// <summary>
        /// Выбирает все номера пачек.
        /// </summary>
        public List<long> GetAllPackNums()
        {
            List<long> packNums;

            // The SQL sorts by PackNum, so the list comes back in ascending order.
            using (SQLiteCommand com = new SQLiteCommand(selectPackNums, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    packNums = new List<long>();

                    while (reader.Read())
                    {
                        // The column is read as a decimal and cast to long, which drops any
                        // fractional part; for example, 12.0 becomes 12.
                        long packNum = (long)reader.GetDecimal(0);
                        packNums.Add(packNum);
                    }
                }
            }

            return packNums;
        }

        /// <summary>
        /// Выбирает максимальный номер пачки.
        /// </summary>
        public long GetMaxPackNum()
        {
            // An aggregate query returns exactly one row, so the loop below runs once.
            long packNum = 0;

            using (SQLiteCommand com = new SQLiteCommand(selectMaxPackNum, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // max() over an empty table gives NULL, which becomes 0 here; so 0 means
                        // "no packs yet".
                        packNum = reader.IsDBNull(0) ? 0 : (long)reader.GetDecimal(0);
                    }
                }
            }

            return packNum;
        }

        /// <summary>
        /// Выбирает максимальный идентификатор пачки.
        /// </summary>
        public long GetMaxPU6PackId()
        {
            // Defaults to 0, matching the result for an empty table.
            long pu6PackId = 0;

            using (SQLiteCommand com = new SQLiteCommand(selectMaxPU6PackId, GetConnection()))
            {
                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // NULL from max() on an empty table becomes 0; otherwise the highest
                        // stored id is returned.
                        pu6PackId = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);
                    }
                }
            }

            return pu6PackId;
        }

        /// <summary>
        /// Проверяет существует ли пачка с заданным номером.
        /// </summary>
        public bool IsExistPack(long packNum)
        {
            bool isExist = false;

            // Matches by pack number, not by PU6PackId.
            using (SQLiteCommand com = new SQLiteCommand(isExistPackNumCommand, GetConnection()))
            {
                com.Parameters.Add(CreateInputParameter("@PackNum", DbType.Int64, packNum));

                using (SQLiteDataReader reader = com.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        int count = reader.GetInt32(0);
                        // count(*) yields a single row, so isExist reflects that one count: true
                        // for any count of 1 or more.
                        if (count > 0)
                        {
                            isExist = true;
                        }
                        else
                        {
                            isExist = false;
                        }
                    }
                }
            }

            return isExist;
        }

        /// <summary>
        /// Runs inside the caller's transaction. Each field that holds PackDTO's null marker is
        /// written as NULL, so values read through ParseReader are written back with the same
        /// NULLs.
        /// </summary>
        private static void Insert(PackDTO pack, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (SQLiteCommand com = new SQLiteCommand(insertCommand, conn, tx))
            {
                // The id is inserted explicitly from the DTO, so the caller must assign PU6PackId
                // before calling.
                com.Parameters.Add(CreateInputParameter("@PU6PACKID", DbType.Int64, (PackDTO.IsNullValue(pack.PU6PackId)) ? DBNull.Value : (object)pack.PU6PackId));
                com.Parameters.Add(CreateInputParameter("@PACKNUM", DbType.Int64, (PackDTO.IsNullValue(pack.PackNum)) ? DBNull.Value : (object)pack.PackNum));
                com.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, (PackDTO.IsNullValue(pack.PayerId)) ? DBNull.Value : (object)pack.PayerId));
                com.Parameters.Add(CreateInputParameter("@UNN", DbType.String, (!PackDTO.IsNullValue(pack.UNN)) ? (object)pack.UNN : DBNull.Value));
                com.Parameters.Add(CreateInputParameter("@PAYERNAME", DbType.String, (!PackDTO.IsNullValue(pack.PayerName)) ? (object)pack.PayerName : DBNull.Value));
                // An enum value of 0 is stored as NULL, the same case ParseReader turns back into
                // (PU6Type)0.
                com.Parameters.Add(CreateInputParameter("@PU6TYPE", DbType.String, (pack.PU6Type != 0) ? (object)PU6TypeConverter.ToStr(pack.PU6Type) : DBNull.Value));
                com.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, (PackDTO.IsNullValue(pack.Year)) ? DBNull.Value : (object)pack.Year));
                com.Parameters.Add(CreateInputParameter("@QUARTER", DbType.Int32, (PackDTO.IsNullValue(pack.Quarter)) ? DBNull.Value : (object)pack.Quarter));
                com.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Decimal, (PackDTO.IsNullValue(pack.PaymentSum)) ? DBNull.Value : (object)pack.PaymentSum));
                com.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Decimal, (PackDTO.IsNullValue(pack.ContributionSum)) ? DBNull.Value : (object)pack.ContributionSum));
                com.Parameters.Add(CreateInputParameter("@CONTRIBUTION", DbType.Decimal, (PackDTO.IsNullValue(pack.Contribution)) ? DBNull.Value : (object)pack.Contribution));
                com.Parameters.Add(CreateInputParameter("@PU6COUNT", DbType.Int32, (PackDTO.IsNullValue(pack.PU6Count)) ? DBNull.Value : (object)pack.PU6Count));
                com.Parameters.Add(CreateInputParameter("@CREATIONDATE", DbType.DateTime, (PackDTO.IsNullValue(pack.CreationDate)) ? DBNull.Value : (object)pack.CreationDate));
                com.Parameters.Add(CreateInputParameter("@PAYEDYEAR", DbType.Decimal, (PackDTO.IsNullValue(pack.PayedYear)) ? DBNull.Value : (object)pack.PayedYear));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH1", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth1)) ? DBNull.Value : (object)pack.ASURPaidMonth1));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH2", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth2)) ? DBNull.Value : (object)pack.ASURPaidMonth2));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH3", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth3)) ? DBNull.Value : (object)pack.ASURPaidMonth3));
                
                // A constraint failure throws here and is left to the caller's rollback handling.
                com.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Binds the same set of values as Insert and targets the row whose PU6PackId matches the
        /// DTO's id. A missing id updates nothing and raises no error.
        /// </summary>
        private static void Update(PackDTO pack, SQLiteConnection conn, SQLiteTransaction tx)
        {
            using (SQLiteCommand com = new SQLiteCommand(updateCommand, conn, tx))
            {
                // Matches @PU6PackId in the where clause of updateCommand.
                com.Parameters.Add(CreateInputParameter("@PU6PACKID", DbType.Int64, (PackDTO.IsNullValue(pack.PU6PackId)) ? DBNull.Value : (object)pack.PU6PackId));
                com.Parameters.Add(CreateInputParameter("@PACKNUM", DbType.Int64, (PackDTO.IsNullValue(pack.PackNum)) ? DBNull.Value : (object)pack.PackNum));
                com.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, (PackDTO.IsNullValue(pack.PayerId)) ? DBNull.Value : (object)pack.PayerId));
                com.Parameters.Add(CreateInputParameter("@UNN", DbType.String, (!PackDTO.IsNullValue(pack.UNN)) ? (object)pack.UNN : DBNull.Value));
                com.Parameters.Add(CreateInputParameter("@PAYERNAME", DbType.String, (!PackDTO.IsNullValue(pack.PayerName)) ? (object)pack.PayerName : DBNull.Value));
                // An enum value of 0 is written as NULL, the same mapping Insert uses.
                com.Parameters.Add(CreateInputParameter("@PU6TYPE", DbType.String, (pack.PU6Type != 0) ? (object)PU6TypeConverter.ToStr(pack.PU6Type) : DBNull.Value));
                com.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, (PackDTO.IsNullValue(pack.Year)) ? DBNull.Value : (object)pack.Year));
                com.Parameters.Add(CreateInputParameter("@QUARTER", DbType.Int32, (PackDTO.IsNullValue(pack.Quarter)) ? DBNull.Value : (object)pack.Quarter));
                // The three sums are declared with the Int32 type here, unlike the Decimal type
                // Insert uses for the same columns.
                com.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Int32, (PackDTO.IsNullValue(pack.PaymentSum)) ? DBNull.Value : (object)pack.PaymentSum));
                com.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Int32, (PackDTO.IsNullValue(pack.ContributionSum)) ? DBNull.Value : (object)pack.ContributionSum));
                com.Parameters.Add(CreateInputParameter("@CONTRIBUTION", DbType.Int32, (PackDTO.IsNullValue(pack.Contribution)) ? DBNull.Value : (object)pack.Contribution));
                com.Parameters.Add(CreateInputParameter("@PU6COUNT", DbType.Int32, (PackDTO.IsNullValue(pack.PU6Count)) ? DBNull.Value : (object)pack.PU6Count));
                // Unchanged fields are rewritten with their current DTO values, because the
                // statement sets every column.
                com.Parameters.Add(CreateInputParameter("@CREATIONDATE", DbType.DateTime, (PackDTO.IsNullValue(pack.CreationDate)) ? DBNull.Value : (object)pack.CreationDate));
                com.Parameters.Add(CreateInputParameter("@PAYEDYEAR", DbType.Decimal, (PackDTO.IsNullValue(pack.PayedYear)) ? DBNull.Value : (object)pack.PayedYear));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH1", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth1)) ? DBNull.Value : (object)pack.ASURPaidMonth1));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH2", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth2)) ? DBNull.Value : (object)pack.ASURPaidMonth2));
                com.Parameters.Add(CreateInputParameter("@ASURPAIDMONTH3", DbType.Decimal, (PackDTO.IsNullValue(pack.ASURPaidMonth3)) ? DBNull.Value : (object)pack.ASURPaidMonth3));

                com.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Reads the current row by column ordinal, so it works only with selects that list the 17
        /// columns in the shared order. Every NULL becomes the matching PackDTO null marker; Payer
        /// and PU6Forms are not filled here.
        /// </summary>
        private static PackDTO ParseReader(SQLiteDataReader reader)
        {
            PackDTO pack = new PackDTO();

            pack.PU6PackId = (reader.IsDBNull(0)) ? PackDTO.GetNullValue(pack.PU6PackId) : reader.GetInt64(0);
            // PackNum is read as a decimal and cast to long, the same conversion used in
            // GetAllPackNums and GetMaxPackNum.
            pack.PackNum = (reader.IsDBNull(1)) ? PackDTO.GetNullValue(pack.PackNum) : (long)reader.GetDecimal(1);
            pack.PayerId = (reader.IsDBNull(2)) ? PackDTO.GetNullValue(pack.PayerId) : reader.GetInt32(2);
            pack.UNN = (reader.IsDBNull(3)) ? PackDTO.GetNullValue(pack.UNN) : reader.GetString(3);
            pack.PayerName = (reader.IsDBNull(4)) ? PackDTO.GetNullValue(pack.PayerName) : reader.GetString(4);
            // A NULL type becomes enum value 0; stored text goes through
            // PU6TypeConverter.ToPU6Type.
            pack.PU6Type = (reader.IsDBNull(5)) ? (PU6Type)0 : PU6TypeConverter.ToPU6Type(reader.GetString(5));
            // Year and Quarter are read as 16-bit integers and widened on assignment.
            pack.Year = (reader.IsDBNull(6)) ? PackDTO.GetNullValue(pack.Year) : reader.GetInt16(6);
            pack.Quarter = (reader.IsDBNull(7)) ? PackDTO.GetNullValue(pack.Quarter) : reader.GetInt16(7);
            pack.PaymentSum = (reader.IsDBNull(8)) ? PackDTO.GetNullValue(pack.PaymentSum) : reader.GetDecimal(8);
            pack.ContributionSum = (reader.IsDBNull(9)) ? PackDTO.GetNullValue(pack.ContributionSum) : reader.GetDecimal(9);
            pack.Contribution = (reader.IsDBNull(10)) ? PackDTO.GetNullValue(pack.Contribution) : reader.GetDecimal(10);
            pack.PU6Count = (reader.IsDBNull(11)) ? PackDTO.GetNullValue(pack.PU6Count) : reader.GetInt32(11);
            // The date is read with GetDateTime, so the stored value must be in a form the SQLite
            // provider can parse as a date.
            pack.CreationDate = (reader.IsDBNull(12)) ? PackDTO.GetNullValue(pack.CreationDate) : reader.GetDateTime(12);
            pack.PayedYear = (reader.IsDBNull(13)) ? PackDTO.GetNullValue(pack.PayedYear) : reader.GetDecimal(13);
            pack.ASURPaidMonth1 = (reader.IsDBNull(14)) ? PackDTO.GetNullValue(pack.ASURPaidMonth1) : reader.GetDecimal(14);
            pack.ASURPaidMonth2 = (reader.IsDBNull(15)) ? PackDTO.GetNullValue(pack.ASURPaidMonth2) : reader.GetDecimal(15);
            pack.ASURPaidMonth3 = (reader.IsDBNull(16)) ? PackDTO.GetNullValue(pack.ASURPaidMonth3) : reader.GetDecimal(16);
            
            return pack;
        }

        /// <summary>
        /// Expects a pack already read with ParseReader: it uses PU6Type, Year, Quarter and
        /// PU6PackId from it. The pack is changed in place and nothing is saved.
        /// </summary>
        public void FillPackWithInnerObjects(PackDTO pack)
        {
            //Заполняем страхователя
            pack.Payer = new PayerDB().GetPayer(int.MinValue);

            //Для пачек исходных форм и форм назначения пенсии заполняем строку асура
            if (pack.PU6Type == PU6Type.Initial || pack.PU6Type == PU6Type.PensionAssignment)
            {
                // Only these two pack types get ASUR figures; for other types those fields keep
                // whatever the row held.
                FillAsurPaidData(pack);
            }

            //Заполняем формы пачки
            PU6DB pu6DB = new PU6DB();
            // Forms are loaded by the pack's id and replace any list the pack already had.
            pack.PU6Forms = pu6DB.GetPU6Forms(pack.PU6PackId);
            if (pack.PU6Forms.Count > 0)
            {
                foreach (PU6DTO pu6 in pack.PU6Forms)
                {
                    // The payer is set before FillPU6FormWithInnerObjects runs, so the form
                    // already has one.
                    pu6.Payer = pack.Payer; // для пачки страхователь уже заполнен, поэтому не запрашиваем лишний раз из БД
                    pu6DB.FillPU6FormWithInnerObjects(pu6);
                }
            }
        }

        /// <summary>
        /// decimal.MinValue marks a missing ASUR figure. The record for the pack's Year and Quarter
        /// is fetched only if at least one of the four figures is missing.
        /// </summary>
        private void FillAsurPaidData(PackDTO pack)
        {
            if (pack.PayedYear == decimal.MinValue ||
                pack.ASURPaidMonth1 == decimal.MinValue ||
                pack.ASURPaidMonth2 == decimal.MinValue ||
                pack.ASURPaidMonth3 == decimal.MinValue)
            {
                // One lookup serves all four fields. Year and Quarter come from the pack as
                // stored.
                ASURPaid asurPaid = new ASURPaidDB().GetASURPaidRecordByYearQuarter(pack.Year, pack.Quarter);

                // Only missing fields are replaced; stored ones are kept. For example, if
                // PayedYear is set and only Month2 is missing, Month2 alone comes from the record.
                pack.PayedYear = (pack.PayedYear == decimal.MinValue) ? asurPaid.PayedYear : pack.PayedYear;
                pack.ASURPaidMonth1 = (pack.ASURPaidMonth1 == decimal.MinValue) ? asurPaid.Month1 : pack.ASURPaidMonth1;
                pack.ASURPaidMonth2 = (pack.ASURPaidMonth2 == decimal.MinValue) ? asurPaid.Month2 : pack.ASURPaidMonth2;
                pack.ASURPaidMonth3 = (pack.ASURPaidMonth3 == decimal.MinValue) ? asurPaid.Month3 : pack.ASURPaidMonth3;
            }
        }

        #endregion

        #region IPackDB Members


        /// <summary>
        /// Saves a batch of new packs in one transaction: each pack row is inserted, then every
        /// form in its PU6Forms list is assigned to that pack and its payer. Any failure rolls back
        /// the whole batch.
        /// </summary>
        public void SavePacks(List<PackDTO> packs)
        {
            // One PU6DB instance serves all packs, and its calls share conn and tx with the
            // inserts.
            PU6DB pu6DB = new PU6DB();
            SQLiteConnection conn = GetConnection();

            using (SQLiteTransaction tx = conn.BeginTransaction())
            {
                try
                {
                    foreach (PackDTO pack in packs)
                    {
                        // The pack row is inserted before its forms are linked, so each form gets
                        // a pack id that already exists in the same transaction.
                        Insert(pack, conn, tx);

                        // PU6Forms is iterated directly, so it must not be null for any pack in
                        // the list.
                        foreach (PU6DTO pu6 in pack.PU6Forms)
                        {
                            pu6DB.SetPack(pu6.PU6Id, pack.PU6PackId, conn, tx);
                            // The form's payer is taken from pack.PayerId, so after saving, every
                            // form in the pack has its pack's payer.
                            pu6DB.SetPayer(pu6.PU6Id, pack.PayerId, conn, tx);
                        }
                    }

                    // Commit runs only once every pack and every form link in the batch has
                    // succeeded.
                    tx.Commit();
                }
                catch (Exception)
                {
                    tx.Rollback();
                    // The error is rethrown after rollback, so callers see the failure and none of
                    // the batch is saved.
                    throw;
                }
            }
        }

        #endregion
    }
}
