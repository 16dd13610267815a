/*
 * Looks up doctor posts, departments and the codes that join them in TBLCOMPLEXDOCTOR, running
 * each query on the shared BaseDB connection. The two list methods return the distinct values of
 * one column through GetStringList, while the code and record lookups filter by post and
 * department or by code.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public class ComplexDoctorDB : BaseDB
    {
        /// <summary>
        /// Takes column 0 of each row as text; a NULL value becomes an empty string, since
        /// DBNull.ToString returns one.
        /// </summary>
        private List<string> GetStringList(SQLiteCommand command)
        {
            List<string> result = new List<string>();

            using (SQLiteDataReader reader = command.ExecuteReader())
            {
                while (reader.Read())
                    result.Add(reader.GetValue(0).ToString());
            }

            return result;
        }

        public List<string> GetDoctorPosts()
        {
            List<string> result = new List<string>();

            const string commandText = " SELECT DISTINCT(DOCTORPOST) FROM TBLCOMPLEXDOCTOR";
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                result = GetStringList(command);
            }

            return result;
        }

        public List<string> GetDoctorDepartments()
        {
            List<string> result = new List<string>();

            const string commandText = " SELECT DISTINCT(DEPARTMENTNAME) FROM TBLCOMPLEXDOCTOR";
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                result = GetStringList(command);
            }

            return result;
        }

        /// <summary>
        /// Returns 0 when no row matches: ExecuteScalar then gives null, which converts to an empty
        /// string that TryParse rejects. With several matches only the first row's code is used.
        /// </summary>
        public int GetComplexDoctorCode(string post, string department)
        {
            int res;
            const string commandText = " SELECT COMPLEXDOCTORCODE FROM TBLCOMPLEXDOCTOR WHERE DEPARTMENTNAME=@departmentName AND DOCTORPOST=@doctorPost";
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                // Parameters are bound by name, so adding them in a different order from the SQL
                // text does not matter.
                command.Parameters.Add(CreateInputParameter("@doctorPost", DbType.String, post));
                command.Parameters.Add(CreateInputParameter("@departmentName", DbType.String, department));

                int.TryParse(Convert.ToString(command.ExecuteScalar(), CultureInfo.InvariantCulture), NumberStyles.Number, CultureInfo.InvariantCulture, out res);
            }

            return res;
        }

        /// <summary>
        /// Returns null when no row matches. The code is copied from the argument rather than read
        /// from column 0, and GetString throws if post or department is NULL.
        /// </summary>
        public ComplexDoctorDTO GetComplexDoctor(int complexDoctorCode)
        {
            ComplexDoctorDTO result = null;

            const string commandText = " SELECT COMPLEXDOCTORCODE, DOCTORPOST, DEPARTMENTNAME FROM TBLCOMPLEXDOCTOR WHERE COMPLEXDOCTORCODE = @complexDoctorCode";
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@complexDoctorCode", DbType.Int32, complexDoctorCode));
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        result = new ComplexDoctorDTO();
                        result.ComplexDoctorCode = complexDoctorCode;

                        result.DoctorPost = reader.GetString(1);
                        result.DoctorDepartment = reader.GetString(2);
                    }
                }
            }

            return result;
        }
    }
}
