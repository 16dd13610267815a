/*
 * Looks up, saves and deletes insured persons in the table tblPU6Person, using the shared
 * connection from GetConnection. Every query starts from selectCmd, appends AND clauses with their
 * parameters, and is read by one private mapper into PersonDTO objects. The column order in
 * selectCmd therefore fixes the ordinals the mapper reads. SavePerson first looks up the insurance
 * number to refuse duplicates, then inserts or updates depending on whether the DTO is new. The
 * single-person lookups return null when nothing matches and throw when more than one row matches.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Exceptions;
using System.Data.SQLite;
using System.Data;
using Base = VELLABEX.Domain.Base;
namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public partial class PersonDB : BaseDB, IPersonDB, IValidationContextItem, IClientPersonDB
    {
        /// <summary>
        /// WHERE 1 = 1 lets every filter be appended as "AND ..." without tracking which clause
        /// comes first. The trailing space separates it from appended clauses that do not start
        /// with a space.
        /// </summary>
        private static readonly string selectCmd =
            @"SELECT personId, ensuranceNum, lName, fName, mName FROM tblPU6Person WHERE 1 = 1 ";

        /// <summary>
        /// personId is not supplied, and InsertPerson does not write any generated id back into the
        /// DTO.
        /// </summary>
        private static readonly string insertCmd =
            @"INSERT INTO tblPU6Person(ensuranceNum, lName, fName, mName) VALUES(@ensuranceNum, @lName, @fName, @mName)";

        private static readonly string updateCmd =
            @"UPDATE tblPU6Person SET ensuranceNum = @ensuranceNum, lName = @lName, fName = @fName, mName = @mName WHERE personId = @personId";

        private static readonly string deleteCmd =
            @"DELETE FROM tblPU6Person WHERE personId = @personId";

        /// <summary>
        /// There is no WHERE clause, so this removes every person row.
        /// </summary>
        private static readonly string deleteAllCmd = "DELETE FROM tblPU6Person";

        /// <summary>
        /// An unfiltered select that returns every person, or an empty list when there are none.
        /// </summary>
        public List<PersonDTO> GetPersons()
        {
            string cmdText = selectCmd;
            using (SQLiteCommand command = new SQLiteCommand(cmdText, GetConnection()))
            {
                return GetPersons(command);
            }
        }

        public List<PersonDTO> GetPersons(string ensuranceNum, string lastName, string firstName, string middleName)
        {
            string cmdText = selectCmd;

            // Inputs are trimmed and upper-cased in C#, and the SQL also compares with UPPER. A
            // value that is empty after trimming adds no filter, the same as a null value.
            if (ensuranceNum != null) ensuranceNum = ensuranceNum.Trim().ToUpper();
            if (lastName != null) lastName = lastName.Trim().ToUpper();
            if (firstName != null) firstName = firstName.Trim().ToUpper();
            if (middleName != null) middleName = middleName.Trim().ToUpper();

            // Each filter is a substring match built as '%' || value || '%', so "IVAN" matches
            // both "IVANOV" and "PETRIVAN". For the name fields, Ё is replaced with Е on both
            // sides, so a search typed with Е also finds names stored with Ё.
            if (!string.IsNullOrEmpty(ensuranceNum))
                cmdText += "AND UPPER(ensuranceNum) LIKE '%'|| UPPER(@ensuranceNum) ||'%' ";

            if (!string.IsNullOrEmpty(lastName))
                cmdText += "AND REPLACE(UPPER(lName),'Ё','Е') LIKE '%' || REPLACE(UPPER(@lName),'Ё','Е') ||'%' ";

            if (!string.IsNullOrEmpty(firstName))
                cmdText += "AND REPLACE(UPPER(fName),'Ё','Е') LIKE '%' || REPLACE(UPPER(@fName),'Ё','Е') ||'%' ";

            if (!string.IsNullOrEmpty(middleName))
                cmdText += "AND REPLACE(UPPER(mName),'Ё','Е') LIKE '%' || REPLACE(UPPER(@mName),'Ё','Е') ||'%' ";

            using (SQLiteCommand command = new SQLiteCommand(cmdText, GetConnection()))
            {
                // Parameters are added under the same tests as the clauses above. The two sets of
                // tests must stay identical, or a clause would reference a parameter that was
                // never bound.
                if (!string.IsNullOrEmpty(ensuranceNum))
                    command.Parameters.Add(CreateInputParameter("@ensuranceNum", DbType.String, ensuranceNum));

                if (!string.IsNullOrEmpty(lastName))
                    command.Parameters.Add(CreateInputParameter("@lName", DbType.String, lastName));

                if (!string.IsNullOrEmpty(firstName))
                    command.Parameters.Add(CreateInputParameter("@fName", DbType.String, firstName));

                if (!string.IsNullOrEmpty(middleName))
                    command.Parameters.Add(CreateInputParameter("@mName", DbType.String, middleName));

                return GetPersons(command);
            }
        }

        /// <summary>
        /// An exact, case-insensitive match on the whole insurance number.
        /// </summary>
        public PersonDTO GetPersonByEnsuranceNumber(string ensuranceNum)
        {
            string cmdText = selectCmd + "AND UPPER(ensuranceNum) = UPPER(@ensuranceNum)";
            PersonDTO result;
            using (SQLiteCommand command = new SQLiteCommand(cmdText, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ensuranceNum", DbType.String, ensuranceNum));
                var persons = GetPersons(command);

                //Если найдено больше 1 совпадения - исключение
                switch (persons.Count)
                {
                    // Zero rows gives null and one row gives that person. Two or more rows mean
                    // the number is stored more than once, and that is reported by throwing rather
                    // than by picking one.
                    case 1:
                        result = persons[0];
                        break;
                    case 0:
                        result = null;
                        break;
                    default:
                        throw new ApplicationException(string.Format("Method GetPersonByEnsuranceNumber returns {0} rows", persons.Count));
                }
            }
            return result;
        }

        public bool SavePerson(PersonDTO person)
        {
            if (person == null) throw new ArgumentNullException("person");
            // This lookup can itself throw if the number already occurs more than once.
            PersonDTO copy = GetPersonByEnsuranceNumber(person.EnsuranceNumber);
            if (copy != null)
            {
                // A match is a conflict unless it is the very row being updated. Two cases raise
                // DuplicatedEnsuranceNumException carrying the stored person: a new person with a
                // number already taken, or an existing person whose PersonId differs from the
                // match. A person updated with their own number passes.
                if (person.IsNew() || (!person.IsNew() && person.PersonId != copy.PersonId))
                    throw new DuplicatedEnsuranceNumException("Person with this ensurance number already exists", copy);
            }

            // Returns true when at least one row was inserted or updated. An update whose personId
            // matches no row returns false.
            int result = person.IsNew() ? InsertPerson(person) : UpdatePerson(person);
            return result != 0;
        }

        public bool DeletePerson(PersonDTO person)
        {
            if (person == null) throw new ArgumentNullException("person");
            // A DTO for which IsNew is true is refused before any SQL runs.
            if (person.IsNew()) throw new ApplicationException("You can't delete new PersonDTO");

            int rowsAffected;
            using (SQLiteCommand command = new SQLiteCommand(deleteCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@personId", DbType.Int64, person.PersonId));
                rowsAffected = command.ExecuteNonQuery();
            }
            // Returns false when no row had this personId.
            return rowsAffected != 0;
        }

        public bool DeleteAllPersons()
        {
            // Any failure is logged and reported as false instead of being rethrown.
            try
            {
                using (var command = new SQLiteCommand(deleteAllCmd, GetConnection()))
                {
                    command.ExecuteNonQuery();
                }
            }
            catch (Exception e)
            {
                BaseDB.Log.Error("Ошибка при удалении всех ЗЛ из БД!", e);
                return false;
            }

            return true;
        }

        private static List<PersonDTO> GetPersons(SQLiteCommand command)
        {
            List<PersonDTO> result = new List<PersonDTO>();
            // Columns are read by position, in selectCmd's order. personId, ensuranceNum, lName
            // and fName are read without null checks, so those columns are expected to hold
            // values. Only mName may be NULL, and then it takes the string null value from
            // BaseDTO.GetNullValue.
            using (SQLiteDataReader reader = command.ExecuteReader(CommandBehavior.SingleResult))
            {
                while (reader.Read())
                {
                    PersonDTO person = new PersonDTO();
                    person.PersonId = reader.GetInt64(0);
                    person.EnsuranceNumber = reader.GetString(1);
                    person.LastName = reader.GetString(2);
                    person.FirstName = reader.GetString(3);
                    person.MiddleName = reader.IsDBNull(4) ? Base.BaseDTO.GetNullValue<string>(person.MiddleName) : reader.GetString(4);
                    result.Add(person);
                }
            }
            return result;
        }

        private static int InsertPerson(PersonDTO person)
        {
            int rowsAffected;
            using (SQLiteCommand command = new SQLiteCommand(insertCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ensuranceNum", DbType.String, person.EnsuranceNumber));
                command.Parameters.Add(CreateInputParameter("@lName", DbType.String, person.LastName));
                command.Parameters.Add(CreateInputParameter("@fName", DbType.String, person.FirstName));
                // A null-valued middle name is stored as SQL NULL rather than as BaseDTO's null
                // value. UpdatePerson binds it the same way.
                command.Parameters.Add(Base.BaseDTO.IsNullValue(person.MiddleName) ?
                    CreateInputParameter("@mName", DbType.String, DBNull.Value) :
                    CreateInputParameter("@mName", DbType.String, person.MiddleName));
                rowsAffected = command.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        private static int UpdatePerson(PersonDTO person)
        {
            int rowsAffected;
            using (SQLiteCommand command = new SQLiteCommand(updateCmd, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ensuranceNum", DbType.String, person.EnsuranceNumber));
                command.Parameters.Add(CreateInputParameter("@lName", DbType.String, person.LastName));
                command.Parameters.Add(CreateInputParameter("@fName", DbType.String, person.FirstName));
                command.Parameters.Add(Base.BaseDTO.IsNullValue(person.MiddleName) ?
                    CreateInputParameter("@mName", DbType.String, DBNull.Value) :
                    CreateInputParameter("@mName", DbType.String, person.MiddleName));
                command.Parameters.Add(CreateInputParameter("@personId", DbType.Int64, person.PersonId));

                rowsAffected = command.ExecuteNonQuery();
            }
            return rowsAffected;
        }

        /// <summary>
        /// Matches on the exact insurance number, the full last name, and the first letters of the
        /// first and middle names, all case-insensitive and with Ё folded to Е. ifnull turns a NULL
        /// on either side into an empty string. A missing middle-name initial therefore matches
        /// only a person whose stored middle name is NULL or empty. For example, the initials "П"
        /// and null match a row with fName "ПЁТР" and no mName.
        /// </summary>
        public PersonDTO GetPerson(string ensuranceNum, string lName, string fNameInitial, string mNameInitial)
        {
            // Each appended clause begins with its own space, so it does not rely on the trailing
            // space in selectCmd.
            string cmdText = selectCmd + " AND UPPER(ensuranceNum) = UPPER(@ensuranceNum) ";
            cmdText += " AND replace(UPPER(ifnull(LName, '')),'Ё','Е') = replace(UPPER(ifnull(@LName, '')),'Ё','Е') ";
            cmdText += " AND substr(replace(UPPER(ifnull(FName, '')),'Ё','Е'),1,1) = substr(replace(UPPER(ifnull(@FNameInitial, '')),'Ё','Е'),1,1) ";
            cmdText += " AND substr(replace(UPPER(ifnull(MName, '')),'Ё','Е'),1,1) = substr(replace(UPPER(ifnull(@MNameInitial, '')),'Ё','Е'),1,1) ";
            
            PersonDTO result;
            using (SQLiteCommand command = new SQLiteCommand(cmdText, GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@ensuranceNum", DbType.String, ensuranceNum));
                // Null arguments are bound as DBNull.Value, so the ifnull calls in the SQL can
                // turn them into empty strings.
                command.Parameters.Add(CreateInputParameter("@LName", DbType.String, lName ?? (object)DBNull.Value));
                command.Parameters.Add(CreateInputParameter("@FNameInitial", DbType.String, fNameInitial ?? (object)DBNull.Value));
                command.Parameters.Add(CreateInputParameter("@MNameInitial", DbType.String, mNameInitial ?? (object)DBNull.Value));
                var persons = GetPersons(command);

                //Если найдено больше 1 совпадения - исключение
                switch (persons.Count)
                {
                    case 1:
                        result = persons[0];
                        break;
                    case 0:
                        result = null;
                        break;
                    default:
                        throw new ApplicationException(string.Format("Method GetPerson(string ensuranceNum, string lName, string fNameInitial, string mNameInitial) returns {0} rows", persons.Count));
                }
            }
            return result;
        }

    }
}
