/*
 * Reads and writes the PU6 default parameters in tblPU6Param: the chief's name, the phone, the
 * default year, the default quarter and the default PU6 type. It uses the connection returned by
 * BaseDB.GetConnection. Save writes all five columns with one UPDATE. The getters run one shared
 * SELECT and use only the first row it returns. Every method catches its own exceptions, logs them
 * and reports failure as false or null instead of throwing.
 */
using System;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.Helpers;
using log4net;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class PU6SettingsDB : BaseDB
    {
        
        /// <summary>
        /// The statement has no row filter, so it sets the same values on every row of tblPU6Param.
        /// </summary>
        private const string UpdateSettings =
            "update tblPU6Param " +
            "set ChiefFIO = @ChiefFIO, " +
            "    Phone = @Phone, " +
            "    DefaultYear = @DefaultYear, " +
            "    DefaultQuarter = @DefaultQuarter, " +
            "    DefaultPU6Type = @DefaultPU6Type ";

        /// <summary>
        /// The getters read columns by position, with 0 as ChiefFIO and 4 as DefaultPU6Type, so
        /// changing the order here means changing every ordinal below.
        /// </summary>
        private const string SelectCommand =
            "select ChiefFIO, Phone, DefaultYear, DefaultQuarter, DefaultPU6Type " +
            "from tblPU6Param ";
        
        
        public bool Save(PU6ParamsDTO pu6ParamsDTO)
        {
            try
            {
                using var cmd = new SQLiteCommand(UpdateSettings, GetConnection());
                // A value that BaseDTO reports as its null marker is sent as DBNull, so the column
                // holds NULL rather than the marker; GetSettings turns NULL back into the marker
                // through GetNullValue.
                cmd.Parameters.Add(CreateInputParameter("@ChiefFIO", DbType.String,
                        BaseDTO.IsNullValue(pu6ParamsDTO.ChiefFIO) ? DBNull.Value : (object) pu6ParamsDTO.ChiefFIO));
                cmd.Parameters.Add(CreateInputParameter("@Phone", DbType.String,
                        BaseDTO.IsNullValue(pu6ParamsDTO.Phone) ? DBNull.Value : (object) pu6ParamsDTO.Phone));
                cmd.Parameters.Add(CreateInputParameter("@DefaultYear", DbType.Int32,
                    BaseDTO.IsNullValue(pu6ParamsDTO.DefaultYear) ? DBNull.Value : (object) pu6ParamsDTO.DefaultYear));
                cmd.Parameters.Add(CreateInputParameter("@DefaultQuarter", DbType.Int32,
                    BaseDTO.IsNullValue(pu6ParamsDTO.DefaultQuarter) ? DBNull.Value : (object)pu6ParamsDTO.DefaultQuarter));
                // PU6Type.None is stored as NULL and GetSettings reads NULL back as None; any
                // other type is stored as the string from PU6TypeConverter.ToStr and read back
                // with ToPU6Type.
                if (pu6ParamsDTO.DefaultPU6Type != PU6Type.None)
                {
                    cmd.Parameters.Add(CreateInputParameter("@DefaultPU6Type", DbType.String,
                        PU6TypeConverter.ToStr(pu6ParamsDTO.DefaultPU6Type)));
                }
                else
                {
                    cmd.Parameters.Add(CreateInputParameter("@DefaultPU6Type", DbType.String, DBNull.Value));
                }

                // The returned row count is not checked, so success here only means the statement
                // ran without an exception.
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                // The DTO's string form goes into the log so that the values that failed can be
                // seen; false tells the caller that nothing was saved.
                Log.Error($"Ошибка при сохранении параметров! ({pu6ParamsDTO})", ex);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns column 0 of the first row. The result is null when the value is NULL, when the
        /// table has no rows and when reading fails, so the caller cannot tell these cases apart.
        /// </summary>
        public string GetChiefFIO()
        {
            try
            {
                using var cmd = new SQLiteCommand(SelectCommand, GetConnection());
                using var rdr = cmd.ExecuteReader();
                // The loop body returns straight away, so only the first row is ever read.
                while (rdr.Read())
                {
                    var chiefFIO = rdr.IsDBNull(0) ? null : rdr.GetString(0);

                    return chiefFIO;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при чтении ФИО руководителя!", ex);
                return null;
            }

            return null;
        }


        /// <summary>
        /// Works like GetChiefFIO but reads column 1, and it has the same three cases that give
        /// null.
        /// </summary>
        public string GetPhone()
        {
            try
            {
                using var cmd = new SQLiteCommand(SelectCommand, GetConnection());
                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    var phone = rdr.IsDBNull(1) ? null : rdr.GetString(1);

                    return phone;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при чтении телефона!", ex);
                return null;
            }

            return null;
        }
        
        
        /// <summary>
        /// Fills a new DTO from the first row and maps each NULL column back to that field's
        /// "empty" form. It returns null, not an empty DTO, when the table has no rows or when the
        /// read throws.
        /// </summary>
        public PU6ParamsDTO GetSettings()
        {
            var pu6ParamsDTO = new PU6ParamsDTO();
            try
            {
                using var cmd = new SQLiteCommand(SelectCommand, GetConnection());
                using var rdr = cmd.ExecuteReader();
                while (rdr.Read())
                {
                    pu6ParamsDTO.ChiefFIO = rdr.IsDBNull(0) ? null : rdr.GetString(0);
                    pu6ParamsDTO.Phone = rdr.IsDBNull(1) ? null : rdr.GetString(1);
                    // For a NULL year or quarter, GetNullValue is passed the field's current value
                    // to choose the null marker of that type, matching what Save's IsNullValue
                    // check turns into NULL.
                    pu6ParamsDTO.DefaultYear = rdr.IsDBNull(2) ? BaseDTO.GetNullValue(pu6ParamsDTO.DefaultYear) : rdr.GetInt32(2);
                    pu6ParamsDTO.DefaultQuarter = rdr.IsDBNull(3) ? BaseDTO.GetNullValue(pu6ParamsDTO.DefaultQuarter) : rdr.GetInt32(3);
                    pu6ParamsDTO.DefaultPU6Type = rdr.IsDBNull(4) ? PU6Type.None : PU6TypeConverter.ToPU6Type(rdr.GetString(4));

                    return pu6ParamsDTO;
                }
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при чтении параметров!", ex);
                return null;
            }

            return null;
        }

    }
}
