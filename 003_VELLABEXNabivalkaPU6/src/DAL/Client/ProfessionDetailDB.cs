/*
 * Reads profession detail rows from the tblProfessionDetail SQLite table and turns them into DTOs,
 * putting BaseDTO null markers in place of database nulls. Each public query adds its filter to
 * the shared SELECT text and ordering, binds its parameters, and passes the command to one reader
 * routine. Results of the lookups by id and by type code are kept in static dictionaries shared by
 * all instances, so each key reaches the database once per process. The lookup by code plus type
 * code queries every time. Cached DTOs and lists are handed back as they are, so all callers share
 * the same objects.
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
    public class ProfessionDetailDB : BaseDB, IProfessionDetailDB
    {
        #region SelectCmd

        /// <summary>
        /// WHERE 1 = 1 lets each query append its conditions starting with AND, without checking
        /// whether a condition is the first one.
        /// </summary>
        private const string
            SelectCmd = "SELECT professionDetailId, professionDetailCode, professionDetailTypeCode,        professionDetailName, professionDetailType FROM tblProfessionDetail WHERE 1 = 1 ";

        #endregion

        #region Sort

        private const string
            Sort = "ORDER BY professionDetailId";

        #endregion

        #region GetProfessionDetails

        /// <summary>
        /// Columns are read by position, so the order 0 to 4 here must match the column list in
        /// SelectCmd. A query that finds no rows gives an empty list, not null.
        /// </summary>
        private static List<ProfessionDetailDTO> GetProfessionDetails(SQLiteCommand command)
        {
            List<ProfessionDetailDTO> list = new List<ProfessionDetailDTO>();

            using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    ProfessionDetailDTO professionDetail = new ProfessionDetailDTO();

                    professionDetail.ProfessionDetailID = reader.IsDBNull(0) ? BaseDTO.Int_NullValue : reader.GetInt32(0);
                    professionDetail.ProfessionDetailCode = reader.IsDBNull(1) ? BaseDTO.Int_NullValue : reader.GetInt32(1);
                    professionDetail.ProfessionDetailTypeCode = reader.IsDBNull(2) ? BaseDTO.Int_NullValue : reader.GetInt32(2);
                    professionDetail.ProfessionDetailName = reader.IsDBNull(3) ? BaseDTO.String_NullValue : reader.GetString(3);
                    professionDetail.ProfessionDetailType = reader.IsDBNull(4) ? BaseDTO.String_NullValue : reader.GetString(4);

                    list.Add(professionDetail);
                }
            }

            return list;
        }

        #endregion

        /// <summary>
        /// These dictionaries are static, so every instance shares them for the life of the
        /// process. Nothing in this class removes entries once they are added.
        /// </summary>
        private static readonly Dictionary<int, ProfessionDetailDTO> DictProfessionDetailById = new Dictionary<int, ProfessionDetailDTO>();

        private static readonly Dictionary<int, List<ProfessionDetailDTO>> DictProfessionDetailsByTypeCode = new Dictionary<int, List<ProfessionDetailDTO>>();

        #region GetProfessionDetailById

        public ProfessionDetailDTO GetProfessionDetailById(int professionDetailId)
        {
            ProfessionDetailDTO professionDetail;

            if (DictProfessionDetailById.TryGetValue(professionDetailId, out professionDetail))
            {
                return professionDetail;
            }

            using (SQLiteCommand command = new SQLiteCommand(SelectCmd + "AND professionDetailId = @ProfessionDetailId " + Sort, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", DbType.Int32, professionDetailId));

                List<ProfessionDetailDTO> list = GetProfessionDetails(command);

                // An id that matches no row, or more than one row, throws. Nothing is cached in
                // that case, so the next call with the same id queries again.
                if (list.Count == 1)
                {
                    professionDetail = list[0];

                    DictProfessionDetailById.Add(professionDetailId, professionDetail);
                }
                else
                    throw new ApplicationException(string.Format("GetProfessionDetailById returns {0} rows", list.Count));
            }

            return professionDetail;
        }

        #endregion

        #region GetProfessionDetailsByTypeCode

        public List<ProfessionDetailDTO> GetProfessionDetailsByTypeCode(int professionDetailTypeCode)
        {
            List<ProfessionDetailDTO> list;

            if (DictProfessionDetailsByTypeCode.TryGetValue(professionDetailTypeCode, out list))
            {
                return list;
            }

            using (SQLiteCommand command = new SQLiteCommand(SelectCmd + "AND professionDetailTypeCode = @ProfessionDetailTypeCode " + Sort, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ProfessionDetailTypeCode", DbType.Int32, professionDetailTypeCode));

                list = GetProfessionDetails(command);

                // Empty lists are cached as well, so a type code with no rows is not queried a
                // second time.
                DictProfessionDetailsByTypeCode.Add(professionDetailTypeCode, list);
            }

            return list;
        }

        #endregion

        #region GetProfessionDetail

        public ProfessionDetailDTO GetProfessionDetail(int professionDetailCode, int professionDetailTypeCode)
        {
            List<ProfessionDetailDTO> list;
            // This lookup is not cached. Because of the ORDER BY professionDetailId, if several
            // rows match, the row with the lowest id comes first.
            using (SQLiteCommand command = new SQLiteCommand(SelectCmd + " and professionDetailTypeCode = @ProfessionDetailTypeCode " + " and professionDetailCode = @ProfessionDetailCode " + Sort, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ProfessionDetailTypeCode", DbType.Int32, professionDetailTypeCode));
                command.Parameters.Add(CreateInputParameter("@ProfessionDetailCode", DbType.Int32, professionDetailCode));

                list = GetProfessionDetails(command);
            }
            // Gives null when no row matches, where GetProfessionDetailById would throw. Any rows
            // after the first are ignored.
            return list.Count > 0 ? list[0] : null;
        }

        #endregion
    }
}
