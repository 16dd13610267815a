/*
 * Looks up one profession record in SQLite, either in tblVELLABEXProfession or in
 * tblVELLABEXProfessionOKRB, as chosen by the isOKRBProfession flag. Each public lookup appends
 * AND conditions to one of two base SELECT strings and binds parameters. It then hands the command
 * to the private reader for that table, which maps every result row into a ProfessionDTO. The two
 * GetProfession overloads treat the row count differently: the code/subcode lookup returns null
 * when nothing matches, while the id lookup throws unless exactly one row comes back.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using VELLABEX.Domain.PU6.DAL;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class ProfessionDB : BaseDB, IProfessionDB
    {
        /// <summary>
        /// Base query for tblVELLABEXProfession. The trailing WHERE 1 = 1 lets callers append
        /// conditions that all start with AND, without tracking whether a condition came before.
        /// The column order here fixes the reader indexes 0–7 used in GetVELLABEXProfessions, so
        /// adding or moving a column means changing that method too.
        /// </summary>
        private const string selectVELLABEXProfessions = @"SELECT p.professionId,
            p.OKRBCode,
            p.subcode,
            p.OKRBName,
            p.vellabexName,
            p.ACTIVITYTYPECODE_BYUSE,
            beginDate,
            recExpireDate 
            FROM tblVELLABEXProfession AS p 
            WHERE 1 = 1 ";

        /// <summary>
        /// Same pattern for tblVELLABEXProfessionOKRB, but without vellabexName and the by-use
        /// column, so its columns map to indexes 0–5 in GetOKRBProfessions.
        /// </summary>
        private const string selectOKRBProfessions = @"SELECT p.professionId,
            p.OKRBCode,
            p.subcode,
            p.OKRBName,
            beginDate,
            recExpireDate 
            FROM tblVELLABEXProfessionOKRB AS p 
            WHERE 1 = 1 ";

        /// <summary>
        /// Returns the single profession with this code and subcode, null when none matches, and
        /// throws ApplicationException when more than one matches.
        /// </summary>
        public ProfessionDTO GetProfession(int okrbCode, int subcode, bool isOKRBProfession)
        {
            // Rejects an okrbCode that BaseDTO.IsNullValue reports as empty before any SQL is
            // built.
            if (BaseDTO.IsNullValue(okrbCode))
                throw new ArgumentException("okrbCode не может быть пустым");

            ProfessionDTO profession = null;

            // Ищем запись для интервала от recStartDate до current_timestamp
            string query = !isOKRBProfession ? selectVELLABEXProfessions : selectOKRBProfessions;
            
            // Both base strings end with a space, so the appended clause joins without running
            // into the previous token.
            query += "and okrbCode = @okrbCode ";

            // A subcode of 0 and a null-marker subcode are handled alike: both add "(subCode is
            // null or subCode = 0)", so stored rows in either form match. For example, okrbCode
            // 1234 with subcode 5 adds "subCode = @subcode", while subcode 0 adds the null-or-zero
            // test.
            if (!BaseDTO.IsNullValue(subcode) && subcode != 0)
            {
                query += " and subCode = @subcode ";
            }
            else
            {
                query += " and (subCode is null or subCode = 0) ";
            }

            using (SQLiteCommand command = new SQLiteCommand(query, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@okrbCode", DbType.Int32 , okrbCode));
                if (!BaseDTO.IsNullValue(subcode))
                    command.Parameters.Add(CreateInputParameter("@subcode", DbType.Int32, subcode));

                List<ProfessionDTO> professions = !isOKRBProfession ? GetVELLABEXProfessions(command) : GetOKRBProfessions(command);

                // Several matches make the code/subcode pair ambiguous, so the caller gets an
                // exception naming the row count instead of one of the rows.
                if (professions.Count > 1)
                    throw new ApplicationException(string.Format("GetProfession returns {0} rows", professions.Count));

                if (professions.Count == 1)
                    profession = professions[0];
            }
            return profession;
        }

        /// <summary>
        /// Fetches a profession by its id from the chosen table. Unlike the code lookup, zero rows
        /// is also an error here, so the ApplicationException message reports either 0 or the
        /// duplicate count.
        /// </summary>
        public ProfessionDTO GetProfession(int professionId, bool isOKRBProfession)
        {
            ProfessionDTO profession;

            string query = !isOKRBProfession ? selectVELLABEXProfessions : selectOKRBProfessions;

            query += "AND p.professionId = @ProfessionId ";

            using (SQLiteCommand command = new SQLiteCommand(query, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32, professionId));

                List<ProfessionDTO> professions = !isOKRBProfession ?  GetVELLABEXProfessions(command) : GetOKRBProfessions(command);

                if (professions.Count == 1)
                    profession = professions[0];
                else
                    throw new ApplicationException(String.Format("GetProfession returns {0} rows", professions.Count));
            }
            return profession;
        }

        /// <summary>
        /// This client store does not provide the lookup; any call throws NotSupportedException.
        /// </summary>
        public List<string> GetOkrb2017Codes(int vellabexProfessionId)
        {
            throw new NotSupportedException();
        }

        #region private methods

        /// <summary>
        /// Reads every row from the command into ProfessionDTOs, using the column order of
        /// selectVELLABEXProfessions. A NULL column gets the BaseDTO null marker for that property,
        /// chosen by passing the property's current value to GetNullValue so the overload fits the
        /// property type.
        /// </summary>
        private static List<ProfessionDTO> GetVELLABEXProfessions(SQLiteCommand command)
        {
            ProfessionDTO profession;
            List<ProfessionDTO> professions = new List<ProfessionDTO>();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    profession = new ProfessionDTO();
                    // professionId is read as a decimal and converted with Convert.ToInt32, which
                    // rounds to the nearest integer and throws OverflowException outside the int
                    // range.
                    profession.ProfessionID =
                        reader.IsDBNull(0)
                            ? BaseDTO.GetNullValue(profession.ProfessionID)
                            : Convert.ToInt32(reader.GetDecimal(0));
                    profession.OKRBCode =
                        reader.IsDBNull(1) ? BaseDTO.GetNullValue(profession.OKRBCode) : reader.GetInt32(1);
                    profession.Subcode =
                        reader.IsDBNull(2)
                            ? BaseDTO.GetNullValue(profession.Subcode)
                            : reader.GetInt16(2);
                    profession.OKRBName =
                        reader.IsDBNull(3)
                            ? BaseDTO.GetNullValue(profession.OKRBName)
                            : reader.GetString(3);
                    profession.VELLABEXName =
                        reader.IsDBNull(4)
                            ? BaseDTO.GetNullValue(profession.VELLABEXName)
                            : reader.GetString(4);
                    // ByUse is true only when the stored value is exactly 1; NULL, 0 or any other
                    // number gives false.
                    profession.ByUse = !reader.IsDBNull(5) && reader.GetInt16(5) == 1;
                    profession.BeginDate =
                        reader.IsDBNull(6)
                            ? BaseDTO.GetNullValue(profession.BeginDate)
                            : reader.GetDateTime(6);
                    // A missing expiry date becomes DateTime.MaxValue, so date comparisons treat
                    // the record as having no end without needing a null check.
                    profession.RecExpireDate =
                        reader.IsDBNull(7) ? DateTime.MaxValue : reader.GetDateTime(7);
                    // Records which table the DTO came from, matching the isOKRBProfession
                    // argument that chose this reader.
                    profession.IsOKRBProfession = false;
                    professions.Add(profession);
                }
            }
            return professions;
        }

        /// <summary>
        /// Mirrors GetVELLABEXProfessions for the OKRB table. Indexes after OKRBName shift down
        /// because this table has no vellabexName or by-use column, so VELLABEXName and ByUse are
        /// not assigned here. CommandBehavior.SingleResult tells the provider that only one result
        /// set is expected.
        /// </summary>
        private static List<ProfessionDTO> GetOKRBProfessions(SQLiteCommand command)
        {
            ProfessionDTO profession;
            List<ProfessionDTO> professions = new List<ProfessionDTO>();
            using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    profession = new ProfessionDTO();
                    profession.ProfessionID =
                        reader.IsDBNull(0)
                            ? BaseDTO.GetNullValue(profession.ProfessionID)
                            : Convert.ToInt32(reader.GetDecimal(0));
                    profession.OKRBCode =
                        reader.IsDBNull(1) ? BaseDTO.GetNullValue(profession.OKRBCode) : reader.GetInt32(1);
                    profession.Subcode =
                        reader.IsDBNull(2)
                            ? BaseDTO.GetNullValue(profession.Subcode)
                            : reader.GetInt16(2);
                    profession.OKRBName =
                        reader.IsDBNull(3)
                            ? BaseDTO.GetNullValue(profession.OKRBName)
                            : reader.GetString(3);
                    profession.BeginDate =
                        reader.IsDBNull(4)
                            ? BaseDTO.GetNullValue(profession.BeginDate)
                            : reader.GetDateTime(4);
                    profession.RecExpireDate =
                        reader.IsDBNull(5) ? DateTime.MaxValue : reader.GetDateTime(5);
                    profession.IsOKRBProfession = true;
                    professions.Add(profession);
                }
            }
            return professions;
        }

        #endregion
    }
}
