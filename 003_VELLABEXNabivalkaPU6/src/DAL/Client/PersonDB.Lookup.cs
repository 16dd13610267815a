/*
 * Looks up persons in the program's SQLite database through the class's shared select text and
 * reader helpers; because the journal belongs to a single payer, the payer id is not used to
 * filter.
 */
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.DAL.Client
{
    public partial class PersonDB
    {
        /// <summary>
        /// Журнал ЗЛ ведется для единственного страхователя базы: это все лица журнала
        /// </summary>
        public List<PersonDTO> GetPayerPersons(int payerId)
        {
            return GetPersons();
        }

        public PersonDTO GetPerson(long personId)
        {
            // The appended condition begins with AND, so it relies on selectCmd already ending in
            // a WHERE clause that it extends.
            using (SQLiteCommand command = new SQLiteCommand(selectCmd + "AND personId = @personId", GetConnection()))
            {
                command.Parameters.Add(CreateInputParameter("@personId", DbType.Int64, personId));
                var persons = GetPersons(command);
                // Returns null both when no row matches and when more than one row does.
                return persons.Count == 1 ? persons[0] : null;
            }
        }
    }
}
