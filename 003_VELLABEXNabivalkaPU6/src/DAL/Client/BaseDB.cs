/*
 * Base class for the data-access classes, holding one process-wide SQLite connection built from
 * the DatabaseConnectionString entry in the configuration file. Every command goes through
 * GetConnection, which opens the connection on first use and reopens it after it has been closed
 * or disposed; CloseConnection drops it so the next call starts fresh. The remaining helpers build
 * typed input parameters and run scalar or non-query text.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using log4net;
using VELLABEX.Domain.Base;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public abstract class BaseDB
    {
        protected static ILog Log = LogManager.GetLogger(typeof(BaseDB));

        public static readonly string ConnectionString = null;
        /// <summary>
        /// Static, so every subclass and every call shares this one connection.
        /// </summary>
        private static SQLiteConnection connection = null;

        /// <summary>
        /// A missing DatabaseConnectionString entry makes this throw, which surfaces as a
        /// TypeInitializationException on first use of any BaseDB member.
        /// </summary>
        static BaseDB()
        {
            ConnectionString = ConfigurationManager.ConnectionStrings["DatabaseConnectionString"].ConnectionString;
        }

        public static object ExecuteScalar(string commandText)
        {
            object result;
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                result = command.ExecuteScalar();
            }
            return result;
        }

        public static object ExecuteNonQuery(string commandText)
        {
            object result;
            using (SQLiteCommand command = new SQLiteCommand(commandText, GetConnection()))
            {
                result = command.ExecuteNonQuery();
            }
            return result;
        }

        protected static SQLiteConnection GetConnection()
        {
            try
            {
                // A null or closed connection is replaced by a newly opened one; an open one is
                // returned as is.
                if (connection == null || connection.State == ConnectionState.Closed)
                {
                    connection = new SQLiteConnection(ConnectionString);
                    connection.Open();
                }
            }
            catch (ObjectDisposedException)
            {
                // Reached when the check above throws ObjectDisposedException; a fresh connection
                // is opened in its place.
                connection = new SQLiteConnection(ConnectionString);
                connection.Open();                
            }

            return connection;
        }

        public static void CloseConnection()
        {
            // Setting the field to null afterwards makes the next GetConnection open a new
            // connection.
            if (connection != null && connection.State != ConnectionState.Closed)
                connection.Dispose();

            connection = null;
        }

        private static SQLiteParameter CreateParameter(string paramName, DbType dbType, object value)
        {
            SQLiteParameter param = new SQLiteParameter(paramName, value);
            param.DbType = dbType;

            return param;
        }

        protected static SQLiteParameter CreateInputParameter(string paramName, DbType dbType, object value)
        {
            SQLiteParameter param = CreateParameter(paramName, dbType, value);
            param.Direction = ParameterDirection.Input;

            return param;
        }

        /// <summary>
        /// Same as the three-argument overload but also sets the parameter Size.
        /// </summary>
        protected static SQLiteParameter CreateInputParameter(string paramName, DbType dbType, object value, int size)
        {
            SQLiteParameter param = CreateParameter(paramName, dbType, value);
            param.Direction = ParameterDirection.Input;
            param.Size = size;

            return param;
        }

        /// <summary>
        /// A null or DBNull scalar, such as when no row matches, becomes the DTO DateTime null
        /// sentinel; any other value is cast directly, so a non-DateTime result throws
        /// InvalidCastException.
        /// </summary>
        protected static DateTime GetDate(SQLiteCommand command)
        {
            DateTime dt;

            object objectDate = command.ExecuteScalar();
            if (objectDate == null || objectDate == DBNull.Value)
                dt = BaseDTO.DateTime_NullValue;
            else
                dt = (DateTime)objectDate;

            return dt;
        }

        protected static DateTime GetDate(string selectCmd, string paramName, DbType paramType, object paramValue)
        {
            DateTime dt;

            using (SQLiteCommand command = new SQLiteCommand(selectCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter(paramName, paramType, paramValue));

                dt = BaseDB.GetDate(command);
            }

            return dt;
        }
    }
}
