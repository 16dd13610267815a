/*
 * Moves person records between the database and a windows-1251 text file, one person per line as
 * four "="-terminated fields: number, last name, first name, middle name. UnloadPersonToFile reads
 * all persons through PersonDB and writes them out. LoadPersonFromFile parses the lines with
 * RegexPatternPerson, upper-cases the values, converts them with LanguageConverter, and saves only
 * persons whose number is not already stored and passes EnsuranceNumberValidator.Check2.
 * ClearPersons deletes all persons. Load and unload failures are logged through Program.Log and
 * reported as false with counts of -1.
 */
using log4net;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace VELLABEX.Nabivalka.PU6.BLL
{
    public class PersonManual
    {
        /// <summary>
        /// Exactly 14 letters or digits must come right before the first "=". Last and first names
        /// need at least one character, while the middle name may be empty;
        /// "ABCDEFGHIJKLMN=IVANOV=IVAN==" matches with an empty middle name. The pattern is
        /// unanchored, so one line can yield several persons, or none if it is malformed.
        /// </summary>
        private const string RegexPatternPerson =
            @"(?<EnsuranceNum>[\dA-Za-zА-Яa-я]{14})=\s*(?<LastName>[А-Яа-яЁёA-Za-z'`\-\.\s]+)\s*=\s*(?<FirstName>[А-Яа-яЁёA-Za-z'`\-\.\s]+)\s*=\s*(?<MiddleName>[А-Яа-яЁёA-Za-z'`\-\.\s]*)\s*=";

        public bool UnloadPersonToFile(string fullFileName, out int countUnloadedPersons)
        {
            List<PersonDTO> persons;
            try
            {
                PersonDB personDB = new PersonDB();
                persons = personDB.GetPersons();
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при загрузке списка ЗЛ из БД!", ex);
                // -1 tells a failure apart from an empty list, where the count stays 0.
                countUnloadedPersons = -1;
                return false;
            }

            countUnloadedPersons = 0;
            try
            {
                // FileMode.Create overwrites any existing file at this path.
                using (FileStream fileStream = new FileStream(fullFileName, FileMode.Create, FileAccess.ReadWrite))
                using (StreamWriter streamWriter =
                    new StreamWriter(fileStream, Encoding.GetEncoding("windows-1251")))
                {
                    foreach (PersonDTO person in persons)
                    {
                        // The trailing "=" is required by RegexPatternPerson, so
                        // LoadPersonFromFile can read this output back.
                        streamWriter.WriteLine("{0}={1}={2}={3}=",
                            person.EnsuranceNumber, person.LastName, person.FirstName, person.MiddleName);
                        countUnloadedPersons++;
                    }

                    streamWriter.Flush();
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при выгрузке списка ЗЛ в файл!", ex);
                countUnloadedPersons = -1;
                return false;
            }

            return true;
        }

        public bool LoadPersonFromFile(string fullFileName, out int countPersonsInFile, out int countLoadedPersons,
            out List<PersonDTO> incorrectEnsNumFormatPersons)
        {
            incorrectEnsNumFormatPersons = new List<PersonDTO>();
            string[] strArray;
            List<PersonDTO> list = new List<PersonDTO>();
            try
            {
                strArray = File.ReadAllLines(fullFileName, Encoding.GetEncoding("windows-1251"));
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при чтении списка ЗЛ из файла!", ex);
                countPersonsInFile = -1;
                countLoadedPersons = -1;
                return false;
            }

            Regex regex = new Regex(RegexPatternPerson, RegexOptions.Multiline);
            countPersonsInFile = 0;
            countLoadedPersons = 0;
            foreach (string input in strArray)
            {
                if (!string.IsNullOrEmpty(input))
                {
                    // Counts non-empty lines, not matches: a line with no match still counts, and
                    // a line with two matches counts once.
                    ++countPersonsInFile;
                    MatchCollection matchCollection = regex.Matches(input);
                    foreach (Match match in matchCollection)
                    {
                        var groups = match.Groups;
                        PersonDTO personDto = new PersonDTO();
                        personDto.EnsuranceNumber = groups["EnsuranceNum"].Value.ToUpper();
                        personDto.LastName = groups["LastName"].Value;
                        personDto.LastName = personDto.LastName.Trim().ToUpper();

                        personDto.FirstName = groups["FirstName"].Value;
                        personDto.FirstName = personDto.FirstName.Trim().ToUpper();

                        personDto.MiddleName = groups["MiddleName"].Value;
                        if (personDto.MiddleName != null)
                        {
                            personDto.MiddleName = personDto.MiddleName.Trim().ToUpper();
                        }

                        PersonDTO personNormalAlphabetDto = LanguageConverter.GetPersonInNormalAlphabet(personDto);
                        // A null result drops the person silently; it is neither saved nor listed
                        // as incorrect.
                        if (personNormalAlphabetDto != null)
                        {
                            list.Add(personNormalAlphabetDto);
                        }
                    }
                }
            }

            try
            {
                PersonDB personDb = new PersonDB();
                foreach (PersonDTO personDto in list)
                {
                    // A number already in the database is skipped without being counted or
                    // reported.
                    if (personDb.GetPersonByEnsuranceNumber(personDto.EnsuranceNumber) == null)
                    {
                        if (EnsuranceNumberValidator.Check2(personDto.EnsuranceNumber))
                        {
                            bool isPersonSaved = personDb.SavePerson(personDto);
                            if (isPersonSaved)
                            {
                                // If SavePerson returns false, the person is neither counted nor
                                // reported.
                                countLoadedPersons++;
                            }
                        }
                        else
                        {
                            incorrectEnsNumFormatPersons.Add(personDto);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Program.Log.Error("Ошибка при сохранении списка ЗЛ из файла в БД!", ex);
                // The count becomes -1 even if some persons were saved earlier in this loop, and
                // incorrectEnsNumFormatPersons keeps whatever it had collected.
                countLoadedPersons = -1;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true whenever it returns; an exception from DeleteAllPersons reaches the caller
        /// without being logged here.
        /// </summary>
        public bool ClearPersons()
        {
            PersonDB personDb = new PersonDB();
            personDb.DeleteAllPersons();
            return true;
        }
    }
}
