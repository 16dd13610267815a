/*
 * Reads report rows from tblVELLABEXReportRow joined to their report, mapping each row through
 * ParseReader, which every loader shares along with the column order of _selectRowCommandText.
 * Single-row lookups choose a row by id with or without a cancel date. The list methods load one
 * report's rows, all rows of reports whose reply is OK or absent, or those rows whose effective
 * date range overlaps a period. The class also returns combined periods from PeriodDB, runs two
 * bulk normalising updates, and lists the years covered by row dates for the archive.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

#endregion

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class VELLABEXRowDB : BaseDB, IPPSRowDB
    {
        #region fields

        /// <summary>
        /// Base SELECT shared by all row loaders. ParseReader reads columns by position, from index
        /// 0 (vellabexReportRowID) to 33 (CertificationOrderNum). r.startDate appears twice, at 23
        /// and 26, and fills both ReportStartDate and StartDate. The string ends after the join
        /// with no WHERE, so callers append " where ...".
        /// </summary>
        private string _selectRowCommandText =
            @"select p.vellabexReportRowID, p.orderNum,
                                p.reason, p.okrbCode, p.payerSubDivision, p.specialMark, p.activityTypeCode, p.Tariff,
                                p.vellabexProfessionName, p.reasonID, p.subDivisionCode, p.subCode, p.vellabexReportId, 
                                p.vellabexProfessionId, p.professionId, p.professionDetailID, p.specialMark2,
                                p.workPlacesAmount, p.beginDate, p.endDate, p.rowType, p.cancelDate, p.parentID, 
                                r.startDate, p.deletedByRow, r.isClosed, r.StartDate, p.complexDoctorCode,
                                p.isProfessionByUse, p.deletedByReportNum, p.payerSubdivisionId, p.isOKRBProfession, p.CertificationOrderDate, p.CertificationOrderNum
                                from tblVELLABEXReportRow p inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID ";

        #endregion

        #region public methods

        /// <summary>
        /// Возвращает строку, по которой была произведена выгрузка в ПУ6.
        /// Строка может содержать или цепочку вставок и удалений или цепочку вставок и отмен.
        /// Поиск строки осуществляется: 
        ///     1) если существует вставка без отмены, то возвращает её; 
        ///     2) если существует вставка с отменой, то возвращает строку, на которой произведена отмена.
        /// </summary>
        /// <returns></returns>
        public VELLABEXRowDTO LoadRow(int rowId)
        {
            // A row without a cancel date takes priority; the cancelled version is looked up only
            // when no such row exists.
            VELLABEXRowDTO row = LoadRowWithNoCancelDate(rowId);
            if (row == null)
            {
                row = LoadRowWithCancelDate(rowId);
            }
            return row;
        }

        /// <summary>
        /// Возвращает строку, по которой была произведена выгрузка в ПУ6
        /// Не загружает строки из будущих отчетов
        /// </summary>
        /// <returns></returns>
        public VELLABEXRowDTO LoadRow(int rowID, int reportID)
        {
            // The strict less-than excludes the given report as well as later ones; for example,
            // reportID 10 searches only reports with ids below 10. With no ORDER BY, the row kept
            // by ExecuteLoadRowSQL depends on SQLite's scan order when several match.
            var commandText = _selectRowCommandText + @" where vellabexReportRowId = " + rowID +
                              " and p.vellabexReportID <" + reportID;
            VELLABEXRowDTO row = ExecuteLoadRowSQL(commandText);
            return row;
        }

        /// <summary>
        /// Возвращает строку, по которой была произведена вставка и отмена в ПУ6
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public VELLABEXRowDTO LoadRowWithCancelDate(int rowId)
        {
            // The rows are ordered by report id and then row id, both descending, and
            // ExecuteLoadRowSQL keeps the last row it reads. The row returned is therefore the
            // match with the lowest report id.
            var commandText = _selectRowCommandText + @" where vellabexReportRowId = " + rowId +
                              " and cancelDate is not null order by p.vellabexReportID desc, vellabexReportRowID desc";
            VELLABEXRowDTO row = ExecuteLoadRowSQL(commandText);
            return row;
        }

        /// <summary>
        /// Возвращает строку, по которой была произведена вставка или вставка и удаление в ПУ6
        /// </summary>
        /// <param name="rowId"></param>
        /// <returns></returns>
        public VELLABEXRowDTO LoadRowWithNoCancelDate(int rowId)
        {
            // Matches every version of the row id whose cancelDate is NULL; if there are several,
            // ExecuteLoadRowSQL keeps the last one read.
            var commandText = _selectRowCommandText + @" where vellabexReportRowId = " + rowId +
                              " and cancelDate is null";
            VELLABEXRowDTO row = ExecuteLoadRowSQL(commandText);
            return row;
        }

        /// <summary>
        /// Parses every result row but keeps only the last one read, returning null when the query
        /// yields no rows.
        /// </summary>
        private VELLABEXRowDTO ExecuteLoadRowSQL(string commandText)
        {
            VELLABEXRowDTO row = null;
            using (var cmd = new SQLiteCommand(commandText, GetConnection()))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                        row = ParseReader(reader);
                }
            }
            return row;
        }

        public int GetRowsCount()
        {
            // Stays -1 only if the count query yields no row at all; a NULL count becomes the
            // BaseDTO null marker.
            int count = -1;
            const string query = "select count(*) from tblVELLABEXReportRow";
            using (SQLiteCommand cmd = new SQLiteCommand(query, GetConnection()))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        count = reader.IsDBNull(0) ? BaseDTO.GetNullValue(count) : reader.GetInt32(0);
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Loads all rows of one report, in whatever order SQLite returns them, and returns an
        /// empty list when none exist.
        /// </summary>
        public List<VELLABEXRowDTO> LoadReportRows(int reportID)
        {
            string query = _selectRowCommandText + " where p.vellabexReportId = " + reportID;
            List<VELLABEXRowDTO> rows = new List<VELLABEXRowDTO>();
            using (SQLiteCommand cmd = new SQLiteCommand(query, GetConnection()))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        VELLABEXRowDTO row = ParseReader(reader);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        /// <summary>
        /// The left join keeps rows whose report has no reply, and ifnull turns their missing
        /// status into OK. Those rows therefore pass the filter together with rows of OK replies,
        /// while rows of ERROR replies are dropped. A report with several reply rows would
        /// contribute each of its rows once per reply.
        /// </summary>
        public List<VELLABEXRowDTO> LoadAllRows(bool ascSort = true)
        {
            List<VELLABEXRowDTO> rows = new List<VELLABEXRowDTO>();
            string query = _selectRowCommandText + " left join tblVELLABEXReply reply on reply.vellabexReportId = p.vellabexReportId " +
                           " where ifnull(vellabexStatus, " + Convert.ToInt32(ReplyStatusEnum.OK) + ") = " +
                           Convert.ToInt32(ReplyStatusEnum.OK);

            // When ascSort is true, no ORDER BY is added and SQLite's own order is used; when it
            // is false, rows are sorted by row id descending.
            if (!ascSort)
            {
                query += " order by p.vellabexReportRowID desc";
            }

            using (SQLiteCommand cmd = new SQLiteCommand(query, GetConnection()))
            {
                using (SQLiteDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        VELLABEXRowDTO row = ParseReader(reader);
                        rows.Add(row);
                    }
                }
            }
            return rows;
        }

        public List<VELLABEXRowDTO> LoadActualFromDB(DateTime startDate, DateTime endDate)
        {
            // A bound that is DateTime.MinValue or the null marker returns null instead of an
            // empty list, so callers must handle null.
            if (startDate == DateTime.MinValue || BaseDTO.IsNullValue(startDate)) return null;

            if (endDate == DateTime.MinValue || BaseDTO.IsNullValue(endDate)) return null;

            return LoadActualRows(startDate, endDate);
        }

        /// <summary>
        /// Loads the rows of all reports whose reply is OK or absent, then filters them in memory
        /// with IsActualRow.
        /// </summary>
        private List<VELLABEXRowDTO> LoadActualRows(DateTime startDate, DateTime endDate)
        {
            List<VELLABEXRowDTO> rows = LoadAllRows();
            List<VELLABEXRowDTO> resultList = new List<VELLABEXRowDTO>();
            foreach (VELLABEXRowDTO row in rows)
            {
                if (IsActualRow(row, startDate, endDate))
                    resultList.Add(row);
            }
            return resultList;
        }

        /// <summary>
        /// Decides whether a row's effective range overlaps the period, comparing dates only. The
        /// effective end is the day before CancelDate, or EndDate when there is no cancel date. The
        /// effective start is the later of ReportStartDate and BeginDate. Example: with BeginDate
        /// on day 5, report start on day 1, cancel on day 20 and a period of days 1–31, the range
        /// is days 5–19. Its end lies in the period, so the result is true.
        /// </summary>
        private static bool IsActualRow(VELLABEXRowDTO row, DateTime startDate, DateTime endDate)
        {
            // A row whose ActualDateFrom falls after its ActualDateTo is never treated as actual.
            if (row.ActualDateFrom.Date > row.ActualDateTo.Date)
                return false;

            DateTime cancelDate;
            // Both a null-marker and a MinValue CancelDate count as "not cancelled".
            if (!BaseDTO.IsNullValue(row.CancelDate) && row.CancelDate != DateTime.MinValue)
                cancelDate = row.CancelDate.AddDays(-1);
            else
                cancelDate = row.EndDate;


            DateTime rowStartDate;
            if (row.ReportStartDate > row.BeginDate)
                rowStartDate = row.ReportStartDate;
            else
                rowStartDate = row.BeginDate;


            // An empty effective range, with the start after the end, excludes the row before any
            // overlap test runs.
            if (rowStartDate.Date > cancelDate.Date)
                return false;
            // DELETE rows are never actual, whatever their dates.
            if (row.RowType == RowTypeEnum.DELETE)
                return false;

            // Three overlap cases follow: the end lies inside the period; the start is after the
            // period start and the end is not after the period end; or the start is on or before
            // the period end and the end is on or after it. A range lying entirely before the
            // period fails all three.
            if (cancelDate.Date >= startDate.Date && cancelDate.Date <= endDate.Date)
                return true;

            if (rowStartDate.Date > startDate.Date && cancelDate.Date <= endDate.Date)
                return true;

            if (rowStartDate.Date <= endDate.Date && cancelDate.Date >= endDate.Date)
                return true;

            return false;
        }

        /// <summary>
        /// Maps one reader row into a VELLABEXRowDTO by column position, so it must stay in step
        /// with _selectRowCommandText. Columns 0, 1, 12, 20 and 31 are read without a NULL check;
        /// the nullable ones get the BaseDTO null marker for their type.
        /// </summary>
        private static VELLABEXRowDTO ParseReader(SQLiteDataReader reader)
        {
            // ProfessionId takes vellabexProfessionId (13) and falls back to professionId (14)
            // when that is NULL. RowType is parsed from text ignoring case. IsUnloaded is true
            // only when r.isClosed equals 1, and IsProfessionByUse for any non-zero value.
            VELLABEXRowDTO row = new VELLABEXRowDTO
            {
                ReportRowId = Convert.ToInt32(reader.GetDecimal(0)),
                OrderNum = reader.GetInt32(1),
                Reason = reader.IsDBNull(2) ? BaseDTO.String_NullValue : reader.GetString(2),
                ProfessionCode = reader.IsDBNull(3) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetInt32(3)),
                DepartmentName = reader.IsDBNull(4) ? BaseDTO.String_NullValue : reader.GetString(4),
                SpecialMark = reader.IsDBNull(5) ? BaseDTO.String_NullValue : reader.GetString(5),
                ActivityTypeCode = reader.IsDBNull(6) ? BaseDTO.String_NullValue : reader.GetString(6),
                Tariff = reader.IsDBNull(7) ? BaseDTO.Decimal_NullValue : reader.GetDecimal(7),
                VELLABEXProfessionName = reader.GetValue(8) == DBNull.Value ? "" : reader.GetString(8),
                ReasonId = reader.IsDBNull(9) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(9)),
                DepartmentCode = reader.IsDBNull(10) ? BaseDTO.String_NullValue : reader.GetString(10),
                ProfessionSubCode = reader.IsDBNull(11) ? BaseDTO.Int_NullValue : reader.GetInt32(11),
                ReportId = Convert.ToInt32(reader.GetDecimal(12)),
                ProfessionId = Convert.ToInt32(reader.IsDBNull(13) ? reader.GetDecimal(14) : reader.GetDecimal(13)),
                SpecialMark2 = reader.IsDBNull(16) ? BaseDTO.String_NullValue : reader.GetString(16),
                WorkplacesAmount = reader.IsDBNull(17) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetInt64(17)),
                BeginDate = reader.IsDBNull(18) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(18),
                EndDate = reader.IsDBNull(19) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(19),
                RowType = (RowTypeEnum)Enum.Parse(typeof(RowTypeEnum), reader.GetString(20), true),
                CancelDate = reader.IsDBNull(21) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(21),
                ParentRowID = reader.IsDBNull(22) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(22)),
                ReportStartDate = reader.IsDBNull(23) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(23),
                DeletedByRow = reader.IsDBNull(24) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(24)),
                IsUnloaded = (reader.IsDBNull(25) ? 0 : reader.GetDecimal(25)) == 1,
                StartDate = reader.IsDBNull(26) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(26),
                ComplexDoctorCode = reader.IsDBNull(27) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(27)),
                IsProfessionByUse = (reader.IsDBNull(28) ? 0 : reader.GetDecimal(28)) != 0,
                DeletedByReportNum =
                    reader.IsDBNull(29) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(29)),
                PayerSubdivisionId =
                    reader.IsDBNull(30) ? BaseDTO.Int_NullValue : Convert.ToInt32(reader.GetDecimal(30)),
                IsOKRBProfession = reader.GetBoolean(31),
                CertificationOrderDate = reader.IsDBNull(32) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(32),
                CertificationOrderNum = reader.IsDBNull(33) ? BaseDTO.String_NullValue : reader.GetString(33)
            };
            // Column 15 is handled after construction because it needs a second query.
            // ProfessionDetailDB looks up the detail by id to fill ProfessionDetailCode, which
            // runs one extra command for each row that has a detail id.
            if (!reader.IsDBNull(15))
            {
                row.ProfessionDetailId = reader.GetInt32(15);
                var professionDetailDb = new ProfessionDetailDB();
                row.ProfessionDetailCode = professionDetailDb.GetProfessionDetailById(row.ProfessionDetailId).ProfessionDetailCode;  
            }
            return row;
        }

        public List<Period> LoadActualPeriods(int payerId, string activityTypeCode, decimal tariff,
            int professionCode, bool isOkrb, int professionSubCode, string specialMark1, string specialMark2, int complexDoctorCode, 
            int professionDetailCode, int professionDetailTypeCode)
        {
            // Periods matching the activity, tariff, profession and mark criteria come from
            // PeriodDB and are merged by PeriodsCombiner.Combine.
            PeriodDB periodDB = new PeriodDB();
            var periods = periodDB.GetPeriods(activityTypeCode, tariff, professionCode, isOkrb, professionSubCode,
               specialMark1, specialMark2, complexDoctorCode, professionDetailCode, professionDetailTypeCode);
            return PeriodsCombiner.Combine(periods);
        }

        public List<Period> LoadActualPeriodsForOldPU6(int payerId, string activityTypeCode, int? professionCode)
        {
            throw new NotSupportedException();
        }

        #region not supported

        /// <summary>
        /// These are explicit interface implementations, so calls through IPPSRowDB throw
        /// NotSupportedException. The public LoadAllRows(bool) above is reached only through the
        /// class type.
        /// </summary>
        List<VELLABEXRowDTO> IPPSRowDB.LoadAllRows(bool ascSort)
        {
            throw new NotSupportedException();
        }

        List<VELLABEXRowDTO> IPPSRowDB.LoadAllRows(int payerId, bool ascSort)
        {
            throw new NotSupportedException();
        }

        public List<Period> LoadActualPeriods(int payerId)
        {
            throw new NotSupportedException();
        }

        public bool IsExistReportRow(int payerId)
        {
            throw new NotSupportedException();
        }

        #endregion
        
        /// <summary>
        /// Turns stored ComplexDoctorCode zeros into NULL, so ParseReader then yields the null
        /// marker for them.
        /// </summary>
        public void UpdateComplexDoctorCodeForReportRows()
        {
            const string query = "update tblVELLABEXReportRow set ComplexDoctorCode = null where ComplexDoctorCode = 0";
            using (SQLiteCommand command = new SQLiteCommand(query,GetConnection()))
            {
                command.ExecuteNonQuery();
            }
        }
        
        /// <summary>
        /// Gives rows that have a professionId but no subcode a SubCode of 0. ProfessionDB's lookup
        /// treats a NULL subcode and a 0 subcode alike.
        /// </summary>
        public void UpdateOkrbProfessionSubCodeForReportRows()
        {
            const string query = "update tblVELLABEXReportRow set SubCode = 0 where professionId is not null and subCode is null";
            using (SQLiteCommand command = new SQLiteCommand(query, GetConnection()))
            {
                command.ExecuteNonQuery();
            }
        }

        #region Специфичные методы для Архива

        /// <summary>
        /// Lists every year from the earliest beginDate year to the latest endDate year, inclusive.
        /// For example, rows spanning 2015 to 2017 give three entries. If the table is empty or the
        /// dates are NULL, the defaults 2009 and the current year are used. If the minimum year is
        /// above the maximum, the list is empty.
        /// </summary>
        public List<int> GetActualYears()
        {
            List<int> years = new List<int>();
            // strftime('%Y') works only on date values that SQLite's date functions can parse; for
            // any other stored text it yields NULL, and the default year is kept.
            string sql = @"select Cast( min( strftime('%Y', beginDate) ) as Integer) from tblVELLABEXReportRow;";
            int minYear = 2009;
            int maxYear = DateTime.Now.Year;
            using (SQLiteCommand command = new SQLiteCommand(sql, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            minYear = reader.GetInt32(0);
                        }
                    }
                }
            }
            sql = @"select Cast( max(strftime('%Y', endDate)) as Integer) from tblVELLABEXReportRow;";
            using (SQLiteCommand command = new SQLiteCommand(sql, GetConnection()))
            {
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (!reader.IsDBNull(0))
                        {
                            maxYear = reader.GetInt32(0);
                        }
                    }
                }
            }
            for (int year = minYear; year <= maxYear; year++)
            {
                years.Add(year);
            }
            return years;
        }

        #endregion

        #endregion
    }
}
