/*
 * Reads special-mark codes for a profession from a SQLite database and returns each result row as
 * a PU6SpecialMarkModel holding up to two codes. Three query methods build their parameters from
 * the profession's DTO. They turn BaseDTO.Int_NullValue into DBNull, so the SQL's ifnull(..., -1)
 * comparisons treat "no value" on both sides as a match. A fourth method looks up the marks of a
 * single report row. All readers are turned into models by ParseReader, which expects the two code
 * columns at positions 0 and 1. Commands and readers are disposed within each call, while the
 * connection comes from GetConnection in the base class.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Text;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Model;
using VELLABEX.Domain.Base;

namespace VELLABEX.Nabivalka.PU6.DAL
{
	/// <summary>
	/// Класс для работы с БД по спец.отметкам.
	/// </summary>
	public class PU6SpecialMarkDB : BaseDB, IPU6SpecialMarkDB
	{
		/// <summary>
		/// Возвращает список спец.отметок действующих в заданном диапазоне с учетом условиий по профессиям.
		/// В запросе они будут сравниваться с полями из tblVELLABEXReportRow по специальности.
		/// </summary>
		/// <param name="startDate"></param>
		/// <param name="endDate"></param>
		/// <param name="pu6ProfessionModel"></param>
		/// <returns></returns>
		public List<PU6SpecialMarkModel> GetActualSpecialMark(DateTime startDate, DateTime endDate,
			PU6ProfessionModel pu6ProfessionModel)
		{
			// pu6ProfessionModel and its Profession are dereferenced at once, so both must be
			// non-null; only ProfessionDetail may be null, and it is handled below.
			ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
			ProfessionDetailDTO detailDTO = pu6ProfessionModel.Profession.ProfessionDetail;

			List<PU6SpecialMarkModel> result = new List<PU6SpecialMarkModel>();

			// The query keeps rows not marked DELETE from reports with a reply of vellabexStatus
			// 5. It then takes each row's effective period: the start is the later of the report
			// startDate and the row beginDate, and the end is the day before cancelDate, or
			// endDate when there is none. Rows whose start falls after their end are dropped. A
			// row passes if its start lies in the window, its end lies in the window, or the
			// period spans the whole window.
			using (SQLiteCommand command = new SQLiteCommand(_selectActualSpecialMarkCommandText, GetConnection()))
			{
				command.Parameters.Add(CreateInputParameter("@StartDate", DbType.DateTime, startDate));
				command.Parameters.Add(CreateInputParameter("@EndDate", DbType.DateTime, endDate));
				// Every profession parameter must be bound, even when empty, because the SQL names
				// all six. With DBNull, ifnull maps the parameter to -1, so a missing code matches
				// only rows where that column is also null (or -1).
				command.Parameters.Add(CreateInputParameter("@OkrbCode", DbType.Int32,
					professionDTO.OKRBCode != BaseDTO.Int_NullValue ? (object)professionDTO.OKRBCode : DBNull.Value));

				// The one ProfessionID goes to exactly one of two parameters, and the other gets
				// DBNull. For example, an OKRB profession with ID 42 matches only rows with
				// professionId 42 and a null vellabexProfessionId. A non-OKRB one matches the
				// reverse.
				if (professionDTO.IsOKRBProfession)
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32,
						professionDTO.ProfessionID != BaseDTO.Int_NullValue ? (object)professionDTO.ProfessionID : DBNull.Value));
					command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", DbType.Int32, DBNull.Value));
				}
				else
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32, DBNull.Value));
					command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", DbType.Int32,
						professionDTO.ProfessionID != BaseDTO.Int_NullValue ? (object)professionDTO.ProfessionID : DBNull.Value));
				}

				command.Parameters.Add(CreateInputParameter("@SubCode", DbType.Int32,
					professionDTO.Subcode != BaseDTO.Int_NullValue ? (object)professionDTO.Subcode : DBNull.Value));

				// A missing detail object and a detail ID equal to Int_NullValue both bind as
				// DBNull, so each matches only rows with no professionDetailId.
				if (detailDTO != null)
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", DbType.Int32,
						detailDTO.ProfessionDetailID != BaseDTO.Int_NullValue ? (object)detailDTO.ProfessionDetailID : DBNull.Value));
				}
				else
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", DbType.Int32, DBNull.Value));
				}

				command.Parameters.Add(CreateInputParameter("@ComplexDoctorCode", DbType.Int32,
					professionDTO.ComplexDoctorCode != BaseDTO.Int_NullValue ? (object)professionDTO.ComplexDoctorCode : DBNull.Value));

				// The SQL uses distinct, so repeated code pairs come back once. With no matching
				// rows the caller gets an empty list, not null.
				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						PU6SpecialMarkModel row = ParseReader(reader);
						result.Add(row);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Matches the profession exactly as GetActualSpecialMark does, but takes no dates. It
		/// applies no rowType or period filter, so deleted and expired rows count too.
		/// </summary>
		public List<PU6SpecialMarkModel> GetActualSpecialMarkForRejectionForm(PU6ProfessionModel pu6ProfessionModel)
		{
			ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
			ProfessionDetailDTO detailDTO = pu6ProfessionModel.Profession.ProfessionDetail;

			List<PU6SpecialMarkModel> result = new List<PU6SpecialMarkModel>();

			using (SQLiteCommand command = new SQLiteCommand(_selectActualSpecialMarkForRejectionFormCommandText, GetConnection()))
			{
				command.Parameters.Add(CreateInputParameter("@OkrbCode", DbType.Int32,
					professionDTO.OKRBCode != BaseDTO.Int_NullValue ? (object)professionDTO.OKRBCode : DBNull.Value));

				if (professionDTO.IsOKRBProfession)
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32,
						professionDTO.ProfessionID != BaseDTO.Int_NullValue ? (object)professionDTO.ProfessionID : DBNull.Value));
					command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", DbType.Int32, DBNull.Value));
				}
				else
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionId", DbType.Int32, DBNull.Value));
					command.Parameters.Add(CreateInputParameter("@VellabexProfessionId", DbType.Int32,
						professionDTO.ProfessionID != BaseDTO.Int_NullValue ? (object)professionDTO.ProfessionID : DBNull.Value));
				}

				command.Parameters.Add(CreateInputParameter("@SubCode", DbType.Int32,
					professionDTO.Subcode != BaseDTO.Int_NullValue ? (object)professionDTO.Subcode : DBNull.Value));

				if (detailDTO != null)
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", DbType.Int32,
						detailDTO.ProfessionDetailID != BaseDTO.Int_NullValue ? (object)detailDTO.ProfessionDetailID : DBNull.Value));
				}
				else
				{
					command.Parameters.Add(CreateInputParameter("@ProfessionDetailId", DbType.Int32, DBNull.Value));
				}

				command.Parameters.Add(CreateInputParameter("@ComplexDoctorCode", DbType.Int32,
					professionDTO.ComplexDoctorCode != BaseDTO.Int_NullValue ? (object)professionDTO.ComplexDoctorCode : DBNull.Value));

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						PU6SpecialMarkModel row = ParseReader(reader);
						result.Add(row);
					}
				}
			}

			return result;
		}
		
		/// <summary>
		/// Возвращает спец.отметки, действующие в указанном квартале года
		/// </summary>
		public List<PU6SpecialMarkModel> GetConclusionSpecialMarks(PU6ProfessionModel pu6ProfessionModel, int inYear, int inQuarter)
		{
			ProfessionDTO professionDTO = pu6ProfessionModel.Profession;
			List<PU6SpecialMarkModel> result = new List<PU6SpecialMarkModel>();
			
			// Quarter arithmetic: inQuarter 3 gives month (3-1)*3+1 = 7, and the last day is three
			// months on minus one day, so the range runs from the 1st of July to the 30th of
			// September. A quarter outside 1–4 yields a month outside 1–12, and the DateTime
			// constructor throws ArgumentOutOfRangeException.
			DateTime firstDayOfQuarter = new DateTime(inYear, (inQuarter - 1) * 3 + 1, 1);
			DateTime lastDayOfQuarter = firstDayOfQuarter.AddMonths(3).AddDays(-1);

			// Both texts return a special mark code plus a second column, ordered by code. The
			// second column holds a fixed code only for activity type 22 and is null otherwise.
			// The profession, its mark link, the mark itself and the activity-type tariff link
			// must each be in force for part of the quarter, and a missing end date counts as
			// open-ended. The VELLABEX text also leaves out specialMarkId 634 and joins the
			// activity type by id, while the OKRB text joins it by short name.
			using (SQLiteCommand command = new SQLiteCommand(professionDTO.IsOKRBProfession ? _selectConclusionSpMarksOKRB : _selectConclusionSpMarksVELLABEX,
				GetConnection()))
			{
				// If ProfessionID is Int_NullValue, @profId is NULL, and "p.professionId =
				// @profId" is never true, so the list comes back empty.
				command.Parameters.Add(CreateInputParameter("@profId", DbType.Int32,
					professionDTO.ProfessionID != BaseDTO.Int_NullValue ? (object)professionDTO.ProfessionID : DBNull.Value));
				command.Parameters.Add(CreateInputParameter("@firstDayOfQuarter", DbType.DateTime, firstDayOfQuarter));
				command.Parameters.Add(CreateInputParameter("@lastDayOfQuarter", DbType.DateTime, lastDayOfQuarter));

				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					while (reader.Read())
					{
						PU6SpecialMarkModel row = ParseReader(reader);
						result.Add(row);
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Получение спецотметки по ИД строки ведомости
		/// </summary>
		public PU6SpecialMarkModel GetSpecialMarkByRowId(int rowId)
		{
			// Only the first row read is used; any further rows for the same row ID are ignored.
			using (SQLiteCommand command = new SQLiteCommand(selectSpecialMarkByRowId, GetConnection()))
			{
				command.Parameters.Add(CreateInputParameter("@vellabexReportRowId", DbType.Int32, rowId));
				using (SQLiteDataReader reader = command.ExecuteReader())
				{
					// Returns null when no row has this ID; otherwise the model is built before
					// the reader is disposed.
					return reader.Read() ? ParseReader(reader) : null;
				}
			}
		}


		#region SQLCommands

		/// <summary>
		/// Текст запроса получения действующих спец.отметок
		/// </summary>
		private static string _selectActualSpecialMarkCommandText = @"select distinct p.specialMark, p.specialMark2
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
		/// Uses the same report-reply join and six profession comparisons as the dated query, but
		/// without its rowType or period conditions. The left joins to detail and complex tables
		/// add no filter, and distinct removes any duplicates they cause.
		/// </summary>
		private static string _selectActualSpecialMarkForRejectionFormCommandText = @"select distinct p.specialMark, p.specialMark2
                                from tblVELLABEXReportRow p
                                inner join tblVELLABEXReport r on r.vellabexReportID = p.vellabexReportID
								inner join tblVELLABEXReply reply on reply.vellabexReportId = r.vellabexReportId and reply.vellabexStatus = 5
								left join tblprofessiondetail detail on detail.professionDetailId = p.professionDetailId
								left join tblcomplexdoctor complex on complex.complexdoctorcode = p.complexdoctorcode
								where 
(ifnull(p.okrbCode, -1) = ifnull(@OkrbCode, -1)) and (ifnull(p.vellabexProfessionId, -1) = ifnull(@VellabexProfessionId, -1)) and
(ifnull(p.professionId, -1) = ifnull(@ProfessionId, -1)) and (ifnull(p.subCode, -1) = ifnull(@SubCode, -1)) and
(ifnull(p.professionDetailId, -1) = ifnull(@ProfessionDetailId, -1)) and (ifnull(p.complexDoctorCode, -1) = ifnull(@ComplexDoctorCode, -1))";

		/// <summary>
		/// Получение действующих спец.отметок для ПНДЗ
		/// </summary>
		private static string _selectConclusionSpMarksVELLABEX =
			@"SELECT distinct sm.specialMarkCode, case when atc.vellabexActivityTypeCodeId = 22 then '2/1/-/-/2/-/-' end as specialMarkCode2 from tblVELLABEXProfession p inner join TBLPPSPROFESSION_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKID = psm.SPECIALMARKID inner join tblVELLABEXActivityTypeCode atc on psm.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId inner join tblTariff t on t.tariffId = at.tariffId where atc.vellabexActivityTypeCodeId in (1,3,22) and psm.specialMarkId not in (634)and (p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (psm.BEGINDATE <= @lastDayOfQuarter and ifnull(psm.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) and p.professionId = @profId order by sm.SPECIALMARKCODE";

		/// <summary>
		/// Получение действующих спец.отметок для ОКРБ 
		/// </summary>
		private static string _selectConclusionSpMarksOKRB =
			@"SELECT distinct sm.specialMarkCode, case when atc.vellabexActivityTypeCodeId = 22 then '2/1/-/-/2/-/-' end as specialMarkCode2 from tblVELLABEXProfessionOKRB p inner join TBLPROFESSIONOKRB_SPECIALMARK psm on p.PROFESSIONID = psm.PROFESSIONID inner join tblVELLABEXSpecialMark sm on sm.SPECIALMARKID = psm.SPECIALMARKID inner join tblVELLABEXActivityTypeCode atc on psm.ActivityTypeCode = atc.vellabexActivityTypeCodeShortName inner join tblVELLABEXActivityTypeCode_Tariff at on at.vellabexActivityTypeCodeId = atc.vellabexActivityTypeCodeId inner join tblTariff t on t.tariffId = at.tariffId where atc.vellabexActivityTypeCodeId in (1,3,22) and (p.BEGINDATE <= @lastDayOfQuarter and ifnull(p.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (sm.IMPLEMENTATIONDATE <= @lastDayOfQuarter and ifnull(sm.EXCLUSIONDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (psm.BEGINDATE <= @lastDayOfQuarter and ifnull(psm.RECEXPIREDATE, date('2999-12-31')) >= @firstDayOfQuarter) and (at.beginDate <= @lastDayOfQuarter and ifnull(at.endDate, date('2999-12-31')) >= @firstDayOfQuarter) and p.professionId = @profId order by sm.SPECIALMARKCODE";

		/// <summary>
		/// Получение спецотметки по ИД строки ведомости
		/// </summary>
		private static readonly string selectSpecialMarkByRowId =
			@"select distinct p.specialMark, p.specialMark2
                                from tblVELLABEXReportRow p
								where p.vellabexReportRowId = @vellabexReportRowId";
		#endregion

		#region DataReader parsing

		/// <summary>
		/// Построение модели спецотметки по reader - 
		/// для большинства случаев
		/// </summary>
		/// <param name="reader"></param>
		/// <returns></returns>
		private static PU6SpecialMarkModel ParseReader(SQLiteDataReader reader)
		{
			// Column 0 fills SpecialMark1 and column 1 fills SpecialMark2, matching the column
			// order of every query in this class. A NULL column leaves its property null rather
			// than holding an empty DTO, so callers must check each mark separately.
			PU6SpecialMarkModel result = new PU6SpecialMarkModel();

			SpecialMarkDTO dto1 = null;
			SpecialMarkDTO dto2 = null;

			if (!reader.IsDBNull(0))
			{
				dto1 = new SpecialMarkDTO();
				dto1.SpecialMarkCode = reader.GetString(0);
			}

			if (!reader.IsDBNull(1))
			{
				dto2 = new SpecialMarkDTO();
				dto2.SpecialMarkCode = reader.GetString(1);
			}

			result.SpecialMark1 = dto1;
			result.SpecialMark2 = dto2;

			return result;
		}

		#endregion
	}
}
