/*
 * Finds the distinct date ranges during which report rows are in force, for a given activity type,
 * tariff and profession description. GetPeriods builds the query from a fixed core plus one clause
 * per optional attribute and binds the matching parameters on the same command. It then hands the
 * command to the private reader, which turns each result row into a Period.
 */
using System;
using System.Collections.Generic;
using System.Data;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using System.Data.SQLite;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class PeriodDB : BaseDB, IPeriodDB
    {
        /// <summary>
        /// actualDateFrom is the later of the row's beginDate and the report's startDate.
        /// actualDateTo is the day before cancelDate when the row was cancelled, and endDate
        /// otherwise; for example, a row cancelled on the 15th of a month ends on the 14th.
        /// DISTINCT collapses rows that yield the same range, and rows of type DELETE are skipped.
        /// The text ends with a space, so the clauses appended later stay separate.
        /// </summary>
        private const string selectCmd =
@"SELECT DISTINCT
                    CASE WHEN date(rr.beginDate) >= date(r.startDate)
                        THEN date(rr.beginDate)
                        ELSE date(r.startDate)
                    END AS actualDateFrom,
                    CASE WHEN date(rr.cancelDate) IS NOT NULL 
                        THEN date(cancelDate, '-1 day')
                        ELSE date(rr.endDate)
                    END AS actualDateTo
            FROM tblVELLABEXReportRow rr
                INNER JOIN tblVELLABEXReport r ON r.vellabexReportId = rr.vellabexReportId
                LEFT JOIN tblProfessionDetail d ON rr.professionDetailId = d.professionDetailId
            WHERE rowType <> 'DELETE'
            AND okrbCode = @okrbCode 
            AND isOKRBProfession = @isOKRBProfession 
            AND activityTypeCode = @activityTypeCode 
            AND tariff = @tariff ";

        /// <summary>
        /// A NULL end date becomes DateTime.MaxValue, which marks an open-ended period. The start
        /// column is read without a null check.
        /// </summary>
        private static List<Period> GetPeriods(SQLiteCommand command)
        {
            List<Period> result = new List<Period>();
            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                {
                    result.Add(new Period(reader.GetDateTime(0), reader.IsDBNull(1) ? DateTime.MaxValue : reader.GetDateTime(1)));
                }
            }
            return result;
        }

        /// <summary>
        /// Returns null, not an empty list, when activityTypeCode or professionCode is null-valued.
        /// Callers therefore see different results for "not queried" and "no periods".
        /// </summary>
        public List<Period> GetPeriods(String activityTypeCode, decimal tariff, int professionCode, bool isOkrb, 
            int professionSubCode, String specialMark1, String specialMark2, 
            int complexDoctorCode, int professionDetailCode, int professionDetailTypeCode)
        {
            string sql = selectCmd;

            #region checkNULLS

            if (BaseDTO.IsNullValue(activityTypeCode) || BaseDTO.IsNullValue(professionCode))
                return null;

            #endregion

            // The command is created without text or connection. Both are set only after every
            // optional clause has been appended, because sql is built as a separate string.
            using (var command = new SQLiteCommand())
            {
                #region parameters

                command.Parameters.Add(CreateInputParameter("@okrbCode", DbType.Int32, professionCode));
                command.Parameters.Add(CreateInputParameter("@activityTypeCode", DbType.String, activityTypeCode));
                command.Parameters.Add(CreateInputParameter("@tariff", DbType.Decimal, tariff));
                command.Parameters.Add(CreateInputParameter("@isOKRBProfession", DbType.Byte, isOkrb ? 1 : 0));

                #region optional parameters

                // Each optional attribute adds either an equality test with its parameter or an IS
                // NULL test. A null-valued argument therefore matches only rows where that column
                // is NULL; it never acts as a wildcard. Each clause and its parameter are added in
                // the same branch and must stay paired.
                if (!BaseDTO.IsNullValue(professionSubCode))
                {
                    sql += "\r\nAND subcode = @subcode ";
                    command.Parameters.Add(CreateInputParameter("@subcode", DbType.Int32, professionSubCode));
                }
                else
                    sql += "\r\nAND subcode is null ";

                if (!BaseDTO.IsNullValue(professionDetailCode))
                {
                    sql += "\r\nAND professionDetailCode = @professionDetailCode ";
                    command.Parameters.Add(CreateInputParameter("@professionDetailCode", DbType.Int32, professionDetailCode));
                }
                else
                    sql += "\r\nAND professionDetailCode is null ";

                if (!BaseDTO.IsNullValue(complexDoctorCode))
                {
                    sql += "\r\nAND complexDoctorCode = @complexDoctorCode ";
                    command.Parameters.Add(CreateInputParameter("@complexDoctorCode", DbType.Int32, complexDoctorCode));
                }
                else
                    sql += "\r\nAND complexDoctorCode is null ";

                if (!BaseDTO.IsNullValue(specialMark1))
                {
                    sql += "\r\nAND specialMark = @specialMark1 ";
                    command.Parameters.Add(CreateInputParameter("@specialMark1", DbType.String, specialMark1));
                }
                else
                    sql += "\r\nAND specialMark is null ";

                if (!BaseDTO.IsNullValue(specialMark2))
                {
                    sql += "\r\nAND specialMark2 = @specialMark2 ";
                    command.Parameters.Add(CreateInputParameter("@specialMark2", DbType.String, specialMark2));
                }
                else
                    sql += "\r\nAND specialMark2 is null ";

                // professionDetailTypeCode comes from the LEFT JOINed tblProfessionDetail. With a
                // null-valued argument, rows that have no detail record at all also pass.
                if (!BaseDTO.IsNullValue(professionDetailTypeCode))
                {
                    sql += "\r\nAND d.professionDetailTypeCode = @professionDetailTypeCode ";
                    command.Parameters.Add(CreateInputParameter("@professionDetailTypeCode", DbType.Int32, professionDetailTypeCode));
                }
                else
                {
                    sql += "\r\nAND d.professionDetailTypeCode is null ";
                }

                #endregion

                #endregion

                command.CommandText = sql;
                // The shared connection is not disposed together with the command.
                command.Connection = GetConnection();

                return GetPeriods(command);
            }
        }

    }
}
