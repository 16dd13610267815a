/*
 * Reads profession data from a SQLite database and turns each result row into a PU6ProfessionModel
 * or a ProfessionDTO. GetActualProfession and GetActualProfessionForRejectionForm query report
 * rows joined to replies with status 5, and both use ParseReader, which reads columns by position
 * and so relies on the shared select list of those two queries. GetProfessionsForConclusionForm
 * works out the date range of a quarter, runs two queries one after the other and adds both result
 * sets to one list through ParseReaderByConclusion. Commands and readers are opened on the
 * connection from GetConnection and disposed before each method returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.LIB;
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.DAL {
    /// <summary>
    /// Data access for PU6 professions, built on BaseDB's GetConnection and CreateInputParameter.
    /// </summary>
    public class PU6ProfessionDB : BaseDB, IPU6ProfessionDB {
        private static string _selectActualRowCommandText =
            "select distinct p.okrbCode, p.vellabexProfessionId, p.professionId, p.subCode,\r\n" +
            "                                p.professionDetailID, p.ComplexDoctorCode, p.vellabexProfessionName, \r\n" +
            "                                detail.professionDetailName,\r\n" +
            "                                complex.departmentName, complex.doctorPost,\r\n" +
            "                                p.isProfessionByUse, p.isOKRBProfession, \r\n" +
            "                                detail.PROFESSIONDETAILCODE, detail.PROFESSIONDETAILTYPECODE, detail.PROFESSIONDETAILTYPE \r\n" +
            "                                from tblVELLABEXReportRow p\r\n" +
            "                                inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID\r\n" +
            "                                inner join tblVELLABEXReply reply on reply.vellabexReportId = r.vellabexReportId and reply.vellabexStatus = 5\r\n" +
            "                                left join tblprofessiondetail detail on detail.professionDetailId = p.professionDetailId\r\n" +
            "                                left join tblcomplexdoctor complex on complex.complexdoctorcode = p.complexdoctorcode\r\n" +
            "                                where (p.rowType <> 'DELETE') and\r\n" +
            "CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END <= ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) and\r\n" +
            "(\r\n" +
            "(CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END >= @StartDate and CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END<= @EndDate ) or\r\n" +
            "(ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) >= @StartDate and ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) <= @EndDate) or\r\n" +
            "(CASE WHEN date(r.startDate) > date(p.beginDate) THEN date(r.startDate) ELSE date(p.beginDate) END < @StartDate and ifnull(date(p.cancelDate, '-1 day'), date(p.endDate)) > @EndDate)\r\n" +
            ") order by p.okrbCode, p.subCode";

        /// <summary>
        /// Uses the same columns and joins as the query above, with no rowType or date filter and
        /// no ordering, so 'DELETE' rows are returned too. The columns stay in the same order so
        /// that ParseReader can read rows from both queries.
        /// </summary>
        private static string _selectActualRowForRejectionFormCommandText =
            "select distinct p.okrbCode, p.vellabexProfessionId, p.professionId, p.subCode,\r\n" +
            "                                p.professionDetailID, p.ComplexDoctorCode, p.vellabexProfessionName, \r\n" +
            "                                detail.professionDetailName,\r\n" +
            "                                complex.departmentName, complex.doctorPost,\r\n" +
            "                                p.isProfessionByUse, p.isOKRBProfession, \r\n" +
            "                                detail.PROFESSIONDETAILCODE, detail.PROFESSIONDETAILTYPECODE, detail.PROFESSIONDETAILTYPE \r\n" +
            "                                from tblVELLABEXReportRow p\r\n" +
            "                                inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID\r\n" +
            "                                inner join tblVELLABEXReply reply on reply.vellabexReportId = r.vellabexReportId and reply.vellabexStatus = 5\r\n" +
            "                                left join tblprofessiondetail detail on detail.professionDetailId = p.professionDetailId\r\n" +
            "                                left join tblcomplexdoctor complex on complex.complexdoctorcode = p.complexdoctorcode";

        /// <summary>
        /// Picks professions that have a special mark and an activity type code of 1, 3 or 22
        /// linked to a tariff. Three overlap checks run against the quarter: the profession, the
        /// special mark and the tariff link must each be valid on at least one day of it. A null
        /// end date is treated as open-ended by using a far-future date in its place. Column 8 is
        /// the literal 0, so ParseReaderByConclusion marks these rows as not OKRB.
        /// </summary>
        private static string _selectByConclusionVELLABEX =
            "SELECT distinct p.professionId, p.OKRBCODE, p.SUBCODE, p.OKRBNAME, p.vellabexName, p.BEGINDATE, p.RECEXPIREDATE, " +
            "p.ACTIVITYTYPECODE_BYUSE, 0 as isOKRB from tblVELLABEXProfession p " +
            "inner join TBLPPSPROFESSION_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID " +
            "inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKID = psm.SPECIALMARKID " +
            "inner join tblVELLABEXActivityTypeCode atc on psm.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
            "inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
            "inner join tblTariff t on t.tariffId = at.tariffId where atc.vellabexActivityTypeCodeId in (1,3,22) " +
            "and (p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "order by p.OKRBCODE, p.SUBCODE";

        /// <summary>
        /// Has the same shape as the query above but reads the OKRB tables. Special marks are
        /// joined by code and activity types by short name instead of by id. Column 4 is an empty
        /// string, column 7 is 0, so ByUse is false, and column 8 is 1, so IsOKRBProfession is
        /// true. The alias PPSNAME does not matter because columns are read by position.
        /// </summary>
        private static string _selectByConclusionOKRB =
            "SELECT distinct p.professionId, p.OKRBCODE, p.SUBCODE, p.OKRBNAME, '' as PPSNAME, p.BEGINDATE, p.RECEXPIREDATE, " +
            "0 as ACTIVITYTYPECODE_BYUSE, 1 as isOKRB from tblVELLABEXProfessionOKRB p " +
            "inner join TBLPROFESSIONOKRB_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID " +
            "inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKCode = psm.SPECIALMARKCode " +
            "inner join tblVELLABEXActivityTypeCode atc on psm.ActivityTypeCode = atc.vellabexActivityTypeCodeShortName " +
            "inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId " +
            "inner join tblTariff t on t.tariffId = at.tariffId where atc.vellabexActivityTypeCodeId in (1,3,22) " +
            "and (p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) " +
            "order by p.OKRBCODE, p.SUBCODE";

        /// <summary>
        /// Binds the requested range to the query above and maps each row with ParseReader. The
        /// list is empty when no rows match.
        /// </summary>
        public List<PU6ProfessionModel> GetActualProfession(DateTime startDate, DateTime endDate) {
            List<PU6ProfessionModel> professions = new List<PU6ProfessionModel>();

            using (SQLiteCommand command = new SQLiteCommand(_selectActualRowCommandText, GetConnection())) {
                command.Parameters.Add(CreateInputParameter("@StartDate", DbType.DateTime, startDate));
                command.Parameters.Add(CreateInputParameter("@EndDate", DbType.DateTime, endDate));

                using (SQLiteDataReader reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        PU6ProfessionModel model = ParseReader(reader);
                        professions.Add(model);
                    }
                }
            }

            return professions;
        }

        public List<ProfessionDTO> GetProfessionsForConclusionForm(int inYear, int inQuarter) {
            List<ProfessionDTO> professions = new List<ProfessionDTO>();
            // The quarter number maps to its first month, so quarter 3 gives month 7. A quarter
            // outside 1 to 4 gives month 13 or above, or month -2 or below, and the DateTime
            // constructor throws ArgumentOutOfRangeException.
            DateTime firstDayOfQuarter = new DateTime(inYear, (inQuarter - 1) * 3 + 1, 1);
            // Adding three months gives the first day of the next quarter, and one day less gives
            // the last day of this one. For quarter 4, month 10 becomes month 1 of the next year,
            // and stepping back one day gives the 31st of month 12.
            DateTime lastDayOfQuarter = firstDayOfQuarter.AddMonths(3).AddDays(-1);
            using (SQLiteCommand command = new SQLiteCommand(_selectByConclusionVELLABEX, GetConnection())) {
                command.Parameters.Add(CreateInputParameter("@firstDayOfQuarter", DbType.DateTime, firstDayOfQuarter));
                command.Parameters.Add(CreateInputParameter("@lastDayOfQuarter", DbType.DateTime, lastDayOfQuarter));
                using (SQLiteDataReader reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        ProfessionDTO p = ParseReaderByConclusion(reader);
                        professions.Add(p);
                    }
                }
            }

            // The OKRB rows are added after the first set and the list is not sorted again. The
            // result therefore holds all rows of the first query and then all rows of the second,
            // each group in code and subcode order. Rows that appear in both queries are not
            // merged.
            using (SQLiteCommand command = new SQLiteCommand(_selectByConclusionOKRB, GetConnection())) {
                command.Parameters.Add(CreateInputParameter("@firstDayOfQuarter", DbType.DateTime, firstDayOfQuarter));
                command.Parameters.Add(CreateInputParameter("@lastDayOfQuarter", DbType.DateTime, lastDayOfQuarter));
                using (SQLiteDataReader reader = command.ExecuteReader()) {
                    while (reader.Read()) {
                        ProfessionDTO p = ParseReaderByConclusion(reader);
                        professions.Add(p);
                    }
                }
            }

            return professions;
        }

        /// <summary>
        /// Reads one row of either conclusion query by column position. Nullable columns become the
        /// BaseDTO null values. Column 0 is read as a decimal without a null check.
        /// </summary>
        private static ProfessionDTO ParseReaderByConclusion(SQLiteDataReader reader) {
            ProfessionDTO profession = new ProfessionDTO();
            profession.ProfessionID = Convert.ToInt32(reader.GetDecimal(0));
            profession.OKRBCode = reader.IsDBNull(1) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetInt32(1));
            profession.Subcode = reader.IsDBNull(2) ? BaseDTO.Int_NullValue : reader.GetInt32(2);
            profession.OKRBName = reader.IsDBNull(3) ? BaseDTO.String_NullValue : reader.GetString(3);
            profession.VELLABEXName = reader.IsDBNull(4) ? BaseDTO.String_NullValue : reader.GetString(4);
            profession.BeginDate = reader.IsDBNull(5) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(5);
            profession.RecExpireDate = reader.IsDBNull(6) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(6);
            // Only an exact 1 counts as by-use. Null or any other number gives false.
            int activityTypeCodeByUseNumber = reader.IsDBNull(7) ? 0 : reader.GetInt32(7);
            profession.ByUse = activityTypeCodeByUseNumber == 1;
            int isOKRBNumber = reader.IsDBNull(8) ? 0 : reader.GetInt32(8);
            profession.IsOKRBProfession = isOKRBNumber == 1;
            return profession;
        }

        /// <summary>
        /// Builds one model from a report-row query. The model holds a ProfessionDTO, a detail that
        /// is attached only when its id is present, and a complex doctor that is built only when
        /// its code is present.
        /// </summary>
        private static PU6ProfessionModel ParseReader(SQLiteDataReader reader) {
            PU6ProfessionModel model = new PU6ProfessionModel();
            ProfessionDTO profession = new ProfessionDTO();
            ProfessionDetailDTO professionDetailDTO = new ProfessionDetailDTO();
            profession.IsOKRBProfession = false;
            profession.OKRBCode = reader.IsDBNull(0) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetInt32(0));
            // The vellabexProfessionId in column 1 is used first. Only when it is null does the
            // professionId in column 2 supply the id.
            profession.ProfessionID = Convert.ToInt32(reader.IsDBNull(1) ? reader.GetDecimal(2) : reader.GetDecimal(1));
            profession.Subcode = reader.IsDBNull(3) ? BaseDTO.Int_NullValue : reader.GetInt32(3);
            profession.ComplexDoctorCode = reader.IsDBNull(5) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(5));
            // A code of zero counts as no code. It is replaced with the value that
            // BaseDTO.GetNullValue returns, and the check further down skips both that value and
            // zero.
            if (profession.ComplexDoctorCode == 0) {
                profession.ComplexDoctorCode = BaseDTO.GetNullValue(profession.ComplexDoctorCode);
            }
            // Column 11 decides which name field receives column 6. The other name field is left
            // unset. The false assigned earlier holds only until this line.
            profession.IsOKRBProfession = !reader.IsDBNull(11) && reader.GetBoolean(11);
            if (profession.IsOKRBProfession) {
                profession.OKRBName = reader.IsDBNull(6) ? BaseDTO.String_NullValue : reader.GetString(6);
            }
            else {
                profession.VELLABEXName = reader.IsDBNull(6) ? BaseDTO.String_NullValue : reader.GetString(6);
            }
            // Columns 7 and 12 to 14 come from the left join to tblprofessiondetail, so they are
            // null when no detail row matches and are then given the null values.
            professionDetailDTO.ProfessionDetailID = reader.IsDBNull(4) ? BaseDTO.Int_NullValue : reader.GetInt32(4);
            professionDetailDTO.ProfessionDetailName = reader.IsDBNull(7) ? BaseDTO.String_NullValue : reader.GetString(7);
            professionDetailDTO.ProfessionDetailCode = reader.IsDBNull(12) ? BaseDTO.Int_NullValue : reader.GetInt32(12);
            professionDetailDTO.ProfessionDetailTypeCode = reader.IsDBNull(13) ? BaseDTO.Int_NullValue : reader.GetInt32(13);
            professionDetailDTO.ProfessionDetailType = reader.IsDBNull(14) ? BaseDTO.String_NullValue : reader.GetString(14);
            // The detail code is copied onto the profession even when the detail object is
            // discarded below.
            profession.ProfessionDetailCode = professionDetailDTO.ProfessionDetailCode;
            model.Profession = profession;
            // The detail object is attached only when ProfessionDetailID is not the null value.
            // Otherwise the profession gets null, even if other detail columns had values.
            if (!BaseDTO.IsNullValue(professionDetailDTO.ProfessionDetailID)) {
                model.Profession.ProfessionDetail = professionDetailDTO;
            }
            else {
                model.Profession.ProfessionDetail = null;
            }
            // Department and post come from the left join to tblcomplexdoctor, so they can be null
            // even when the code is set. When the code is absent or zero, model.ComplexDoctor is
            // not assigned here.
            if (!BaseDTO.IsNullValue(profession.ComplexDoctorCode) && profession.ComplexDoctorCode != 0) {
                ComplexDoctorDTO complexDoctorDTO = new ComplexDoctorDTO();
                complexDoctorDTO.ComplexDoctorCode = profession.ComplexDoctorCode;
                complexDoctorDTO.DoctorDepartment = reader.IsDBNull(8) ? BaseDTO.String_NullValue : reader.GetString(8);
                complexDoctorDTO.DoctorPost = reader.IsDBNull(9) ? BaseDTO.String_NullValue : reader.GetString(9);
                model.ComplexDoctor = complexDoctorDTO;
            }

            return model;
        }

        /// <summary>
        /// Takes no parameters and returns every report row that has a status-5 reply, with no
        /// order, including 'DELETE' rows. Each row is mapped with the same ParseReader as
        /// GetActualProfession.
        /// </summary>
        public List<PU6ProfessionModel> GetActualProfessionForRejectionForm() {
            List<PU6ProfessionModel> professions = new List<PU6ProfessionModel>();
            using (SQLiteCommand command = new SQLiteCommand(_selectActualRowForRejectionFormCommandText, GetConnection()))
            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    PU6ProfessionModel model = ParseReader(reader);
                    professions.Add(model);
                }
            }

            return professions;
        }
    }
}
