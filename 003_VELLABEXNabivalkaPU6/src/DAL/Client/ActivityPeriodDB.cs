/*
 * Reads, inserts, updates and deletes rows of the SQLite table tblPU6ActivityPeriod, turning each
 * row into an ActivityPeriodDTO tied to its parent PU6DTO. Reading runs selectByPU6Id on the
 * BaseDB connection and builds each DTO through ParseReader, whose column indexes follow that
 * query's column order. Writing runs on a connection and transaction supplied by the caller:
 * SaveActivityPeriod takes the next id from the table's current maximum and then calls
 * InsertActivityPeriod. BaseDTO null-sentinel values are written as DBNull, and DBNull is read
 * back as the sentinel, so unset fields survive a round trip. The payer id is written from the
 * parent PU6DTO and is not read back from its column.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public  class ActivityPeriodDB:BaseDB
    {

        /// <summary>
        /// Returns every period stored for pu6.PU6Id, each built around the same pu6 instance. The
        /// query has no ORDER BY, so rows come in whatever order SQLite yields them. An id with no
        /// rows gives an empty list, never null.
        /// </summary>
        public List<ActivityPeriodDTO> GetActivityPeriods(PU6DTO pu6)
        {
            List<ActivityPeriodDTO> result;
            using (SQLiteCommand command = new SQLiteCommand(selectByPU6Id, BaseDB.GetConnection()))
            {
                command.Parameters.Add(BaseDB.CreateInputParameter("@pu6Id", DbType.Int64, pu6.PU6Id));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    result = new List<ActivityPeriodDTO>();
                    while (reader.Read())
                    {
                        ActivityPeriodDTO activityPeriodDTO = ParseReader(reader, pu6);
                        result.Add(activityPeriodDTO);
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Gives the DTO a new PU6AId one above the current table maximum, then inserts it. The
        /// same DTO is changed and returned, and any PU6AId it already held is overwritten. For
        /// example, if the largest stored PU6AId is 41, the new row gets 42. On an empty table MAX
        /// returns NULL, which is read as 0, so the first row gets 1.
        /// </summary>
        public ActivityPeriodDTO SaveActivityPeriod(ActivityPeriodDTO activityPeriodDTO, SQLiteConnection connection, SQLiteTransaction transaction)
        {
            var PU6AID = 0L;
            // The MAX query runs on the caller's connection and transaction, so it counts rows
            // inserted earlier in that same transaction. Saving three periods in a row into an
            // empty table therefore gives ids 1, 2 and 3 rather than three rows with id 1.
            using (SQLiteCommand command = new SQLiteCommand(getMaxPU6AIdCommand, connection, transaction))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // An aggregate MAX with no GROUP BY returns exactly one row, so this body runs
                    // once.
                    while (reader.Read())
                    {
                        PU6AID = reader.IsDBNull(0) ? 0 : reader.GetInt64(0);

                    }
                }
            }
            activityPeriodDTO.PU6AId = PU6AID + 1;
            InsertActivityPeriod(activityPeriodDTO, connection, transaction);
            
            return activityPeriodDTO;
        }

        /// <summary>
        /// Rewrites every column except the key for the row whose PU6AID equals
        /// activityPeriod.PU6AId, using the DTO's current values. A PU6AId that matches no row
        /// changes nothing and raises no error, because the UPDATE simply affects zero rows.
        /// </summary>
        private static void UpdateActivityPeriod(ActivityPeriodDTO activityPeriod, SQLiteConnection con,
            SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand(updateActivityPeriod, con,transaction))
            {
                // Each value equal to its BaseDTO null sentinel is sent as DBNull, so the column
                // stores SQL NULL rather than the sentinel value.
                command.Parameters.Add(BaseDB.CreateInputParameter("@pu6AId", 
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PU6AId)) ? (object)activityPeriod.PU6AId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@pu6Id", 
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PU6Id)) ? (object)activityPeriod.PU6Id : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@pupId", 
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PUPId)) ? (object)activityPeriod.PUPId : DBNull.Value));
                // The payer id comes from the parent PU6 object, not from the period itself, so
                // the period must carry a PU6 reference.
                command.Parameters.Add(BaseDB.CreateInputParameter("@payerId", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.PU6.PayerId)) ? (object)activityPeriod.PU6.PayerId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@deteFrom", 
                    DbType.DateTime, (!BaseDTO.IsNullValue(activityPeriod.DateFrom)) ? (object)activityPeriod.DateFrom : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@dateTo", 
                    DbType.DateTime, (!BaseDTO.IsNullValue(activityPeriod.DateTo)) ? (object)activityPeriod.DateTo : DBNull.Value));

                command.Parameters.Add(BaseDB.CreateInputParameter("@activityTypeCode", 
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.ActivityTypeCode)) ? (object)activityPeriod.ActivityTypeCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionCodeText", 
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.ProfessionCodeText)) ? (object)activityPeriod.ProfessionCodeText : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionCode", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionCode)) ? (object)activityPeriod.ProfessionCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionSubCode", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionSubCode)) ? (object)activityPeriod.ProfessionSubCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionDetailCode", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionDetailCode)) ? (object)activityPeriod.ProfessionDetailCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@complexDoctorCode", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ComplexDoctorCode)) ? (object)activityPeriod.ComplexDoctorCode : DBNull.Value));
                // IsOKRB is stored as the integer 1 for true and 0 for false and is never NULL.
                command.Parameters.Add(BaseDB.CreateInputParameter("@IsOKRB", 
                    DbType.Int32, (activityPeriod.IsOKRB) ? 1 : 0));
                command.Parameters.Add(BaseDB.CreateInputParameter("@specialMark1", 
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.SpecialMark1)) ? (object)activityPeriod.SpecialMark1 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@specialMark2",
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.SpecialMark2)) ? (object)activityPeriod.SpecialMark2 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@extra1", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.Extra1)) ? (object)activityPeriod.Extra1 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@extra2", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.Extra2)) ? (object)activityPeriod.Extra2 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@vellabexProfessionId", 
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.VELLABEXProfessionId)) ? (object)activityPeriod.VELLABEXProfessionId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionId",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionId)) ? (object)activityPeriod.ProfessionId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@professionDetailId",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionDetailId)) ? (object)activityPeriod.ProfessionDetailId : DBNull.Value));
                command.ExecuteNonQuery();

            }
            
        }

        /// <summary>
        /// Inserts one row using the DTO's PU6AId as its key, so the id must already be set, as
        /// SaveActivityPeriod does just before calling this. Parameter names here match the
        /// placeholders in insertActivityPeriod.
        /// </summary>
        private static void InsertActivityPeriod(ActivityPeriodDTO activityPeriod, SQLiteConnection con, SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand(insertActivityPeriod, con,transaction))
            {
                // Sentinel values become SQL NULL here, and ParseReader turns NULL back into the
                // same sentinel when the row is read.
                command.Parameters.Add(BaseDB.CreateInputParameter("@PU6AID",
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PU6AId)) ? (object)activityPeriod.PU6AId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PU6ID",
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PU6Id)) ? (object)activityPeriod.PU6Id : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PUPID",
                    DbType.Int64, (!BaseDTO.IsNullValue(activityPeriod.PUPId)) ? (object)activityPeriod.PUPId : DBNull.Value));
                // PAYERID is taken from the parent PU6DTO. ParseReader skips this column, because
                // a read period gets its payer from the pu6 passed to it.
                command.Parameters.Add(BaseDB.CreateInputParameter("@PAYERID",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.PU6.PayerId)) ? (object)activityPeriod.PU6.PayerId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@DETEFROM",
                    DbType.DateTime, (!BaseDTO.IsNullValue(activityPeriod.DateFrom)) ? (object)activityPeriod.DateFrom : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@DATETO",
                    DbType.DateTime, (!BaseDTO.IsNullValue(activityPeriod.DateTo)) ? (object)activityPeriod.DateTo : DBNull.Value));

                command.Parameters.Add(BaseDB.CreateInputParameter("@ACTIVITYTYPECODE",
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.ActivityTypeCode)) ? (object)activityPeriod.ActivityTypeCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONCODETEXT",
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.ProfessionCodeText)) ? (object)activityPeriod.ProfessionCodeText : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONCODE",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionCode)) ? (object)activityPeriod.ProfessionCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONSUBCODE",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionSubCode)) ? (object)activityPeriod.ProfessionSubCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONDETAILCODE",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionDetailCode)) ? (object)activityPeriod.ProfessionDetailCode : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@COMPLEXDOCTORCODE",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ComplexDoctorCode)) ? (object)activityPeriod.ComplexDoctorCode : DBNull.Value));
                // ParseReader maps only the stored value 1 back to true.
                command.Parameters.Add(BaseDB.CreateInputParameter("@ISOKRB",
                    DbType.Int32, (activityPeriod.IsOKRB) ? 1 : 0));
                command.Parameters.Add(BaseDB.CreateInputParameter("@SPECIALMARK1",
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.SpecialMark1)) ? (object)activityPeriod.SpecialMark1 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@SPECIALMARK2",
                    DbType.String, (!BaseDTO.IsNullValue(activityPeriod.SpecialMark2)) ? (object)activityPeriod.SpecialMark2 : DBNull.Value));
                // EXTRA1 and EXTRA2 are bound as integers, while ParseReader reads them back as
                // text and parses them.
                command.Parameters.Add(BaseDB.CreateInputParameter("@EXTRA1",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.Extra1)) ? (object)activityPeriod.Extra1 : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@EXTRA2",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.Extra2)) ? (object)activityPeriod.Extra2 : DBNull.Value));
                // The DTO's VELLABEXProfessionId is stored in the PPSPROFESSIONID column.
                command.Parameters.Add(BaseDB.CreateInputParameter("@PPSPROFESSIONID",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.VELLABEXProfessionId)) ? (object)activityPeriod.VELLABEXProfessionId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONID",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionId)) ? (object)activityPeriod.ProfessionId : DBNull.Value));
                command.Parameters.Add(BaseDB.CreateInputParameter("@PROFESSIONDETAILID",
                    DbType.Int32, (!BaseDTO.IsNullValue(activityPeriod.ProfessionDetailId)) ? (object)activityPeriod.ProfessionDetailId : DBNull.Value));
                command.ExecuteNonQuery();
            }
             
        }

        /// <summary>
        /// Removes every period row belonging to the given PU6 id within the caller's transaction.
        /// An id with no rows deletes nothing. The deletion lasts only if the caller commits the
        /// transaction.
        /// </summary>
        public void DeleteActivityPeriods(long pu6Id, SQLiteConnection con, SQLiteTransaction transaction)
        {
            using (SQLiteCommand command = new SQLiteCommand(deleteActivityPeriodsByPU6Id, con,transaction))
            {
                command.Parameters.Add(BaseDB.CreateInputParameter("@PU6Id",
                    DbType.Int64, pu6Id));
                command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds one DTO from the current row of a reader over selectByPU6Id. The indexes 0 to 19
        /// depend on that query's column order, so adding or reordering columns there means
        /// changing them here. Index 3, PAYERID, is skipped because the payer is reached through
        /// pu6.
        /// </summary>
        private static ActivityPeriodDTO ParseReader(SQLiteDataReader reader, PU6DTO pu6)
        {
            ActivityPeriodDTO activityPeriod = new ActivityPeriodDTO(pu6);
            // A NULL column gets the BaseDTO null sentinel for the property's type, the reverse of
            // how the insert and update methods turn the sentinel into NULL.
            activityPeriod.PU6AId = reader.IsDBNull(0) ? activityPeriod.PU6AId = BaseDTO.GetNullValue(activityPeriod.PU6AId) : reader.GetInt64(0);
            activityPeriod.PU6Id = reader.IsDBNull(1) ? activityPeriod.PU6Id = BaseDTO.GetNullValue(activityPeriod.PU6Id) : reader.GetInt64(1);
            activityPeriod.PUPId = reader.IsDBNull(2) ? activityPeriod.PUPId = BaseDTO.GetNullValue(activityPeriod.PUPId) : reader.GetInt64(2);
            activityPeriod.DateFrom = reader.IsDBNull(4) ? activityPeriod.DateTo = BaseDTO.GetNullValue(activityPeriod.DateTo) : reader.GetDateTime(4);
            activityPeriod.DateTo = reader.IsDBNull(5) ? activityPeriod.DateTo = BaseDTO.GetNullValue(activityPeriod.DateTo) : reader.GetDateTime(5);
            activityPeriod.ActivityTypeCode = reader.IsDBNull(6) ? activityPeriod.ActivityTypeCode = BaseDTO.GetNullValue(activityPeriod.ActivityTypeCode) : reader.GetString(6);
            activityPeriod.ProfessionCodeText = reader.IsDBNull(7) ? activityPeriod.ProfessionCodeText = BaseDTO.GetNullValue(activityPeriod.ProfessionCodeText) : reader.GetString(7);

            activityPeriod.ProfessionCode = reader.IsDBNull(8) ? activityPeriod.ProfessionCode = BaseDTO.GetNullValue(activityPeriod.ProfessionCode) : reader.GetInt32(8);
            activityPeriod.ProfessionSubCode = reader.IsDBNull(9) ? activityPeriod.ProfessionSubCode = BaseDTO.GetNullValue(activityPeriod.ProfessionSubCode) : reader.GetInt32(9);
            activityPeriod.ProfessionDetailCode = reader.IsDBNull(10) ? activityPeriod.ProfessionDetailCode = BaseDTO.GetNullValue(activityPeriod.ProfessionDetailCode) : reader.GetInt16(10);
            activityPeriod.ComplexDoctorCode = reader.IsDBNull(11) ? activityPeriod.ComplexDoctorCode = BaseDTO.GetNullValue(activityPeriod.ComplexDoctorCode) : reader.GetInt32(11);
            // Only the value 1 gives true; 0 or any other number gives false.
            activityPeriod.IsOKRB = (reader.GetInt16(12) == 1) ? true : false;
            activityPeriod.SpecialMark1 = reader.IsDBNull(13) ? activityPeriod.SpecialMark1 = BaseDTO.GetNullValue(activityPeriod.SpecialMark1) : reader.GetString(13);
            activityPeriod.SpecialMark2 = reader.IsDBNull(14) ? activityPeriod.SpecialMark2 = BaseDTO.GetNullValue(activityPeriod.SpecialMark2) : reader.GetString(14);
            // EXTRA1 and EXTRA2 are read as text and converted with int.Parse. Text that is not a
            // whole number throws FormatException. A NULL column or a sentinel value leaves Extra1
            // or Extra2 unassigned on the new DTO.
            string extra1 = "";
            string extra2 = "";
            extra1 = reader.IsDBNull(15) ? extra1 = BaseDTO.GetNullValue(extra1) : reader.GetString(15);
            extra2 = reader.IsDBNull(16) ? extra2 = BaseDTO.GetNullValue(extra2) : reader.GetString(16);
            if (!BaseDTO.IsNullValue(extra1))
            {
                activityPeriod.Extra1 = int.Parse(extra1);
            }
            if (!BaseDTO.IsNullValue(extra2))
            {
                activityPeriod.Extra2 = int.Parse(extra2);
            }
            // The PPSPROFESSIONID column fills VELLABEXProfessionId, matching the mapping used
            // when inserting.
            activityPeriod.VELLABEXProfessionId = reader.IsDBNull(17) ? activityPeriod.VELLABEXProfessionId = BaseDTO.GetNullValue(activityPeriod.VELLABEXProfessionId) : reader.GetInt32(17);
            activityPeriod.ProfessionId = reader.IsDBNull(18) ? activityPeriod.ProfessionId = BaseDTO.GetNullValue(activityPeriod.ProfessionId) : reader.GetInt32(18);
            activityPeriod.ProfessionDetailId = reader.IsDBNull(19) ? activityPeriod.ProfessionDetailId = BaseDTO.GetNullValue(activityPeriod.ProfessionDetailId) : reader.GetInt32(19);
            return activityPeriod;

        }

        /// <summary>
        /// This column order fixes the reader indexes in ParseReader: PU6AID is 0, PAYERID is 3,
        /// DETEFROM is 4 and PROFESSIONDETAILID is 19.
        /// </summary>
        public static string selectByPU6Id = @"SELECT PU6AID, PU6ID, PUPID, PAYERID, DETEFROM, DATETO, 
            ACTIVITYTYPECODE, PROFESSIONCODETEXT, PROFESSIONCODE, PROFESSIONSUBCODE, PROFESSIONDETAILCODE, COMPLEXDOCTORCODE, 
            ISOKRB, SPECIALMARK1, SPECIALMARK2, EXTRA1, EXTRA2, 
            PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID
            FROM  TBLPU6ActivityPeriod where PU6Id = @pu6Id";

        /// <summary>
        /// The column list and the @ placeholders must stay in step with the parameters that
        /// InsertActivityPeriod binds. The key PU6AID is supplied by the caller, not generated by
        /// the table.
        /// </summary>
        public static string insertActivityPeriod = @"INSERT into tblPU6ActivityPeriod
            (PU6AID, PU6ID, PUPID, PAYERID, DETEFROM, DATETO, 
            ACTIVITYTYPECODE, PROFESSIONCODETEXT, PROFESSIONCODE, PROFESSIONSUBCODE, PROFESSIONDETAILCODE, COMPLEXDOCTORCODE, 
            ISOKRB, SPECIALMARK1, SPECIALMARK2, EXTRA1, EXTRA2, 
            PPSPROFESSIONID, PROFESSIONID, PROFESSIONDETAILID) 
            values(@PU6AID, @PU6ID, @PUPID, @PAYERID, @DETEFROM, @DATETO, 
            @ACTIVITYTYPECODE, @PROFESSIONCODETEXT, @PROFESSIONCODE, @PROFESSIONSUBCODE, @PROFESSIONDETAILCODE, @COMPLEXDOCTORCODE, 
            @ISOKRB, @SPECIALMARK1, @SPECIALMARK2, @EXTRA1, @EXTRA2, 
            @PPSPROFESSIONID, @PROFESSIONID, @PROFESSIONDETAILID)
            ";

        public static string updateActivityPeriod = @"UPDATE tblPU6ActivityPeriod set PU6ID=@PU6Id, 
            PUPID = @PUPId, PAYERID = @PayerId, DETEFROM = @DeteFrom, DATETO = @DateTo, 
            ACTIVITYTYPECODE = @ActivityTypeCode, PROFESSIONCODETEXT = @PROFESSIONCODETEXT, 
            PROFESSIONCODE = @ProfessionCode, PROFESSIONSUBCODE = @ProfessionSubCode, 
            PROFESSIONDETAILCODE = @ProfessionDetailCode, COMPLEXDOCTORCODE = @ComplexDoctorCode, 
            IsOKRB = @IsOKRB, SPECIALMARK1 = @SpecialMark1, SPECIALMARK2 = @SpecialMark2, 
            EXTRA1 = @Extra1, EXTRA2 = @Extra2, PPSPROFESSIONID = @VELLABEXProfessionId, 
            PROFESSIONID = @ProfessionId, PROFESSIONDETAILID = @ProfessionDetailId 
            where pu6AID= @pu6AId";

        /// <summary>
        /// Removes a single period by its own id.
        /// </summary>
        public static string deleteActivityPeriod = @"DELETE FROM tblPU6ActivityPeriod where pu6AID = @pu6AId";

        /// <summary>
        /// Returns the number of rows carrying the given id, which is zero or more.
        /// </summary>
        public static string isExitsActivityPeriod = @"select count(*) from tblPU6ActivityPeriod where PU6AId = @PU6AId";

        /// <summary>
        /// Yields one row holding the largest id, or NULL when the table is empty.
        /// SaveActivityPeriod adds 1 to this value.
        /// </summary>
        public static string getMaxPU6AIdCommand = "select max(PU6AId) from tblPU6ActivityPeriod;";


        /// <summary>
        /// Deletes all periods of one PU6 and is the statement run by DeleteActivityPeriods.
        /// </summary>
        public static string deleteActivityPeriodsByPU6Id= "delete from tblPU6ActivityPeriod where PU6Id = @PU6Id;";
        
    }
}
