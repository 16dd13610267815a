/*
 * Signals that an insurance number is already held by an existing person, and carries that
 * person's PersonDTO in ExistingPerson for the handler to show or reuse.
 */
using VELLABEX.Domain.PU6.DTO;
using System;

namespace VELLABEX.Nabivalka.PU6.DAL.Exceptions
{
    public class DuplicatedEnsuranceNumException : ApplicationException
    {
        public PersonDTO ExistingPerson { get; private set; }
        public DuplicatedEnsuranceNumException() { }
        public DuplicatedEnsuranceNumException(string message) : base(message) { }
        public DuplicatedEnsuranceNumException(string message, Exception innerException) : base(message, innerException) { }

        /// <summary>
        /// ExistingPerson stays null when a standard constructor is used, and this overload passes
        /// no message to the base class.
        /// </summary>
        public DuplicatedEnsuranceNumException(PersonDTO existingPerson)
        {
            ExistingPerson = existingPerson;
        }
        public DuplicatedEnsuranceNumException(string message, PersonDTO existingPerson):base(message)
        {
            ExistingPerson = existingPerson;
        }

        public DuplicatedEnsuranceNumException(string message, Exception innerException, PersonDTO existingPerson):base(message, innerException)
        {
            ExistingPerson = existingPerson;
        }
    }
}
