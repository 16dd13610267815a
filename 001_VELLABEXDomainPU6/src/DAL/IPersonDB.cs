using System.Collections.Generic;
using VELLABEX.Domain.Validations;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    /// <summary>
    /// Интерфейс доступа к данным о людях
    /// </summary>
    public interface IPersonDB: IValidationContextItem
    {
        /// <summary>
        /// Получает список людей
        /// </summary>
        /// <returns></returns>
        List<PersonDTO> GetPersons();

        /// <summary>
        /// Получает список людей по параметрам поиска
        /// </summary>
        /// <param name="ensuranceNum">СНИЛС</param>
        /// <param name="lastName">Фамилия</param>
        /// <param name="firstName">Имя</param>
        /// <param name="middleName">Отчетство</param>
        /// <returns></returns>
        List<PersonDTO> GetPersons(string ensuranceNum, string lastName, string firstName, string middleName);

        /// <summary>
        /// Получает список людей, связанных со справкой ПЮ
        /// </summary>
        /// <param name="payerId"></param>
        /// <returns></returns>
        List<PersonDTO> GetPayerPersons(int payerId);

        /// <summary>
        /// Получает сведения о физ лице по ID
        /// </summary>
        /// <param name="pupid"></param>
        /// <returns></returns>
        PersonDTO GetPerson(long pupid);

        /// <summary>
        /// Получает сведения о физ лице по номеру СНИЛС
        /// </summary>
        /// <param name="ensuranceNumber"></param>
        /// <returns></returns>
        PersonDTO GetPersonByEnsuranceNumber(string ensuranceNumber);

        /// <summary>
        /// Сохраняет информацию о физ.лице
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        bool SavePerson(PersonDTO person);

        /// <summary>
        /// Удаляет информацию о физ.лице
        /// </summary>
        /// <param name="person"></param>
        /// <returns></returns>
        bool DeletePerson(PersonDTO person);
    }
}
