/*
 * Looks up activity type codes by their short name, together with the tariffs linked to them and
 * each link's validity dates, and returns one DTO per code and tariff pairing.
 */
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL;
using VELLABEX.Nabivalka.PU6.DAL.DTO;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Text;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class ActivityTypeCodeDB : BaseDB, IActivityTypeCodeDB
    {
        /// <summary>
        /// Joins each activity type code to its tariffs through the link table, so a code with
        /// several tariff links returns several rows, and a code with none returns no rows. WHERE 1
        /// = 1 lets every real condition begin with AND.
        /// </summary>
        const string SelectCmd = "SELECT atc.vellabexActivityTypeCodeId, atc.vellabexActivityTypeCodeShortName, t.part1 as tariff, m2m.beginDate, " +
                            "m2m.endDate as recExpireDate " +
                            "FROM tblVELLABEXActivityTypeCode atc " +
                            "   INNER JOIN tblVELLABEXActivityTypeCode_Tariff m2m ON atc.vellabexActivityTypeCodeId = m2m.vellabexActivityTypeCodeId " +
                            "   INNER JOIN tblTariff t ON m2m.tariffId = t.tariffId " +
                            "WHERE 1 = 1 " +
                            "AND atc.vellabexActivityTypeCodeShortName = @ActivityTypeCode " +
                            "and length(atc.vellabexActivityTypeCodeShortName + 'x') = length(@ActivityTypeCode + 'x')";

        /// <summary>
        /// Returns an empty list, never null, when no code matches the given short name.
        /// </summary>
        public List<ActivityTypeCodeDTO> GetActivityTypeCodes(string activityTypeCode)
        {
            List<ActivityTypeCodeDTO> activityTypeCodes = new List<ActivityTypeCodeDTO>();
            using (SQLiteCommand command = new SQLiteCommand(SelectCmd, BaseDB.GetConnection()))
            {
                command.Parameters.Add(BaseDB.CreateInputParameter("@ActivityTypeCode", DbType.String, activityTypeCode));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ActivityTypeCodeDTO activityTypeCodeDTO = new ActivityTypeCodeDTO();
                        activityTypeCodeDTO.ActivityTypeCodeId = reader.GetInt32(0);
                        activityTypeCodeDTO.ActivityTypeCodeShortName = reader.GetString(1);
                        activityTypeCodeDTO.Tariff = reader.GetDecimal(2);
                        // A NULL begin date becomes BaseDTO.DateTime_NullValue. A NULL end date
                        // becomes DateTime.MaxValue, so a link with no end date reads as never
                        // expiring.
                        activityTypeCodeDTO.BeginDate = reader.IsDBNull(3) ? BaseDTO.DateTime_NullValue : reader.GetDateTime(3);
                        activityTypeCodeDTO.RecExpireDate = reader.IsDBNull(4) ? DateTime.MaxValue : reader.GetDateTime(4);
                        activityTypeCodes.Add(activityTypeCodeDTO);
                    }
                }
            }
            return activityTypeCodes;
        }

    }
}
