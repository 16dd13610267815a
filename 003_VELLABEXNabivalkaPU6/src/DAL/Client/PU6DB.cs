/*
 * Stores PU6 forms in the SQLite table tblPU6 and coordinates their child rows through
 * ActivityPeriodDB and ContributionDB. Save works inside one transaction: it counts rows with the
 * form's id to choose insert or update, numbers a new form as the largest id plus one, then
 * deletes and rewrites all of the form's activity periods and contributions. Readers map rows
 * through ParseReader, which relies on every full select string listing the same thirty columns in
 * the same order. GetPU6Form and FillPU6FormWithInnerObjects then attach the person, profession,
 * detail, periods and contributions from the other DB classes. Filter queries append conditions to
 * selectCommandByFilter, and BaseDTO sentinels become DBNull on write and turn back into sentinels
 * on read.
 */
using VELLABEX.Domain.Base.DAL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using VELLABEX.Domain.Base.BLL;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// Methods that take a connection and transaction (GetPU6Ids, the second Remove, SetPack and
    /// SetPayer) run inside the caller's transaction and never commit or roll back. The other
    /// methods get their own connection from GetConnection. Of these, only Save, the first Remove
    /// and GetPU6FormsWithContributionAndCharges open a transaction of their own.
    /// </summary>
    public class PU6DB : BaseDB, IPU6DBBase
    {
        /// <summary>
        /// This column list is shared with selectUnpackPU6Command, selectPU6ByPackCommand and
        /// selectCommandByFilter. ParseReader reads the columns by position 0 to 29, so adding,
        /// removing or reordering a column here has to be repeated in all four strings and in
        /// ParseReader.
        /// </summary>
        public static string selectCommandByPU6Id = "select PU6ID,PU6PACKID,PUPID,PU6TYPE, " +
            "    PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,YEAR, " +
            "    QUARTER,TARIFF,PAYMENTSUM,CONTRIBUTIONSUM,CONTRIBUTION,ACTIVITYPERIODCOUNT,CONTRIBUTIONCOUNT, " +
            "    FILLDATE, PHONE, ACTIVITYTYPECODE, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, " +
            "    COMPLEXDOCTORCODE, SPECIALMARK1, SPECIALMARK2, " +
            "    PROFESSIONCODE, PROFESSIONSUBCODE, IsOKRB, ByConclusion " +
            "    from tblPU6 where PU6Id = @pu6Id;";

        /// <summary>
        /// Unpacked forms are rows whose PU6PackId is NULL. SetPack with a real pack id moves a
        /// form out of this set.
        /// </summary>
        public static string selectUnpackPU6Command = "select PU6ID,PU6PACKID,PUPID,PU6TYPE, " +
            "    PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,YEAR, " +
            "    QUARTER,TARIFF,PAYMENTSUM,CONTRIBUTIONSUM,CONTRIBUTION,ACTIVITYPERIODCOUNT,CONTRIBUTIONCOUNT, " +
            "    FILLDATE, PHONE, ACTIVITYTYPECODE, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, " +
            "    COMPLEXDOCTORCODE, SPECIALMARK1, SPECIALMARK2, " +
            "    PROFESSIONCODE, PROFESSIONSUBCODE, IsOKRB, ByConclusion " +
            "    from tblPU6 where PU6PackId is null;";

        /// <summary>
        /// Returns only the form rows, without person, profession, activity periods or
        /// contributions. GetPU6Forms uses it for a plain list of one pack.
        /// </summary>
        public static string selectPU6ByPackCommand = "select PU6ID,PU6PACKID,PUPID,PU6TYPE, " +
            "    PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,YEAR, " +
            "    QUARTER,TARIFF,PAYMENTSUM,CONTRIBUTIONSUM,CONTRIBUTION,ACTIVITYPERIODCOUNT,CONTRIBUTIONCOUNT, " +
            "    FILLDATE, PHONE, ACTIVITYTYPECODE, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, " +
            "    COMPLEXDOCTORCODE, SPECIALMARK1, SPECIALMARK2, " +
            "    PROFESSIONCODE, PROFESSIONSUBCODE, IsOKRB, ByConclusion " +
            "    from tblPU6 where PU6PackId = @PU6PackId;";

        /// <summary>
        /// This id-only variant lets GetPU6FormsWithContributionAndCharges load each form of a pack
        /// in full through GetPU6Form.
        /// </summary>
        public static string selectPU6IdsByPackCommand = "select PU6ID " +
            "            from tblPU6 where PU6PackId = @PU6PackId;";

        /// <summary>
        /// The where (1=1) lets every filter method append its conditions as " and ..." without
        /// tracking which condition comes first. The string has no semicolon, so more text can
        /// follow; selectPrevPU6Command is built on it.
        /// </summary>
        public static string selectCommandByFilter = "select PU6ID,PU6PACKID,PUPID,PU6TYPE, " +
            "    PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,YEAR, " +
            "    QUARTER,TARIFF,PAYMENTSUM,CONTRIBUTIONSUM,CONTRIBUTION,ACTIVITYPERIODCOUNT,CONTRIBUTIONCOUNT, " +
            "    FILLDATE, PHONE, ACTIVITYTYPECODE, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, " +
            "    COMPLEXDOCTORCODE, SPECIALMARK1, SPECIALMARK2, " +
            "    PROFESSIONCODE, PROFESSIONSUBCODE, IsOKRB, ByConclusion " +
            "    from tblPU6 where (1=1) ";

        public static string updateCommand = "update tblPU6 set PU6PACKID = @PU6PACKID," +
            "    PUPID = @PUPID, PU6TYPE = @PU6TYPE, PAYERID = @PAYERID," +
            "    ENSURANCENUM = @ENSURANCENUM, LNAME = @LNAME, FNAME = @FNAME, MNAME = @MNAME, YEAR = @YEAR," +
            "    QUARTER = @QUARTER, TARIFF = @TARIFF, PAYMENTSUM = @PAYMENTSUM, CONTRIBUTIONSUM = @CONTRIBUTIONSUM," +
            "    CONTRIBUTION = @CONTRIBUTION, ACTIVITYPERIODCOUNT = @ACTIVITYPERIODCOUNT, CONTRIBUTIONCOUNT = @CONTRIBUTIONCOUNT," +
            "    FILLDATE = @FILLDATE, PHONE = @PHONE, ACTIVITYTYPECODE = @ACTIVITYTYPECODE, PPSPROFESSIONID = @PPSPROFESSIONID," +
            "    PROFESSIONID = @PROFESSIONID, PROFESSIONDETAILID = @PROFESSIONDETAILID," +
            "    COMPLEXDOCTORCODE = @COMPLEXDOCTORCODE, SPECIALMARK1 = @SPECIALMARK1, SPECIALMARK2 = @SPECIALMARK2, " +
            "    PROFESSIONCODE = @PROFESSIONCODE, PROFESSIONSUBCODE = @PROFESSIONSUBCODE, IsOKRB = @IsOKRB, byConclusion = @byConclusion " +
            "    where PU6Id = @pu6Id;";

        /// <summary>
        /// PU6ID is supplied explicitly rather than generated by the database. Save computes it as
        /// max(PU6Id) + 1 before it calls InsertPU6.
        /// </summary>
        public static string insertCommand = "insert into tblPU6 " +
            "    (PU6ID, PU6PACKID,PUPID,PU6TYPE,PAYERID,ENSURANCENUM,LNAME,FNAME,MNAME,YEAR, " +
            "    QUARTER,TARIFF,PAYMENTSUM,CONTRIBUTIONSUM,CONTRIBUTION,ACTIVITYPERIODCOUNT,CONTRIBUTIONCOUNT, " +
            "    FILLDATE, PHONE, ACTIVITYTYPECODE, PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID, " +
            "    COMPLEXDOCTORCODE, SPECIALMARK1, SPECIALMARK2, PROFESSIONCODE, PROFESSIONSUBCODE, IsOKRB, ByConclusion)" +
            "    values (@PU6ID, @PU6PACKID,@PUPID,@PU6TYPE,@PAYERID,@ENSURANCENUM,@LNAME,@FNAME,@MNAME,@YEAR, " +
            "    @QUARTER,@TARIFF,@PAYMENTSUM,@CONTRIBUTIONSUM,@CONTRIBUTION,@ACTIVITYPERIODCOUNT,@CONTRIBUTIONCOUNT, " +
            "    @FILLDATE, @PHONE, @ACTIVITYTYPECODE, @PPSPROFESSIONID, @PROFESSIONID, @PROFESSIONDETAILID, " +
            "    @COMPLEXDOCTORCODE, @SPECIALMARK1, @SPECIALMARK2, @PROFESSIONCODE, @PROFESSIONSUBCODE, @IsOKRB, @ByConclusion);";

        /// <summary>
        /// This deletes only the tblPU6 row. Both Remove overloads delete the matching
        /// contributions and activity periods separately, on the same connection and transaction.
        /// </summary>
        public static string deleteCommand = "delete from tblPU6 where pu6Id = @pu6Id;";

        /// <summary>
        /// Save treats a count above zero as an existing form to update and a count of zero as a
        /// new form to insert.
        /// </summary>
        public static string isExistPU6Command = "select count(*) from tblPU6 where pu6Id = @pu6Id;";

        /// <summary>
        /// Returns a single row whose value is NULL when tblPU6 is empty.
        /// </summary>
        public static string getMaxPU6IdCommand = "select max(PU6Id) from tblPU6;";

        /// <summary>
        /// There is no where clause, so packed and unpacked rows are both counted.
        /// GetPreviewSplinOnPacks turns each group into a PackDTO.
        /// </summary>
        public static string selectCountGroupByTypeYearQuarter = "select count(*), PU6Type, Year, Quarter from tblPU6 group by PU6Type, Year, Quarter;";

        /// <summary>
        /// Returns only the id, type, year and quarter of unpacked forms, ordered so that forms of
        /// the same type and period sit next to each other.
        /// </summary>
        public static string selectOrderByTypeYearQuarter = "select PU6ID, PU6TYPE, YEAR, QUARTER " +
            "            from tblPU6 where PU6PackId is null " +
            "            order by PU6Type, Year, Quarter;";

        /// <summary>
        /// SetPack runs this in the caller's transaction and reports success only when it changes
        /// exactly one row.
        /// </summary>
        public static string updateSetPackCommand = "update tblPU6 set PU6PackId = @PU6PackId where PU6Id = @PU6Id";

        /// <summary>
        /// This changes only the payer column of one form. SetPayer reports success only when
        /// exactly one row changes.
        /// </summary>
        public static string updateSetPayerCommand = "update tblPU6 set payerId = @payerId where PU6Id = @PU6Id";

        /// <summary>
        /// GetCountUnpackPU6Forms reads this single count.
        /// </summary>
        public static string selectCountUnpackPU6 = "select count(*) from tblPU6 where PU6PackId is null;";

        public static string selectCountOperativeFormWithPerson = "select count(*) from tblPU6 where PU6PackId is null " +
            "  and ensuranceNum = @EnsuranceNum " +
            "  and (ifnull(LName, '') = ifnull(@LName, '')) " +
            "  and substr(ifnull(FName, ''),1,1) = substr(ifnull(@FNameInitial, ''),1,1) " +
            "  and substr(ifnull(MName, ''),1,1) = substr(ifnull(@MNameInitial, ''),1,1) ";

        /// <summary>
        /// This is built from selectCommandByFilter when the type is initialized. It works only
        /// because that field is declared above: static initializers run in text order, so if this
        /// field moved above it, the concatenation would see null and the query would start at "
        /// and EnsuranceNum". The query picks the latest earlier period. For Year 2021 and Quarter
        /// 1, a row for 2020/4 qualifies but 2021/1 does not. Among several candidates, the highest
        /// year wins, then the highest quarter, then the highest PU6Id.
        /// </summary>
        public static string selectPrevPU6Command = selectCommandByFilter +
            " and EnsuranceNum = @EnsuranceNum and (Year < @Year or (Year = @Year and Quarter < @Quarter)) " +
            "    order by Year desc, Quarter desc, PU6Id desc limit 1;";

        /// <summary>
        /// UpdateFillDate runs this once for each id, each time with its own command.
        /// </summary>
        public static string updateFillDateCommand = "update tblPU6 set FillDate = @FillDate where PU6Id = @PU6Id";

        /// <summary>
        /// Inserts or updates the form and replaces all its children as one unit. On any exception
        /// the transaction is rolled back and the exception rethrown, so a failed child save leaves
        /// neither a new form nor deleted children behind. The same DTO comes back: on insert its
        /// PU6Id is overwritten, and every child's PU6Id is set to the form's id.
        /// </summary>
        public PU6DTO Save(PU6DTO pu6)
        {

            bool isInsert = true;

            SQLiteConnection conn = GetConnection();
            // Everything below shares this transaction: the existence check, the id lookup and the
            // child saves. The max-plus-one id and the rows written with it are therefore
            // committed or discarded together.
            SQLiteTransaction transaction = conn.BeginTransaction();

            try
            {
                using (SQLiteCommand isExistCommand = new SQLiteCommand(isExistPU6Command, conn, transaction))
                {
                    // The id is bound as it is, without the sentinel-to-NULL mapping used
                    // elsewhere, so a sentinel id finds no row and leads to an insert.
                    isExistCommand.Parameters.Add(CreateInputParameter("@pu6Id", DbType.Int64, pu6.PU6Id));
                    using (SQLiteDataReader reader = isExistCommand.ExecuteReader())
                    {
                        while (reader.Read())
                        {
                            int count = reader.GetInt32(0);
                            // count(*) returns exactly one row, so this assignment runs once and
                            // decides between insert and update.
                            isInsert = !(count > 0);
                        }
                    }
                }

                if (isInsert)
                {
                    //при добавлении
                    //получить максимальный PU6Id
                    long maxPU6Id = -1;
                    // On insert, any id the caller set is discarded. If the largest stored id is
                    // 10, a new DTO carrying an id not yet in the table, say 42, is stored as 11.
                    using (SQLiteCommand maxPU6IdCommand = new SQLiteCommand(getMaxPU6IdCommand, conn, transaction))
                    {
                        using (var reader = maxPU6IdCommand.ExecuteReader())
                        {
                            while (reader.Read())
                            {
                                // A NULL maximum from an empty table becomes 0, so the first form
                                // receives id 1. The initial -1 would remain only if no row were
                                // read.
                                maxPU6Id = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);
                            }
                        }
                    }
                    // присвоить следующий в pu6Id
                    pu6.PU6Id = maxPU6Id + 1;

                    // сохранить пу6
                    InsertPU6(pu6, conn, transaction);
                }
                else
                {
                    //обновить форму ПУ6
                    UpdatePU6(pu6, conn, transaction);
                }


                // Children are not merged. All existing activity periods and contributions of the
                // form are deleted, then the DTO's lists are written back, so any item missing
                // from a list is removed from the database.
                ActivityPeriodDB activityPeriodDB = new ActivityPeriodDB();
                ContributionDB contributionDB = new ContributionDB();
                //удалить периоды деятельности 
                //и начисления
                activityPeriodDB.DeleteActivityPeriods(pu6.PU6Id, conn, transaction);
                contributionDB.DeleteContributions(pu6.PU6Id, conn, transaction);

                // сохранить периоды деятельности
                if (pu6.ActivityPeriods != null)
                {
                    // Because of the deletes above, a null or empty list leaves the form with no
                    // activity periods.
                    foreach (var activityPeriod in pu6.ActivityPeriods)
                    {
                        // The parent id is stamped onto each child because a freshly inserted form
                        // receives its id only in this method.
                        activityPeriod.PU6Id = pu6.PU6Id;
                        activityPeriodDB.SaveActivityPeriod(activityPeriod, conn, transaction);
                    }
                }

                //сохранить начисления
                if (pu6.Contributions != null)
                {
                    // Same pattern as for activity periods: a null or empty list leaves the form
                    // with no contributions.
                    foreach (var contribution in pu6.Contributions)
                    {
                        contribution.PU6Id = pu6.PU6Id;
                        contributionDB.SaveContribution(contribution, conn, transaction);
                    }
                }

                // The commit is reached only after the form and every child have been written
                // without an exception.
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // Rollback undoes the insert or update together with the child deletes, and throw
                // rethrows the original exception to the caller.
                transaction.Rollback();
                throw;
            }

            // On insert, the caller's object now carries the newly assigned PU6Id.
            return pu6;
        }

        /// <summary>
        /// Последняя форма того же застрахованного лица за более ранний отчетный период
        /// </summary>
        public PU6DTO GetPrevPU6(PU6DTO pu6)
        {
            // Returns null when there is no earlier form for this insurance number. Because of
            // limit 1, the loop reads at most one row. Only the row's own columns are filled, not
            // the person, profession or children.
            PU6DTO result = null;
            using (SQLiteCommand command = new SQLiteCommand(selectPrevPU6Command, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@EnsuranceNum", DbType.String, pu6.EnsuranceNum));
                command.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, pu6.Year));
                command.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32, pu6.Quarter));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result = ParseReader(reader);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Loads one form with everything attached: the person found by insurance number, the
        /// profession, an optional profession detail, the activity periods and the contributions.
        /// Returns null when no row has this id, and in that case none of the other lookups run.
        /// </summary>
        public PU6DTO GetPU6Form(Int64 pu6Id)
        {
            PU6DTO result = null;

            SQLiteConnection conn = GetConnection();

            using (SQLiteCommand command = new SQLiteCommand(selectCommandByPU6Id, conn))
            {
                command.Parameters.Add(CreateInputParameter("@pu6Id", DbType.Int64, pu6Id));
                using (var reader = command.ExecuteReader())
                {
                    // If several rows came back, the last one read would be the result.
                    while (reader.Read())
                    {
                        result = ParseReader(reader);
                    }
                }
            }

            if (result != null)
            {
                PersonDB personDB = new PersonDB();
                ProfessionDB professionDB = new ProfessionDB();
                ProfessionDTO profession = null;

                result.Person = personDB.GetPersonByEnsuranceNumber(result.EnsuranceNum);

                // IsOKRB decides which id column identifies the profession: ProfessionId when the
                // flag is set, otherwise VELLABEXProfessionId (stored as PPSPROFESSIONID). The
                // flag is also passed along to GetProfession.
                if (result.IsOKRB)
                {
                    profession = professionDB.GetProfession(result.ProfessionId, result.IsOKRB);
                }
                else
                {
                    profession = professionDB.GetProfession(result.VELLABEXProfessionId, result.IsOKRB);
                }

                result.ProfessionDTO = profession;

                // The detail is loaded only when ProfessionDetailId is not the sentinel. Its code
                // is copied onto both the profession and the form. result.ProfessionDTO is
                // dereferenced here, so GetProfession must have returned an object.
                if (!BaseDTO.IsNullValue(result.ProfessionDetailId))
                {
                    ProfessionDetailDB professionDetailDB = new ProfessionDetailDB();
                    ProfessionDetailDTO professionDetail = professionDetailDB.GetProfessionDetailById(result.ProfessionDetailId);

                    result.ProfessionDTO.ProfessionDetail = professionDetail;
                    result.ProfessionDTO.ProfessionDetailCode = professionDetail.ProfessionDetailCode;
                    result.ProfessionDetailCode = professionDetail.ProfessionDetailCode;
                }

                // GetActivityPeriods takes the whole form rather than only its id.
                ActivityPeriodDB activityPeriodDb = new ActivityPeriodDB();
                result.ActivityPeriods = activityPeriodDb.GetActivityPeriods(result);

                // The complex doctor code is taken from the first activity period and written into
                // both the profession and the form. This replaces the COMPLEXDOCTORCODE column
                // value set by ParseReader; with no periods, the column value is kept. Like the
                // detail block, this needs a non-null profession.
                if (result.ActivityPeriods != null && result.ActivityPeriods.Count > 0)
                {
                    profession.ComplexDoctorCode = result.ActivityPeriods[0].ComplexDoctorCode;
                    result.ComplexDoctorCode = profession.ComplexDoctorCode;
                }

                //загрузка начислений
                ContributionDB contributionDb = new ContributionDB();
                // Contributions are looked up by the pu6Id argument, which equals result.PU6Id at
                // this point.
                result.Contributions = contributionDb.GetContributions(pu6Id);
            }

            return result;
        }

        /// <summary>
        /// Returns the ids of every form in the pack, or an empty list when there are none. It runs
        /// on the caller's connection and transaction and leaves committing to the caller.
        /// </summary>
        public List<long> GetPU6Ids(long pu6PackId, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            List<long> result = new List<long>();


            using (SQLiteCommand command = new SQLiteCommand(selectPU6IdsByPackCommand, connection, transaction))
            {
                command.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, pu6PackId));
                using (var reader = command.ExecuteReader())
                {
                    var pu6Id = 0L;
                    while (reader.Read())
                    {
                        // pu6Id is passed to GetNullValue only to choose the long overload. A NULL
                        // id becomes that sentinel and is added rather than skipped.
                        pu6Id = reader.IsDBNull(0) ? BaseDTO.GetNullValue(pu6Id) : reader.GetInt64(0);
                        result.Add(pu6Id);
                    }

                }
            }


            return result;
        }

        /// <summary>
        /// Sets the same fill date on each listed form, one statement per id, with no transaction
        /// of its own. An empty list does nothing.
        /// </summary>
        public void UpdateFillDate(List<long> pu6Ids, DateTime fillDate)
        {
            foreach (var pu6Id in pu6Ids)
            {
                using (SQLiteCommand updateCommand = new SQLiteCommand(updateFillDateCommand, GetConnection()))
                {

                    // A sentinel id is sent as NULL. In SQL, "PU6Id = NULL" is never true, so such
                    // an entry updates no row. A sentinel date writes NULL into FillDate.
                    updateCommand.Parameters.Add(CreateInputParameter("@PU6Id", DbType.Int64, BaseDTO.IsNullValue(pu6Id) ? DBNull.Value : (object)pu6Id));
                    updateCommand.Parameters.Add(CreateInputParameter("@FillDate", DbType.DateTime, BaseDTO.IsNullValue(fillDate) ? DBNull.Value : (object)fillDate));

                    updateCommand.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns every form not yet in a pack, without child objects, or an empty list when there
        /// are none. GetUnpackPU6Forms below runs the same query and returns the same result.
        /// </summary>
        public List<PU6DTO> GetUnpackedPU6Forms()
        {
            List<PU6DTO> result = new List<PU6DTO>();

            using (SQLiteCommand command = new SQLiteCommand(selectUnpackPU6Command, GetConnection()))
            {
                using (var reader = command.ExecuteReader())
                {
                    result = new List<PU6DTO>();
                    while (reader.Read())
                    {
                        PU6DTO pu6 = ParseReader(reader);
                        result.Add(pu6);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each filter narrows the result only when it is set: pu6PackId and tariff when above
        /// zero, the strings when non-empty. With no filter set, every form in the table is
        /// returned, packed or not. The strings get '%' appended when bound, so they match as
        /// prefixes: lastName 'Abc' becomes 'Abc%'. All five parameters are always bound, even
        /// those whose condition was not appended.
        /// </summary>
        public List<PU6DTO> GetPU6FormsByArchiveFilter(long pu6PackId, string lastName, string ensuranceNum, string activityTypeCode, decimal tariff)
        {
            StringBuilder sbCommand = new StringBuilder(selectCommandByFilter);

            if (pu6PackId > 0)
            {
                // ifnull maps a NULL PU6PackId to -1, which a positive pu6PackId never equals, so
                // unpacked forms drop out once a pack is chosen.
                sbCommand.Append(" and (ifnull(PU6PackId, -1) = ifnull(@PU6PackId, -1)) ");
            }

            if (!string.IsNullOrEmpty(lastName))
            {
                // Both sides replace Ё with Е, so a name stored with either letter is found by a
                // search with either letter. SQLite's LIKE ignores case only for ASCII letters, so
                // Cyrillic case still has to match.
                sbCommand.Append(" and (REPLACE(LName,'Ё','Е') LIKE REPLACE(@LName,'Ё','Е')) ");
            }

            if (!string.IsNullOrEmpty(ensuranceNum))
            {
                sbCommand.Append(" and (EnsuranceNum LIKE @EnsuranceNum) ");
            }

            if (!string.IsNullOrEmpty(activityTypeCode))
            {
                sbCommand.Append(" and (ActivityTypeCode LIKE @ActivityTypeCode) ");
            }

            // A tariff of zero or below means no tariff filter. Otherwise the stored tariff must
            // be equal.
            if (tariff > 0)
            {
                sbCommand.Append(" and (Tariff = @Tariff) ");
            }

            List<PU6DTO> result = new List<PU6DTO>();

            using (SQLiteCommand command = new SQLiteCommand(sbCommand.ToString(), GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, pu6PackId));
                // A null string plus "%" is just "%" in C#. The matching condition was not
                // appended in that case, so the value has no effect.
                command.Parameters.Add(CreateInputParameter("@LName", DbType.String, lastName + "%"));
                command.Parameters.Add(CreateInputParameter("@EnsuranceNum", DbType.String, ensuranceNum + "%"));
                command.Parameters.Add(CreateInputParameter("@ActivityTypeCode", DbType.String, activityTypeCode + "%"));
                command.Parameters.Add(CreateInputParameter("@Tariff", DbType.Decimal, tariff));
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PU6DTO pu6 = ParseReader(reader);
                        result.Add(pu6);

                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Searches only forms not yet in a pack. Each further filter applies only when it carries
        /// a value: strings when non-empty, quarter and year above zero, fillDate when it is
        /// neither the sentinel nor DateTime.MinValue, tariff above zero, and pu6Type above its
        /// zero value. Unlike the archive filter, the prefix '%' is joined inside SQL with ||, so
        /// the string parameters are bound unchanged.
        /// </summary>
        public List<PU6DTO> GetPU6FormsByOperativeFilter(string ensuranceNum, string lastName, int quarter, int year,
            string activityTypeCode, decimal tariff, DateTime fillDate, PU6Type pu6Type)
        {
            StringBuilder sbCommand = new StringBuilder(selectCommandByFilter);

            // Always added, so forms already in a pack are never returned here.
            sbCommand.Append(" and (PU6PackId is null) ");

            if (!string.IsNullOrEmpty(lastName))
            {
                sbCommand.Append(" and (REPLACE(LName,'Ё','Е') LIKE REPLACE(@LName,'Ё','Е') || '%') ");
            }

            if (!string.IsNullOrEmpty(ensuranceNum))
            {
                sbCommand.Append(" and (EnsuranceNum LIKE @EnsuranceNum || '%') ");
            }
            
            if (quarter > 0)
            {
                // ifnull maps a NULL column to -1, which a positive quarter never equals, so forms
                // without a quarter are excluded once a quarter is chosen. The same holds for year
                // below.
                sbCommand.Append(" and (ifnull(Quarter, -1) = ifnull(@Quarter, -1)) ");
            }

            if (year > 0)
            {
                sbCommand.Append(" and (ifnull(Year, -1) = ifnull(@Year, -1)) ");
            }

            // Both the sentinel and DateTime.MinValue count as no date. The same test guards the
            // binding of @FillDate below, so the condition and its parameter are always added
            // together.
            if (!BaseDTO.IsNullValue(fillDate) && fillDate != DateTime.MinValue)
            {
                sbCommand.Append(" and (ifnull(FillDate, -1) = ifnull(@FillDate, -1)) ");
            }

            if (!string.IsNullOrEmpty(activityTypeCode))
            {
                sbCommand.Append(" and (ActivityTypeCode LIKE @ActivityTypeCode || '%') ");
            }

            if (tariff > 0)
            {
                // CAST(@Tariff as decimal) gives the bound value numeric affinity in SQLite before
                // it is compared with the stored tariff.
                sbCommand.Append(" and (ifnull(Tariff, -1) = ifnull(CAST(@Tariff as decimal), -1)) ");
            }

            // The type text comes from PU6TypeConverter.ToStr and is matched as a prefix of the
            // stored PU6Type. Like @FillDate, its parameter is bound only when this condition is
            // added.
            if (pu6Type > 0)
            {
                sbCommand.Append(" and (PU6Type LIKE @PU6Type || '%') ");
            }

            List<PU6DTO> result = new List<PU6DTO>();

            using (SQLiteCommand command = new SQLiteCommand(sbCommand.ToString(), GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@LName", DbType.String, lastName));
                command.Parameters.Add(CreateInputParameter("@EnsuranceNum", DbType.String, ensuranceNum));
                command.Parameters.Add(CreateInputParameter("@Quarter", DbType.Int32, quarter));
                command.Parameters.Add(CreateInputParameter("@Year", DbType.Int32, year));

                if (!BaseDTO.IsNullValue(fillDate) && fillDate != DateTime.MinValue)
                {
                    command.Parameters.Add(CreateInputParameter("@FillDate", DbType.DateTime, fillDate));
                }

                command.Parameters.Add(CreateInputParameter("@ActivityTypeCode", DbType.String, activityTypeCode));
                command.Parameters.Add(CreateInputParameter("@Tariff", DbType.Decimal, tariff));

                if (pu6Type > 0)
                {
                    command.Parameters.Add(CreateInputParameter("@PU6Type", DbType.String, PU6TypeConverter.ToStr(pu6Type)));
                }

                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        PU6DTO pu6 = ParseReader(reader);
                        result.Add(pu6);
                    }
                }
            }

            return result;
        }

        public List<PU6DTO> GetUnpackPU6Forms()
        {
            List<PU6DTO> result = new List<PU6DTO>();

            using (SQLiteCommand command = new SQLiteCommand(selectUnpackPU6Command, GetConnection()))
            {
                using (var reader = command.ExecuteReader())
                {
                    result = new List<PU6DTO>();
                    while (reader.Read())
                    {
                        PU6DTO pu6 = ParseReader(reader);
                        result.Add(pu6);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the rows of one pack without child objects. An unknown or empty pack gives an
        /// empty list.
        /// </summary>
        public List<PU6DTO> GetPU6Forms(long packId)
        {
            List<PU6DTO> result = new List<PU6DTO>();

            using (SQLiteCommand command = new SQLiteCommand(selectPU6ByPackCommand, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, packId));
                using (var reader = command.ExecuteReader())
                {
                    result = new List<PU6DTO>();
                    while (reader.Read())
                    {
                        PU6DTO pu6 = ParseReader(reader);
                        result.Add(pu6);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Loads each form of a pack in full through GetPU6Form. Only the id lookup runs in a
        /// transaction, and it is committed before the loop, so each form is then read separately.
        /// If a row is gone by the time it is read, GetPU6Form returns null, and that null is added
        /// to the list unchecked.
        /// </summary>
        public List<PU6DTO> GetPU6FormsWithContributionAndCharges(long packId)
        {
            SQLiteConnection conn = GetConnection();
            SQLiteTransaction transaction = conn.BeginTransaction();
            List<long> pu6Ids = new List<long>();
            List<PU6DTO> result = new List<PU6DTO>();

            try
            {
                pu6Ids = GetPU6Ids(packId, conn, transaction);

                transaction.Commit();
            }
            catch (Exception)
            {
                transaction.Rollback();
                throw;
            }

            foreach (var pu6Id in pu6Ids)
            {
                int convertPU6Id = (int)pu6Id;
                PU6DTO pu6 = GetPU6Form(convertPU6Id);

                result.Add(pu6);
            }

            return result;
        }

        /// <summary>
        /// Returns the number of forms that belong to no pack.
        /// </summary>
        public int GetCountUnpackPU6Forms()
        {
            int result = 0;

            using (SQLiteCommand command = new SQLiteCommand(selectCountUnpackPU6, GetConnection()))
            {
                using (var reader = command.ExecuteReader())
                {

                    while (reader.Read())
                    {
                        // count(*) always returns one non-NULL row, so in practice this takes the
                        // GetInt32 branch.
                        result = reader.IsDBNull(0) ? BaseDTO.GetNullValue(result) : reader.GetInt32(0);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Deletes the form, its contributions and its activity periods in one transaction. On any
        /// exception it logs, rolls back and returns false. Otherwise it returns true, even when no
        /// row had this id.
        /// </summary>
        public bool Remove(Int64 pu6Id)
        {
            int count = 0;

            SQLiteConnection conn = GetConnection();
            SQLiteTransaction transaction = conn.BeginTransaction();

            try
            {
                using (SQLiteCommand command = new SQLiteCommand(deleteCommand, conn, transaction))
                {
                    // pu6Id
                    command.Parameters.Add(CreateInputParameter("@pu6Id", DbType.Int64, BaseDTO.IsNullValue(pu6Id) ? DBNull.Value : (object)pu6Id));

                    count = command.ExecuteNonQuery();

                    ContributionDB contributionDB = new ContributionDB();
                    contributionDB.DeleteContributions(pu6Id, conn, transaction);

                    ActivityPeriodDB activityPeriodDB = new ActivityPeriodDB();
                    activityPeriodDB.DeleteActivityPeriods(pu6Id, conn, transaction);
                }
                transaction.Commit();
            }
            catch (Exception ex)
            {
                // The exception is logged with the form id and then swallowed. The caller learns
                // of the failure only through the false return.
                Log.Error(string.Format("Ошибка при удалении формы ПУ-6! (pu6Id = {0})", pu6Id), ex);
                transaction.Rollback();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Performs the same three deletes as Remove above, but in the caller's transaction. There
        /// is no commit, rollback or logging here, so exceptions reach the caller, who decides
        /// whether to roll back.
        /// </summary>
        public void Remove(Int64 pu6Id, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            int count = 0;

            using (SQLiteCommand command = new SQLiteCommand(deleteCommand, connection, transaction))
            {
                // pu6Id
                command.Parameters.Add(CreateInputParameter("@pu6Id", DbType.Int64, BaseDTO.IsNullValue(pu6Id) ? DBNull.Value : (object)pu6Id));

                count = command.ExecuteNonQuery();

                ContributionDB contributionDB = new ContributionDB();
                contributionDB.DeleteContributions(pu6Id, connection, transaction);

                ActivityPeriodDB activityPeriodDB = new ActivityPeriodDB();
                activityPeriodDB.DeleteActivityPeriods(pu6Id, connection, transaction);
            }
        }

        /// <summary>
        /// Assigns a form to a pack inside the caller's transaction. Returns true only when exactly
        /// one row changed, so an unknown pu6Id gives false. A sentinel packId is written as NULL,
        /// which puts the form back among the unpacked ones.
        /// </summary>
        public bool SetPack(long pu6Id, long packId, SQLiteConnection conn, SQLiteTransaction tx)
        {

            int idxParam = -1;
            using (SQLiteCommand sqlUpdate = new SQLiteCommand(updateSetPackCommand, conn, tx))
            {
                // pu6PackId
                sqlUpdate.Parameters.Add(CreateInputParameter("@PU6Id", DbType.Int64, BaseDTO.IsNullValue(pu6Id) ? DBNull.Value : (object)pu6Id));
                sqlUpdate.Parameters.Add(CreateInputParameter("@PU6PackId", DbType.Int64, BaseDTO.IsNullValue(packId) ? DBNull.Value : (object)packId));

                idxParam = sqlUpdate.ExecuteNonQuery();
            }

            return idxParam == 1;
        }

        /// <summary>
        /// Same contract as SetPack, applied to the payer column. A sentinel payerId clears the
        /// column to NULL, and the result is true only when exactly one row is updated.
        /// </summary>
        public bool SetPayer(long pu6Id, int payerId, SQLiteConnection conn, SQLiteTransaction tx)
        {
            int idxParam = -1;
            using (SQLiteCommand sqlUpdate = new SQLiteCommand(updateSetPayerCommand, conn, tx))
            {
                // payerId
                sqlUpdate.Parameters.Add(CreateInputParameter("@PU6Id", DbType.Int64, BaseDTO.IsNullValue(pu6Id) ? DBNull.Value : (object)pu6Id));
                sqlUpdate.Parameters.Add(CreateInputParameter("@payerId", DbType.Int32, BaseDTO.IsNullValue(payerId) ? DBNull.Value : (object)payerId));

                idxParam = sqlUpdate.ExecuteNonQuery();
            }

            return idxParam == 1;
        }

        /// <summary>
        /// Returns true when at least one unpacked form matches the person, using the matching
        /// rules of selectCountOperativeFormWithPerson. Null arguments are bound as DBNull; ifnull
        /// then treats the name parts as empty, but a null ensuranceNum matches no row and gives
        /// false.
        /// </summary>
        public bool IsExistOperativeFormForPerson(string ensuranceNum, string lastName, string firstNameInititial,
            string middleNameInitial)
        {
            using (SQLiteCommand command = new SQLiteCommand(selectCountOperativeFormWithPerson, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@EnsuranceNum", DbType.String,
                                       ensuranceNum == null ? (object)DBNull.Value : (object)ensuranceNum));
                command.Parameters.Add(CreateInputParameter("@LName", DbType.String,
                                           lastName == null ? (object)DBNull.Value : (object)lastName));
                command.Parameters.Add(CreateInputParameter("@FNameInitial", DbType.String,
                                           firstNameInititial == null ? (object)DBNull.Value : (object)firstNameInititial));
                command.Parameters.Add(CreateInputParameter("@MNameInitial", DbType.String,
                                           middleNameInitial == null ? (object)DBNull.Value : (object)middleNameInitial));

                // ExecuteScalar returns the count as a boxed integer, and Convert.ToInt32 turns it
                // into an int for the comparison with zero.
                int result = Convert.ToInt32(command.ExecuteScalar());

                return result != 0;
            }
        }

        /// <summary>
        /// Builds one PackDTO for each distinct combination of type, year and quarter in the whole
        /// table, carrying the number of forms in that group. No packs are created or stored here.
        /// The list is created as soon as the reader opens, so an empty table gives an empty list,
        /// not null.
        /// </summary>
        public List<PackDTO> GetPreviewSplinOnPacks()
        {
            List<PackDTO> result = null;

            using (SQLiteCommand command = new SQLiteCommand(selectCountGroupByTypeYearQuarter, GetConnection()))
            {
                using (var reader = command.ExecuteReader())
                {
                    result = new List<PackDTO>();
                    while (reader.Read())
                    {
                        PackDTO pack = new PackDTO();
                        // Column positions follow the select: count, PU6Type, Year, Quarter. A
                        // NULL type becomes PU6Type.None, and a NULL year or quarter becomes the
                        // sentinel.
                        pack.PU6Count = reader.IsDBNull(0) ? BaseDTO.GetNullValue(pack.PU6Count) : reader.GetInt32(0);
                        pack.PU6Type = reader.IsDBNull(1) ? PU6Type.None : PU6TypeConverter.ToPU6Type(reader.GetString(1));
                        pack.Year = reader.IsDBNull(2) ? BaseDTO.GetNullValue(pack.Year) : reader.GetInt16(2);
                        pack.Quarter = reader.IsDBNull(3) ? BaseDTO.GetNullValue(pack.Quarter) : reader.GetInt16(3);

                        result.Add(pack);
                    }
                }
            }

            return result;
        }

        #region Private Methods

        /// <summary>
        /// Called only by Save, inside its transaction, after PU6Id has been assigned. Binds every
        /// DTO field to its column and turns BaseDTO sentinels into DBNull, so missing values are
        /// stored as NULL. ParseReader performs the reverse mapping.
        /// </summary>
        private static void InsertPU6(PU6DTO pu6, SQLiteConnection con, SQLiteTransaction transaction)
        {
            // PU6Type.None is stored as NULL, and any other type as the text from
            // PU6TypeConverter.ToClientStr. IsOKRB and ByConclusion are written as 1 or 0, because
            // ParseReader reads them back as integers and compares them with 1.
            using (SQLiteCommand command = new SQLiteCommand(insertCommand, con, transaction))
            {
                // pu6ID
                command.Parameters.Add(CreateInputParameter("@PU6ID", DbType.Int64, BaseDTO.IsNullValue(pu6.PU6Id) ? DBNull.Value : (object)pu6.PU6Id));
                // pu6PackId
                command.Parameters.Add(CreateInputParameter("@PU6PACKID", DbType.Int64, BaseDTO.IsNullValue(pu6.PU6PackId) ? DBNull.Value : (object)pu6.PU6PackId));

                // pupId
                command.Parameters.Add(CreateInputParameter("@PUPID", DbType.Int64, BaseDTO.IsNullValue(pu6.PUPId) ? DBNull.Value : (object)pu6.PUPId));

                // pu6Type
                command.Parameters.Add(CreateInputParameter("@PU6TYPE", DbType.String, pu6.PU6Type != PU6Type.None ? PU6TypeConverter.ToClientStr(pu6.PU6Type) : (object)DBNull.Value));

                // payerId
                command.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, BaseDTO.IsNullValue(pu6.PayerId) ? DBNull.Value : (object)pu6.PayerId));

                // ensuranceNum
                command.Parameters.Add(CreateInputParameter("@ENSURANCENUM", DbType.String, !BaseDTO.IsNullValue(pu6.EnsuranceNum) ? pu6.EnsuranceNum : (object)DBNull.Value));
                // lName
                command.Parameters.Add(CreateInputParameter("@LNAME", DbType.String, !BaseDTO.IsNullValue(pu6.LName) ? pu6.LName : (object)DBNull.Value));
                // fName
                command.Parameters.Add(CreateInputParameter("@FNAME", DbType.String, !BaseDTO.IsNullValue(pu6.FName) ? pu6.FName : (object)DBNull.Value));
                // mName
                command.Parameters.Add(CreateInputParameter("@MNAME", DbType.String, !BaseDTO.IsNullValue(pu6.MName) ? pu6.MName : (object)DBNull.Value));

                // year
                command.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, BaseDTO.IsNullValue(pu6.Year) ? DBNull.Value : (object)pu6.Year));
                // quarter
                command.Parameters.Add(CreateInputParameter("@QUARTER", DbType.Int32, BaseDTO.IsNullValue(pu6.Quarter) ? DBNull.Value : (object)pu6.Quarter));
                // tariff
                command.Parameters.Add(CreateInputParameter("@TARIFF", DbType.Decimal, BaseDTO.IsNullValue(pu6.Tariff) ? DBNull.Value : (object)pu6.Tariff));
                // paymentSum
                command.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Decimal, BaseDTO.IsNullValue(pu6.PaymentSum) ? DBNull.Value : (object)pu6.PaymentSum));
                // contributionSum
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Decimal, BaseDTO.IsNullValue(pu6.ContributionSum) ? DBNull.Value : (object)pu6.ContributionSum));
                // contribution
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTION", DbType.Decimal, BaseDTO.IsNullValue(pu6.Contribution) ? DBNull.Value : (object)pu6.Contribution));
                // activityPeriodCount
                command.Parameters.Add(CreateInputParameter("@ACTIVITYPERIODCOUNT", DbType.Int32, BaseDTO.IsNullValue(pu6.ActivityPeriodCount) ? DBNull.Value : (object)pu6.ActivityPeriodCount));
                // contributionCount
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTIONCOUNT", DbType.Int32, BaseDTO.IsNullValue(pu6.ContributionCount) ? DBNull.Value : (object)pu6.ContributionCount));
                // fillDate
                command.Parameters.Add(CreateInputParameter("@FILLDATE", DbType.DateTime, BaseDTO.IsNullValue(pu6.FillDate) ? DBNull.Value : (object)pu6.FillDate));
                // phone
                command.Parameters.Add(CreateInputParameter("@PHONE", DbType.String, BaseDTO.IsNullValue(pu6.Phone) ? DBNull.Value : (object)pu6.Phone));
                // activityTypeCode
                command.Parameters.Add(CreateInputParameter("@ACTIVITYTYPECODE", DbType.String, BaseDTO.IsNullValue(pu6.ActivityTypeCode) ? DBNull.Value : (object)pu6.ActivityTypeCode));
                //vellaBexProfessionId
                command.Parameters.Add(CreateInputParameter("@PPSPROFESSIONID", DbType.Int32, BaseDTO.IsNullValue(pu6.VELLABEXProfessionId) ? DBNull.Value : (object)pu6.VELLABEXProfessionId));
                //professionId
                command.Parameters.Add(CreateInputParameter("@PROFESSIONID", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionId) ? DBNull.Value : (object)pu6.ProfessionId));
                //professionDetailId
                command.Parameters.Add(CreateInputParameter("@PROFESSIONDETAILID", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionDetailId) ? DBNull.Value : (object)pu6.ProfessionDetailId));
                //ComplexDoctorCode
                command.Parameters.Add(CreateInputParameter("@COMPLEXDOCTORCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ComplexDoctorCode) ? DBNull.Value : (object)pu6.ComplexDoctorCode));
                //specialMark1
                command.Parameters.Add(CreateInputParameter("@SPECIALMARK1", DbType.String, !BaseDTO.IsNullValue(pu6.SpecialMark1) ? pu6.SpecialMark1 : (object)DBNull.Value));
                //specialMark2
                command.Parameters.Add(CreateInputParameter("@SPECIALMARK2", DbType.String, !BaseDTO.IsNullValue(pu6.SpecialMark2) ? pu6.SpecialMark2 : (object)DBNull.Value));
                //professionCode
                command.Parameters.Add(CreateInputParameter("@PROFESSIONCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionCode) ? DBNull.Value : (object)pu6.ProfessionCode));
                //professionSubCode
                command.Parameters.Add(CreateInputParameter("@PROFESSIONSUBCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionSubCode) ? DBNull.Value : (object)pu6.ProfessionSubCode));
                //professionOKRB
                command.Parameters.Add(CreateInputParameter("@IsOKRB", DbType.Int32, pu6.IsOKRB ? 1 : 0));
                //byConclusion
                command.Parameters.Add(CreateInputParameter("@ByConclusion", DbType.Int16, pu6.ByConclusion ? 1 : 0));

                // The affected-row count is ignored. A failed insert surfaces as an exception,
                // which Save catches in order to roll back.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Called only by Save, after the existence check in the same transaction. Overwrites every
        /// non-key column with the DTO's values, so the DTO must be fully populated: a field left
        /// at its sentinel clears the stored value to NULL.
        /// </summary>
        private static void UpdatePU6(PU6DTO pu6, SQLiteConnection con, SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand(updateCommand, con, transaction))
            {
                // pu6ID
                command.Parameters.Add(CreateInputParameter("@pu6Id", DbType.Int64, BaseDTO.IsNullValue(pu6.PU6Id) ? DBNull.Value : (object)pu6.PU6Id));
                // pu6PackId
                command.Parameters.Add(CreateInputParameter("@PU6PACKID", DbType.Int64, BaseDTO.IsNullValue(pu6.PU6PackId) ? DBNull.Value : (object)pu6.PU6PackId));

                // pupId
                command.Parameters.Add(CreateInputParameter("@PUPID", DbType.Int64, BaseDTO.IsNullValue(pu6.PUPId) ? DBNull.Value : (object)pu6.PUPId));

                // pu6Type
                command.Parameters.Add(CreateInputParameter("@PU6TYPE", DbType.String, pu6.PU6Type != PU6Type.None ? PU6TypeConverter.ToClientStr(pu6.PU6Type) : (object)DBNull.Value));

                // payerId
                command.Parameters.Add(CreateInputParameter("@PAYERID", DbType.Int32, BaseDTO.IsNullValue(pu6.PayerId) ? DBNull.Value : (object)pu6.PayerId));

                // ensuranceNum
                command.Parameters.Add(CreateInputParameter("@ENSURANCENUM", DbType.String, !BaseDTO.IsNullValue(pu6.EnsuranceNum) ? pu6.EnsuranceNum : (object)DBNull.Value));
                // lName
                command.Parameters.Add(CreateInputParameter("@LNAME", DbType.String, !BaseDTO.IsNullValue(pu6.LName) ? pu6.LName : (object)DBNull.Value));
                // fName
                command.Parameters.Add(CreateInputParameter("@FNAME", DbType.String, !BaseDTO.IsNullValue(pu6.FName) ? pu6.FName : (object)DBNull.Value));
                // mName
                command.Parameters.Add(CreateInputParameter("@MNAME", DbType.String, !BaseDTO.IsNullValue(pu6.MName) ? pu6.MName : (object)DBNull.Value));

                // year
                command.Parameters.Add(CreateInputParameter("@YEAR", DbType.Int32, BaseDTO.IsNullValue(pu6.Year) ? DBNull.Value : (object)pu6.Year));
                // quarter
                command.Parameters.Add(CreateInputParameter("@QUARTER", DbType.Int32, BaseDTO.IsNullValue(pu6.Quarter) ? DBNull.Value : (object)pu6.Quarter));
                // tariff
                command.Parameters.Add(CreateInputParameter("@TARIFF", DbType.Decimal, BaseDTO.IsNullValue(pu6.Tariff) ? DBNull.Value : (object)pu6.Tariff));
                // paymentSum
                command.Parameters.Add(CreateInputParameter("@PAYMENTSUM", DbType.Decimal, BaseDTO.IsNullValue(pu6.PaymentSum) ? DBNull.Value : (object)pu6.PaymentSum));
                // contributionSum
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTIONSUM", DbType.Decimal, BaseDTO.IsNullValue(pu6.ContributionSum) ? DBNull.Value : (object)pu6.ContributionSum));
                // contribution
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTION", DbType.Decimal, BaseDTO.IsNullValue(pu6.Contribution) ? DBNull.Value : (object)pu6.Contribution));
                // activityPeriodCount
                command.Parameters.Add(CreateInputParameter("@ACTIVITYPERIODCOUNT", DbType.Int32, BaseDTO.IsNullValue(pu6.ActivityPeriodCount) ? DBNull.Value : (object)pu6.ActivityPeriodCount));
                // contributionCount
                command.Parameters.Add(CreateInputParameter("@CONTRIBUTIONCOUNT", DbType.Int32, BaseDTO.IsNullValue(pu6.ContributionCount) ? DBNull.Value : (object)pu6.ContributionCount));
                // fillDate
                command.Parameters.Add(CreateInputParameter("@FILLDATE", DbType.DateTime, BaseDTO.IsNullValue(pu6.FillDate) ? DBNull.Value : (object)pu6.FillDate));
                // phone
                command.Parameters.Add(CreateInputParameter("@PHONE", DbType.String, BaseDTO.IsNullValue(pu6.Phone) ? DBNull.Value : (object)pu6.Phone));
                // activityTypeCode
                command.Parameters.Add(CreateInputParameter("@ACTIVITYTYPECODE", DbType.String, BaseDTO.IsNullValue(pu6.ActivityTypeCode) ? DBNull.Value : (object)pu6.ActivityTypeCode));
                //vellaBexProfessionId
                command.Parameters.Add(CreateInputParameter("@PPSPROFESSIONID", DbType.Int32, BaseDTO.IsNullValue(pu6.VELLABEXProfessionId) ? DBNull.Value : (object)pu6.VELLABEXProfessionId));
                //professionId
                command.Parameters.Add(CreateInputParameter("@PROFESSIONID", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionId) ? DBNull.Value : (object)pu6.ProfessionId));
                //professionDetailId
                command.Parameters.Add(CreateInputParameter("@PROFESSIONDETAILID", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionDetailId) ? DBNull.Value : (object)pu6.ProfessionDetailId));
                //ComplexDoctorCode
                command.Parameters.Add(CreateInputParameter("@COMPLEXDOCTORCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ComplexDoctorCode) ? DBNull.Value : (object)pu6.ComplexDoctorCode));
                //specialMark1
                command.Parameters.Add(CreateInputParameter("@SPECIALMARK1", DbType.String, !BaseDTO.IsNullValue(pu6.SpecialMark1) ? pu6.SpecialMark1 : (object)DBNull.Value));
                //specialMark2
                command.Parameters.Add(CreateInputParameter("@SPECIALMARK2", DbType.String, !BaseDTO.IsNullValue(pu6.SpecialMark2) ? pu6.SpecialMark2 : (object)DBNull.Value));
                //professionCode
                command.Parameters.Add(CreateInputParameter("@PROFESSIONCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionCode) ? DBNull.Value : (object)pu6.ProfessionCode));
                //professionSubCode
                command.Parameters.Add(CreateInputParameter("@PROFESSIONSUBCODE", DbType.Int32, BaseDTO.IsNullValue(pu6.ProfessionSubCode) ? DBNull.Value : (object)pu6.ProfessionSubCode));
                //professionOKRB
                command.Parameters.Add(CreateInputParameter("@IsOKRB", DbType.Int32, pu6.IsOKRB ? 1 : 0));
                //byConclusion
                command.Parameters.Add(CreateInputParameter("@byConclusion", DbType.Int32, pu6.ByConclusion ? 1 : 0));

                // The affected-row count is ignored here; Save has already confirmed in the same
                // transaction that the row exists.
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Turns the current row of any query with the shared thirty-column list into a PU6DTO,
        /// reading by position. NULL columns become the BaseDTO sentinel for the field's type, and
        /// a NULL PU6Type becomes PU6Type.None. Year, Quarter and the two count columns are read as
        /// 16-bit values. No child objects, person or profession are loaded here.
        /// </summary>
        private static PU6DTO ParseReader(SQLiteDataReader reader)
        {
            PU6DTO pu6 = new PU6DTO();

            pu6.PU6Id = reader.IsDBNull(0) ? BaseDTO.GetNullValue(pu6.PU6Id) : reader.GetInt64(0);
            pu6.PU6PackId = reader.IsDBNull(1) ? BaseDTO.GetNullValue(pu6.PU6PackId) : reader.GetInt64(1);
            pu6.PUPId = reader.IsDBNull(2) ? BaseDTO.GetNullValue(pu6.PUPId) : reader.GetInt64(2);
            pu6.PU6Type = reader.IsDBNull(3) ? PU6Type.None : PU6TypeConverter.ToPU6Type(reader.GetString(3));
            pu6.PayerId = reader.IsDBNull(4) ? BaseDTO.GetNullValue(pu6.PayerId) : reader.GetInt32(4);
            pu6.EnsuranceNum = reader.IsDBNull(5) ? BaseDTO.GetNullValue(pu6.EnsuranceNum) : reader.GetString(5);
            pu6.LName = reader.IsDBNull(6) ? BaseDTO.GetNullValue(pu6.LName) : reader.GetString(6);
            pu6.FName = reader.IsDBNull(7) ? BaseDTO.GetNullValue(pu6.FName) : reader.GetString(7);
            pu6.MName = reader.IsDBNull(8) ? BaseDTO.GetNullValue(pu6.MName) : reader.GetString(8);
            pu6.Year = reader.IsDBNull(9) ? BaseDTO.GetNullValue(pu6.Year) : reader.GetInt16(9);
            pu6.Quarter = reader.IsDBNull(10) ? BaseDTO.GetNullValue(pu6.Quarter) : reader.GetInt16(10);
            pu6.Tariff = reader.IsDBNull(11) ? BaseDTO.GetNullValue(pu6.Tariff) : reader.GetDecimal(11);
            pu6.PaymentSum = reader.IsDBNull(12) ? BaseDTO.GetNullValue(pu6.PaymentSum) : reader.GetDecimal(12);
            pu6.ContributionSum = reader.IsDBNull(13) ? BaseDTO.GetNullValue(pu6.ContributionSum) : reader.GetDecimal(13);
            pu6.Contribution = reader.IsDBNull(14) ? BaseDTO.GetNullValue(pu6.Contribution) : reader.GetDecimal(14);
            pu6.ActivityPeriodCount = reader.IsDBNull(15) ? BaseDTO.GetNullValue(pu6.ActivityPeriodCount) : reader.GetInt16(15);
            pu6.ContributionCount = reader.IsDBNull(16) ? BaseDTO.GetNullValue(pu6.ContributionCount) : reader.GetInt16(16);
            pu6.FillDate = reader.IsDBNull(17) ? BaseDTO.GetNullValue(pu6.FillDate) : reader.GetDateTime(17);
            pu6.Phone = reader.IsDBNull(18) ? BaseDTO.GetNullValue(pu6.Phone) : reader.GetString(18);
            pu6.ActivityTypeCode = reader.IsDBNull(19) ? BaseDTO.GetNullValue(pu6.ActivityTypeCode) : reader.GetString(19);
            pu6.VELLABEXProfessionId = reader.IsDBNull(20) ? BaseDTO.GetNullValue(pu6.VELLABEXProfessionId) : reader.GetInt32(20);
            pu6.ProfessionId = reader.IsDBNull(21) ? BaseDTO.GetNullValue(pu6.ProfessionId) : reader.GetInt32(21);
            pu6.ProfessionDetailId = reader.IsDBNull(22) ? BaseDTO.GetNullValue(pu6.ProfessionDetailId) : reader.GetInt32(22);
            pu6.ComplexDoctorCode = reader.IsDBNull(23) ? BaseDTO.GetNullValue(pu6.ComplexDoctorCode) : reader.GetInt32(23);
            pu6.SpecialMark1 = reader.IsDBNull(24) ? BaseDTO.GetNullValue(pu6.SpecialMark1) : reader.GetString(24);
            pu6.SpecialMark2 = reader.IsDBNull(25) ? BaseDTO.GetNullValue(pu6.SpecialMark2) : reader.GetString(25);
            pu6.ProfessionCode = reader.IsDBNull(26) ? BaseDTO.GetNullValue(pu6.ProfessionCode) : reader.GetInt32(26);
            pu6.ProfessionSubCode = reader.IsDBNull(27) ? BaseDTO.GetNullValue(pu6.ProfessionCode) : reader.GetInt32(27);
            // IsOKRB and ByConclusion have no NULL check. A stored 1 reads as true and any other
            // number as false.
            pu6.IsOKRB = reader.GetInt16(28) == 1;
            pu6.ByConclusion = reader.GetInt16(29) == 1;

            return pu6;
        }

        #endregion

        /// <summary>
        /// Attaches activity periods, contributions, the person, the profession and an optional
        /// profession detail to a form already read, such as one returned by GetPU6Forms or a
        /// filter method. Unlike GetPU6Form, it does not copy the detail code onto the form or
        /// profession, and it does not take ComplexDoctorCode from the first activity period. The
        /// detail step dereferences the profession, so GetProfession must have returned an object.
        /// </summary>
        public void FillPU6FormWithInnerObjects(PU6DTO pu6)
        {
            ActivityPeriodDB activityPeriodDb = new ActivityPeriodDB();
            ContributionDB contributionDb = new ContributionDB();
            PersonDB personDb = new PersonDB();
            ProfessionDB professionDb = new ProfessionDB();
            ProfessionDetailDB professionDetailDb = new ProfessionDetailDB();

            pu6.ActivityPeriods = activityPeriodDb.GetActivityPeriods(pu6);
            pu6.Contributions = contributionDb.GetContributions(pu6.PU6Id);
            pu6.Person = personDb.GetPersonByEnsuranceNumber(pu6.EnsuranceNum);
            // As in GetPU6Form, IsOKRB chooses between ProfessionId and VELLABEXProfessionId, and
            // the flag is passed along with the id.
            pu6.ProfessionDTO = professionDb.GetProfession(pu6.IsOKRB ? pu6.ProfessionId : pu6.VELLABEXProfessionId, pu6.IsOKRB);

            if (!BaseDTO.IsNullValue(pu6.ProfessionDetailId))
            {
                pu6.ProfessionDTO.ProfessionDetail = professionDetailDb.GetProfessionDetailById(pu6.ProfessionDetailId);
            }
        }

        /// <summary>
        /// Chooses a tariff for the form's activity type code. With exactly one matching code, that
        /// code's tariff is used. With several, the one equal to the form's current tariff wins,
        /// otherwise the first whose validity years cover the form's year. With no codes, or no
        /// fit, the result is Decimal_NullValue. For example, codes with tariffs 1.5 and 2.0 and a
        /// form already at 2.0 give 2.0; for a form at 3.0 in 2019, a code valid from 2018 to 2020
        /// supplies its tariff.
        /// </summary>
        public decimal GetTariff(PU6DTO pu6DTO)
        {
            ActivityTypeCodeDB activityTypeCodeDB = new ActivityTypeCodeDB();
            List<ActivityTypeCodeDTO> activityTypeCodes = activityTypeCodeDB.GetActivityTypeCodes(pu6DTO.ActivityTypeCode);
            decimal tariff = BaseDTO.Decimal_NullValue;

            if (activityTypeCodes.Count == 1)
            {
                tariff = activityTypeCodes[0].Tariff;
            }
            else if (activityTypeCodes.Count > 1)
            {
                // The form's own tariff is used only to pick among several codes. It is returned
                // only when some code carries the same value.
                var selectedAtc = activityTypeCodes.FirstOrDefault(atc => atc.Tariff == pu6DTO.Tariff);
                if (selectedAtc != null)
                {
                    tariff = selectedAtc.Tariff;
                }
                else
                {
                    // Only the years are compared, so a code valid for any part of the form's year
                    // counts. When several codes cover that year, list order decides.
                    selectedAtc = activityTypeCodes.FirstOrDefault(
                        atc => atc.BeginDate.Year <= pu6DTO.Year && atc.RecExpireDate.Year >= pu6DTO.Year);
                    if (selectedAtc != null)
                        tariff = selectedAtc.Tariff;
                }
            }

            return tariff;
        }
    }
}
