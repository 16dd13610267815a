/*
 * Looks up pairs of activity type code and tariff. Two methods pick rows of tblVELLABEXReportRow
 * whose report has a reply with vellabexStatus 5. They match each profession field of the model
 * and both special marks, where a NULL column matches a NULL parameter. One of them also drops
 * DELETE rows and requires the row's effective period to overlap a date range. A third method
 * reads profession, special mark and tariff link tables for one quarter, using the OKRB or
 * VELLABEX variant according to IsOKRBProfession. A fourth method reads a single report row by id.
 * Every result row passes through ParseReader.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL
{
    public class PU6ActivityTypeCodeDB : BaseDB, IPU6ActivityTypeCodeDB
    {
        private static string _selectActualActivityCommandText =
               @"select distinct p.activityTypeCode, p.tariff
                                from tblVELLABEXReportRow p
                                inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID
                                inner join tblVELLABEXReply reply on reply.vellabexReportId = r.vellabexReportId and reply.vellabexStatus = 5
                                left join tblprofessiondetail detail on detail.professionDetailId = p.professionDetailId
                                left join tblcomplexdoctor complex on complex.complexdoctorcode = p.complexdoctorcode
                                where (p.rowType <> 'DELETE') and
(ifnull(p.okrbCode, -1) = ifnull(@OkrbCode, -1)) and (ifnull(p.vellabexProfessionId, -1) = ifnull(@VellabexProfessionId, -1)) and
(ifnull(p.professionId, -1) = ifnull(@ProfessionId, -1)) and (ifnull(p.subCode, -1) = ifnull(@SubCode, -1)) and
(ifnull(p.professionDetailId, -1) = ifnull(@ProfessionDetailId, -1)) and (ifnull(p.complexDoctorCode, -1) = ifnull(@ComplexDoctorCode, -1)) and
CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END <= ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) and
(
(CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END >= @StartDate and CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END <= @EndDate ) or
(ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) >= @StartDate and ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) <= @EndDate) or
(CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END < @StartDate and ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) > @EndDate)
)";

        /// <summary>
        /// Uses the same field matching as the query above, but without the DELETE exclusion or any
        /// date window. The special mark conditions are appended by the caller.
        /// </summary>
        private static string _selectActualActivityForRejectionFormCommandText =
                @"select distinct p.activityTypeCode, p.tariff
                                from tblVELLABEXReportRow p
                                inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID
                                inner join tblVELLABEXReply reply on reply.vellabexReportId = r.vellabexReportId and reply.vellabexStatus = 5
                                left join tblprofessiondetail detail on detail.professionDetailId = p.professionDetailId
                                left join tblcomplexdoctor complex on complex.complexdoctorcode = p.complexdoctorcode
                                where (ifnull(p.okrbCode, -1) = ifnull(@OkrbCode, -1)) and (ifnull(p.vellabexProfessionId, -1) = ifnull(@VellabexProfessionId, -1)) and
(ifnull(p.professionId, -1) = ifnull(@ProfessionId, -1)) and (ifnull(p.subCode, -1) = ifnull(@SubCode, -1)) and
(ifnull(p.professionDetailId, -1) = ifnull(@ProfessionDetailId, -1)) and (ifnull(p.complexDoctorCode, -1) = ifnull(@ComplexDoctorCode, -1)) ";

        /// <summary>
        /// Keeps only activity type ids 1, 3 and 22 for the given profession and special mark code.
        /// The profession, the special mark and the tariff link must each be valid on some day of
        /// the quarter; a NULL end date counts as open until 2999-12-31. t.part1 is the second
        /// column, which ParseReader reads as the decimal Tariff.
        /// </summary>
        private static string _selectConclusionATC4VELLABEX = "SELECT distinct atc.vellabexActivityTypeCodeShortName, t.part1 from tblVELLABEXProfession p " +
"inner join TBLPPSPROFESSION_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID " +
"inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKID = psm.SPECIALMARKID " +
"inner join tblVELLABEXActivityTypeCode atc on psm.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
"inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
"inner join tblTariff t on t.tariffId = at.tariffId " +
"where atc.vellabexActivityTypeCodeId in (1,3,22) and " +
"(p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and p.professionId = @profId and sm.specialMarkCode = @specialMarkCode " +
"order by atc.vellabexActivityTypeCodeShortName";

        /// <summary>
        /// Same as the VELLABEX variant, except that it reads the OKRB profession tables and joins
        /// the activity type through the short name stored in the link table rather than through
        /// its id.
        /// </summary>
        private static string _selectConclusionATC4OKRB = "SELECT distinct atc.vellabexActivityTypeCodeShortName, t.part1 from tblVELLABEXProfessionOKRB p " +
"inner join TBLPROFESSIONOKRB_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID " +
"inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKID = psm.SPECIALMARKID " +
"inner join tblVELLABEXActivityTypeCode atc on psm.ActivityTypeCode = atc.vellabexActivityTypeCodeShortName " +
"inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
"inner join tblTariff t on t.tariffId = at.tariffId " +
"where atc.vellabexActivityTypeCodeId in (1,3,22) and " +
"(p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) " +
"and p.professionId = @profId and sm.specialMarkCode = @specialMarkCode " +
"order by atc.vellabexActivityTypeCodeShortName";

        /// <summary>
        /// The base query text ends after its date condition, so each special mark test is appended
        /// with a leading "and". When a mark object is null, the column must be NULL instead of
        /// being compared with a parameter.
        /// </summary>
        public List<ActivityTypeCode_Tariff> GetActivityTypeCodes(DateTime startDate, DateTime endDate,
            PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel)
        {
            // Profession must be non-null; ProfessionDetail may be null and is handled below.
            ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
            ProfessionDetailDTO detailDTO = pu6ProfessionModel.Profession.ProfessionDetail;
            List<ActivityTypeCode_Tariff> result = new List<ActivityTypeCode_Tariff>();
            StringBuilder queryText = new StringBuilder(_selectActualActivityCommandText);
            if (pu6SpecialMarkModel.SpecialMark1 != null)
                queryText.Append(" and p.SpecialMark = @SpecialMark1 ");
            else
                queryText.Append(" and p.SpecialMark is NULL ");

            if (pu6SpecialMarkModel.SpecialMark2 != null)
                queryText.Append(" and p.SpecialMark2 = @SpecialMark2 ");
            else
                queryText.Append(" and p.SpecialMark2 is NULL ");

            using (SQLiteCommand command = new SQLiteCommand(queryText.ToString(), GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@StartDate", System.Data.DbType.DateTime, startDate));
                command.Parameters.Add(CreateInputParameter("@EndDate", System.Data.DbType.DateTime, endDate));
                // BaseDTO.Int_NullValue is turned into DBNull so that the ifnull(..., -1)
                // comparison in the query treats it as NULL.
                command.Parameters.Add(CreateInputParameter("@OkrbCode", System.Data.DbType.Int32, professionDTO.OKRBCode != BaseDTO.Int_NullValue ? professionDTO.OKRBCode : (object)DBNull.Value));
                // ProfessionID is bound as @ProfessionId for OKRB professions and as
                // @VellabexProfessionId otherwise. The other parameter is NULL, so only rows with
                // NULL in that column match.
                if (professionDTO.IsOKRBProfession)
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionId", System.Data.DbType.Int32, professionDTO.ProfessionID != BaseDTO.Int_NullValue ? professionDTO.ProfessionID : (object)DBNull.Value));
                    command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", System.Data.DbType.Int32, (object)DBNull.Value));
                }
                else
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionId", System.Data.DbType.Int32, (object)DBNull.Value));
                    command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", System.Data.DbType.Int32, professionDTO.ProfessionID != BaseDTO.Int_NullValue ? professionDTO.ProfessionID : (object)DBNull.Value));
                }
                command.Parameters.Add(CreateInputParameter("@SubCode", System.Data.DbType.Int32, professionDTO.Subcode != BaseDTO.Int_NullValue ? professionDTO.Subcode : (object)DBNull.Value));
                // With no detail, @ProfessionDetailId is NULL and only rows without a profession
                // detail match.
                if (detailDTO != null)
                    command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", System.Data.DbType.Int32, detailDTO.ProfessionDetailID != BaseDTO.Int_NullValue ? detailDTO.ProfessionDetailID : (object)DBNull.Value));
                else
                    command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", System.Data.DbType.Int32, (object)DBNull.Value));
                command.Parameters.Add(CreateInputParameter("@ComplexDoctorCode", System.Data.DbType.Int32, professionDTO.ComplexDoctorCode != BaseDTO.Int_NullValue ? professionDTO.ComplexDoctorCode : (object)DBNull.Value));
                // The special mark parameters are added whether or not the text refers to them. A
                // String_NullValue code is bound as DBNull.
                if (pu6SpecialMarkModel.SpecialMark1 != null)
                    command.Parameters.Add(CreateInputParameter("@SpecialMark1", System.Data.DbType.String, pu6SpecialMarkModel.SpecialMark1.SpecialMarkCode != BaseDTO.String_NullValue ? pu6SpecialMarkModel.SpecialMark1.SpecialMarkCode : (object)DBNull.Value));
                else
                    command.Parameters.Add(CreateInputParameter("@SpecialMark1", System.Data.DbType.String, (object)DBNull.Value));
                if (pu6SpecialMarkModel.SpecialMark2 != null)
                    command.Parameters.Add(CreateInputParameter("@SpecialMark2", System.Data.DbType.String, pu6SpecialMarkModel.SpecialMark2.SpecialMarkCode != BaseDTO.String_NullValue ? pu6SpecialMarkModel.SpecialMark2.SpecialMarkCode : (object)DBNull.Value));
                else
                    command.Parameters.Add(CreateInputParameter("@SpecialMark2", System.Data.DbType.String, (object)DBNull.Value));
                // DISTINCT in the query means each code and tariff pair is added once.
                using (SQLiteDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        ActivityTypeCode_Tariff code = ParseReader(dataReader);
                        result.Add(code);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Binds parameters exactly as GetActivityTypeCodes does, minus the two dates. Because its
        /// query has no date or rowType filter, rows marked DELETE and rows of any period are
        /// included.
        /// </summary>
        public List<ActivityTypeCode_Tariff> GetActivityTypeCodesForRejectionForm(PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel)
        {
            ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
            ProfessionDetailDTO detailDTO = pu6ProfessionModel.Profession.ProfessionDetail;
            List<ActivityTypeCode_Tariff> result = new List<ActivityTypeCode_Tariff>();
            StringBuilder queryText = new StringBuilder(_selectActualActivityForRejectionFormCommandText);
            if (pu6SpecialMarkModel.SpecialMark1 != null)
            {
                queryText.Append(" and p.SpecialMark = @SpecialMark1 ");
            }
            else
            {
                queryText.Append(" and p.SpecialMark is NULL ");
            }
            if (pu6SpecialMarkModel.SpecialMark2 != null)
            {
                queryText.Append(" and p.SpecialMark2 = @SpecialMark2 ");
            }
            else
            {
                queryText.Append(" and p.SpecialMark2 is NULL ");
            }

            using (SQLiteCommand command = new SQLiteCommand(queryText.ToString(), GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@OkrbCode", System.Data.DbType.Int32, professionDTO.OKRBCode != BaseDTO.Int_NullValue ? professionDTO.OKRBCode : (object)DBNull.Value));
                if (professionDTO.IsOKRBProfession)
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionId", System.Data.DbType.Int32, professionDTO.ProfessionID != BaseDTO.Int_NullValue ? professionDTO.ProfessionID : (object)DBNull.Value));
                    command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", System.Data.DbType.Int32, (object)DBNull.Value));
                }
                else
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionId", System.Data.DbType.Int32, (object)DBNull.Value));
                    command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", System.Data.DbType.Int32, professionDTO.ProfessionID != BaseDTO.Int_NullValue ? professionDTO.ProfessionID : (object)DBNull.Value));
                }
                command.Parameters.Add(CreateInputParameter("@SubCode", System.Data.DbType.Int32, professionDTO.Subcode != BaseDTO.Int_NullValue ? professionDTO.Subcode : (object)DBNull.Value));
                if (detailDTO != null)
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", System.Data.DbType.Int32, detailDTO.ProfessionDetailID != BaseDTO.Int_NullValue ? detailDTO.ProfessionDetailID : (object)DBNull.Value));
                }
                else
                {
                    command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", System.Data.DbType.Int32, (object)DBNull.Value));
                }
                command.Parameters.Add(CreateInputParameter("@ComplexDoctorCode", System.Data.DbType.Int32, professionDTO.ComplexDoctorCode != BaseDTO.Int_NullValue ? professionDTO.ComplexDoctorCode : (object)DBNull.Value));
                if (pu6SpecialMarkModel.SpecialMark1 != null)
                {
                    command.Parameters.Add(CreateInputParameter("@SpecialMark1", System.Data.DbType.String, pu6SpecialMarkModel.SpecialMark1.SpecialMarkCode != BaseDTO.String_NullValue ? pu6SpecialMarkModel.SpecialMark1.SpecialMarkCode : (object)DBNull.Value));
                }
                else
                {
                    command.Parameters.Add(CreateInputParameter("@SpecialMark1", System.Data.DbType.String, (object)DBNull.Value));
                }
                if (pu6SpecialMarkModel.SpecialMark2 != null)
                {
                    command.Parameters.Add(CreateInputParameter("@SpecialMark2", System.Data.DbType.String, pu6SpecialMarkModel.SpecialMark2.SpecialMarkCode != BaseDTO.String_NullValue ? pu6SpecialMarkModel.SpecialMark2.SpecialMarkCode : (object)DBNull.Value));
                }
                else
                {
                    command.Parameters.Add(CreateInputParameter("@SpecialMark2", System.Data.DbType.String, (object)DBNull.Value));
                }
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ActivityTypeCode_Tariff code = ParseReader(reader);
                        result.Add(code);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// For example, inYear 2021 and inQuarter 3 give month 7, so firstDayOfQuarter is
        /// 2021-07-01. Adding three months gives 2021-10-01, and subtracting one day gives
        /// 2021-09-30. An inQuarter outside 1–4 yields a month outside 1–12, and the DateTime
        /// constructor throws ArgumentOutOfRangeException.
        /// </summary>
        public List<ActivityTypeCode_Tariff> GetConclusionActivityTypeCodes(PU6ProfessionModel pu6ProfessionModel, PU6SpecialMarkModel pu6SpecialMarkModel, int inYear, int inQuarter)
        {
            ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
            List<ActivityTypeCode_Tariff> result = new List<ActivityTypeCode_Tariff>();
            DateTime firstDayOfQuarter = new DateTime(inYear, (inQuarter - 1) * 3 + 1, 1);
            DateTime lastDayOfQuarter = firstDayOfQuarter.AddMonths(3).AddDays(-1);

            // IsOKRBProfession chooses which profession and link tables are searched; both queries
            // take the same four parameters.
            using (SQLiteCommand command = new SQLiteCommand(professionDTO.IsOKRBProfession ? _selectConclusionATC4OKRB : _selectConclusionATC4VELLABEX, 
                GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@profId", System.Data.DbType.Int32, 
                    professionDTO.ProfessionID != BaseDTO.Int_NullValue ? professionDTO.ProfessionID : (object)DBNull.Value));
                // SpecialMark1 must be non-null here. Its code is bound as is, without converting
                // the String_NullValue sentinel.
                command.Parameters.Add(CreateInputParameter("@specialMarkCode", System.Data.DbType.String, pu6SpecialMarkModel.SpecialMark1.SpecialMarkCode));
                command.Parameters.Add(CreateInputParameter("@firstDayOfQuarter", System.Data.DbType.DateTime, firstDayOfQuarter));
                command.Parameters.Add(CreateInputParameter("@lastDayOfQuarter", System.Data.DbType.DateTime, lastDayOfQuarter));

                using (SQLiteDataReader dataReader = command.ExecuteReader())
                {
                    while (dataReader.Read())
                    {
                        ActivityTypeCode_Tariff code = ParseReader(dataReader);
                        result.Add(code);
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matches at most one report row by its id; only its code and tariff are read.
        /// </summary>
        private static string selectActivityTypeCodeByRowId =
              @"select distinct p.activityTypeCode, p.tariff
                                from tblVELLABEXReportRow p
                                where p.vellabexReportRowId = @vellabexReportRowId";

        /// <summary>
        /// Returns null when no row has the id. Returning from inside both using blocks still
        /// disposes the reader and the command.
        /// </summary>
        public ActivityTypeCode_Tariff GetActivityTypeCodeByRowId(int rowId)
        {
            using (SQLiteCommand command = new SQLiteCommand(selectActivityTypeCodeByRowId, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@vellabexReportRowId", System.Data.DbType.Int32, rowId));
                using (SQLiteDataReader dataReader = command.ExecuteReader())
                {
                    if (dataReader.Read())
                        return ParseReader(dataReader);
                    else
                        return null;
                }
            }
        }

        /// <summary>
        /// Column 0 is the code string and column 1 the decimal tariff, in the order of every
        /// select list above. A NULL column is not read; the property gets BaseDTO.GetNullValue
        /// instead.
        /// </summary>
        private static ActivityTypeCode_Tariff ParseReader(SQLiteDataReader reader)
        {
            ActivityTypeCode_Tariff code = new ActivityTypeCode_Tariff();
            code.ActivityTypeCode = reader.IsDBNull(0) ? BaseDTO.GetNullValue(code.ActivityTypeCode) : reader.GetString(0);
            code.Tariff = reader.IsDBNull(1) ? BaseDTO.GetNullValue(code.Tariff) : reader.GetDecimal(1);
            return code;
        }
    }
}
