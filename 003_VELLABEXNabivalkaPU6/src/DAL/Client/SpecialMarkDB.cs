/*
 * Reads special marks (special indicators) and their links to professions from the program's
 * SQLite tables. Each query text starts with the shared SelectCmd prefix. The two that return
 * marks pass their command to ReadSpecialMarks, which maps columns by position and turns database
 * nulls into BaseDTO null values. The other two query the link table directly, for a count and for
 * the validity period of one link.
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
    /// <summary>
    /// Справочник особых показателей (специальных отметок) и их связей с профессиями по перечню
    /// </summary>
    public class SpecialMarkDB : BaseDB, ISpecialMarkDB
    {
        /// <summary>
        /// ReadSpecialMarks reads these columns by ordinal 0 to 7, so their order must not change;
        /// the trailing space lets the WHERE clauses below be appended directly.
        /// </summary>
        private const string SelectCmd =
            "SELECT sm.specialMarkId, sm.specialMarkCode, sm.isOKRBSpecialMark, sm.implementationDate, sm.exclusionDate, " +
            "sm.docNum, sm.paragraphNum, sm.resolution " +
            "FROM tblVELLABEXSpecialMark sm ";

        /// <summary>
        /// A mark qualifies when any of its links to a profession with this OKRB code overlaps the
        /// quarter: the link starts no later than LastDay, and it expires no earlier than FirstDay,
        /// with a missing expiry read as 2999-12-31, i.e. still open. The IN subquery returns a
        /// mark once even when several links match.
        /// </summary>
        private const string SelectByProfessionCmd = SelectCmd +
            "WHERE sm.specialMarkId IN (SELECT psm.specialMarkId FROM TBLPPSPROFESSION_SPECIALMARK psm " +
            "  INNER JOIN tblVELLABEXProfession p ON p.professionId = psm.professionId " +
            "  WHERE p.OKRBCode = @ProfessionCode " +
            "    AND date(psm.beginDate) <= date(@LastDay) AND ifnull(date(psm.recExpireDate), '2999-12-31') >= date(@FirstDay)) " +
            "ORDER BY sm.specialMarkCode";

        private const string SelectByCodeCmd = SelectCmd + "WHERE sm.specialMarkCode = @SpecialMarkCode";

        private const string CountEnabledCmd =
            "SELECT count(*) FROM TBLPPSPROFESSION_SPECIALMARK psm " +
            "  INNER JOIN tblVELLABEXProfession p ON p.professionId = psm.professionId " +
            "  INNER JOIN tblVELLABEXActivityTypeCode atc ON atc.vellabexActivityTypeCodeId = psm.vellabexActivityTypeCodeId " +
            "WHERE psm.specialMarkId = @SpecialMarkId AND p.OKRBCode = @OkrbCode " +
            "  AND ifnull(p.subcode, -1) = ifnull(@Subcode, -1) " +
            "  AND atc.vellabexActivityTypeCodeShortName = @ActivityTypeCode";

        /// <summary>
        /// The query has no ORDER BY, so when several links exist the caller gets whichever row the
        /// database returns first.
        /// </summary>
        private const string SelectRelationPeriodCmd =
            "SELECT psm.beginDate, psm.recExpireDate FROM TBLPPSPROFESSION_SPECIALMARK psm " +
            "WHERE psm.specialMarkId = @SpecialMarkId AND psm.professionId = @ProfessionId";

        public List<SpecialMarkDTO> GetSpecialMarks(int professionCode, int quarter, int year)
        {
            // Example: quarter 3 of 2024 gives month (3 - 1) * 3 + 1 = 7, so FirstDay is 1 July
            // 2024 and LastDay is 1 October minus one day, 30 September. A quarter outside 1 to 4
            // gives a month outside 1 to 12, and the DateTime constructor throws
            // ArgumentOutOfRangeException.
            DateTime firstDay = new DateTime(year, (quarter - 1) * 3 + 1, 1);
            using (SQLiteCommand command = new SQLiteCommand(SelectByProfessionCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ProfessionCode", DbType.Int32, professionCode));
                command.Parameters.Add(CreateInputParameter("@FirstDay", DbType.DateTime, firstDay));
                command.Parameters.Add(CreateInputParameter("@LastDay", DbType.DateTime, firstDay.AddMonths(3).AddDays(-1)));
                return ReadSpecialMarks(command);
            }
        }

        public SpecialMarkDTO GetSpecialMark(string specialMarkCode)
        {
            using (SQLiteCommand command = new SQLiteCommand(SelectByCodeCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@SpecialMarkCode", DbType.String, specialMarkCode));
                var specialMarks = ReadSpecialMarks(command);
                // If several rows share the code, only the first is returned; if none exists, null
                // is returned.
                return specialMarks.Count > 0 ? specialMarks[0] : null;
            }
        }

        public bool IsSpecialMarkEnabledForVELLABEXProfession(int specialMarkId, int okrbCode, int subcode, string activityTypeCode)
        {
            using (SQLiteCommand command = new SQLiteCommand(CountEnabledCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@SpecialMarkId", DbType.Int32, specialMarkId));
                command.Parameters.Add(CreateInputParameter("@OkrbCode", DbType.Int32, okrbCode));
                // A subcode equal to the BaseDTO null value is sent as DBNull, so it matches
                // professions without a subcode through the ifnull in CountEnabledCmd.
                command.Parameters.Add(CreateInputParameter("@Subcode", DbType.Int32, BaseDTO.IsNullValue(subcode) ? DBNull.Value : (object)subcode));
                command.Parameters.Add(CreateInputParameter("@ActivityTypeCode", DbType.String, activityTypeCode));
                // The mark counts as enabled if at least one link row matches.
                return Convert.ToInt32(command.ExecuteScalar()) > 0;
            }
        }

        public Period GetProfessionToSpMarkRelationPeriod(int specialMarkId, int professionId)
        {
            using (SQLiteCommand command = new SQLiteCommand(SelectRelationPeriodCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@SpecialMarkId", DbType.Int32, specialMarkId));
                command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32, professionId));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // Null means the mark and the profession are not linked.
                    if (!reader.Read()) return null;
                    // A missing begin date becomes the BaseDTO null date, and a missing expiry
                    // becomes DateTime.MaxValue, so the period has no end.
                    return new Period(reader.IsDBNull(0) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(0),
                                      reader.IsDBNull(1) ? DateTime.MaxValue : reader.GetDateTime(1));
                }
            }
        }

        /// <summary>
        /// The caller owns the command and disposes of it; only the reader is disposed of here.
        /// </summary>
        private static List<SpecialMarkDTO> ReadSpecialMarks(SQLiteCommand command)
        {
            var result = new List<SpecialMarkDTO>();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    var specialMark = new SpecialMarkDTO();
                    specialMark.SpecialMarkId = reader.GetInt32(0);
                    specialMark.SpecialMarkCode = reader.GetString(1);
                    // The flag is true only when the column is not null and holds exactly 1.
                    specialMark.IsOKRBSpecialMark = !reader.IsDBNull(2) && reader.GetInt32(2) == 1;
                    specialMark.BeginDate = reader.IsDBNull(3) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(3);
                    specialMark.RecExpireDate = reader.IsDBNull(4) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(4);
                    specialMark.DocNum = reader.IsDBNull(5) ? BaseDTO.String_NullValue : reader.GetString(5);
                    specialMark.ParagraphNum = reader.IsDBNull(6) ? BaseDTO.String_NullValue : reader.GetString(6);
                    specialMark.Resolution = reader.IsDBNull(7) ? BaseDTO.String_NullValue : reader.GetString(7);
                    result.Add(specialMark);
                }
            }
            return result;
        }
    }
}
