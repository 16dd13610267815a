/*
 * Reads the database software version and the dictionaries version from tblPU6Param with
 * BaseDB.ExecuteScalar and converts each result to a string.
 */
using System;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    /// <summary>
    /// Версии базы данных и справочников из tblPU6Param
    /// </summary>
    public class VersionDB : BaseDB
    {
        public string GetDbVersion()
        {
            return Convert.ToString(ExecuteScalar("select softwareVersion from tblPU6Param"));
        }

        public string GetDictionariesVersion()
        {
            return Convert.ToString(ExecuteScalar("select dictionariesVersion from tblPU6Param"));
        }
    }
}
