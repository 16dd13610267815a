/*
 * Tests of the person journal: adding persons through the dialog model, filtering, deleting,
 * rejecting bad or duplicate insurance numbers, and round-tripping persons through a text file.
 * Each test runs inside its own TestDatabase, so PersonsViewModel, PersonDB and PersonManual all
 * start on an empty database built from the install script. The dialog model PersonViewModel
 * judges input through SaveEnabled and its indexer. The journal PersonsViewModel saves its
 * PersonInRightAlphabet copy rather than the raw input.
 */
using System.IO;
using System.Linq;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.ViewModel;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class PersonsTests
    {
        /// <summary>
        /// Builds a dialog model from the four name fields; middle name may be null, as the tests
        /// pass it that way.
        /// </summary>
        private static PersonViewModel NewPerson(string ensuranceNum, string lastName, string firstName, string middleName)
        {
            return new PersonViewModel { EnsuranceNum = ensuranceNum, LastName = lastName, FirstName = firstName, MiddleName = middleName };
        }

        [Fact]
        public void SavedPersonIsFoundByFilterAndDeleted()
        {
            // Disposal restores the working directory and deletes the temporary folder, so the two
            // saved persons vanish after the test.
            using (new TestDatabase())
            {
                var journal = new PersonsViewModel();
                // кириллические А, Р, В в номере и латинские B, A, H, O в фамилии приводятся к своему алфавиту
                var ivanov = NewPerson("3010190А001РВ9", "ИBAHOB", "ИВАН", "ИВАНОВИЧ");
                // The mixed-alphabet input already passes validation, so letter normalisation does
                // not block SaveEnabled.
                Assert.True(ivanov.SaveEnabled);
                Assert.True(journal.SavePerson(ivanov.PersonInRightAlphabet));
                Assert.True(journal.SavePerson(NewPerson("3020290B002PB9", "ПЕТРОВ", "ПЁТР", null).PersonInRightAlphabet));

                // A leading space and lower case in the surname filter, and lower-case Latin
                // letters in the number filter, must still match the stored upper-case values for
                // the single result below.
                journal.FilterLastName = " иван";
                journal.FilterEnsuranceNum = "a001";
                journal.FilterPersons();
                // Single also proves ПЕТРОВ was excluded by at least one of the two filters.
                var found = Assert.Single(journal.Persons);
                // Reading the values back from the journal row shows the normalised alphabet was
                // stored, not only shown in the dialog.
                Assert.Equal(new[] { "3010190A001PB9", "ИВАНОВ", "ИВАН", "ИВАНОВИЧ" }, new[] { found.EnsuranceNumber, found.LastName, found.FirstName, found.MiddleName });

                // Resetting filters reloads both saved persons.
                journal.ResetFilters();
                Assert.Equal(2, journal.Persons.Count);
                journal.SelectedPerson = found;
                // Deletion goes through SelectedPerson, and the list refreshes afterwards to hold
                // only ПЕТРОВ.
                Assert.True(journal.DeleteSelectedPerson());
                Assert.Equal("ПЕТРОВ", Assert.Single(journal.Persons).LastName);
            }
        }

        [Fact]
        public void DialogRefusesBadDataAndReportsDuplicate()
        {
            using (new TestDatabase())
            {
                var journal = new PersonsViewModel();
                Assert.True(journal.SavePerson(NewPerson("3010190A001PB9", "ИВАНОВ", "ИВАН", null).PersonInRightAlphabet));

                // This number has 13 characters, one short of the 14 used elsewhere, so the
                // indexer returns an error text for EnsuranceNum.
                var bad = NewPerson("3010190A001PB", "ИВАНОВ", "ИВАН", null);
                Assert.False(bad.SaveEnabled);
                Assert.NotEmpty(bad["EnsuranceNum"]);
                // Correct length but still refused; it differs from the value accepted two lines
                // below only in its last character, so validation checks more than length and
                // alphabet.
                bad.EnsuranceNum = "3020290B002PB1";
                Assert.False(bad.SaveEnabled);
                bad.EnsuranceNum = "3020290B002PB9";
                Assert.True(bad.SaveEnabled);
                // A digit in the first name is enough to block saving.
                bad.FirstName = "ИВАН2";
                Assert.False(bad.SaveEnabled);

                // Lower-case Latin letters are normalised to the stored upper-case number and then
                // collide with the person saved above.
                var duplicate = NewPerson("3010190a001pb9", "СИДОРОВ", "ПЁТР", null);
                Assert.False(journal.SavePerson(duplicate.PersonInRightAlphabet));
                // The message names the person already in the database, not the rejected СИДОРОВ,
                // and shows the number in its stored form.
                Assert.Equal("В БД уже существует ЗЛ ИВАНОВ ИВАН с указанным страховым номером 3010190A001PB9!", journal.LastError);

                // Editing a loaded row keeps its number, so saving updates that person instead of
                // reporting a duplicate; Single confirms no second row appeared.
                var edit = new PersonViewModel(journal.Persons[0]) { FirstName = "ИОАНН" };
                Assert.True(edit.SaveEnabled);
                Assert.True(journal.SavePerson(edit.PersonInRightAlphabet));
                Assert.Equal("ИОАНН", Assert.Single(new PersonDB().GetPersons()).FirstName);
            }
        }

        [Fact]
        public void UnloadedFileLoadsBackWithSamePersons()
        {
            using (var db = new TestDatabase())
            {
                // Rows are inserted straight through SQL; the doubled quote stores a single
                // apostrophe, and the second person has no middle name.
                db.Execute(@"insert into tblPU6Person (EnsuranceNum, LName, FName, MName) values
                    ('3010190A001PB9', 'ЁЛКИН', 'СЕМЁН', 'ЯКОВЛЕВИЧ'), ('3020290B002PB9', 'Д''АРТАНЬЯН', 'ШАРЛЬ', NULL);");
                var manual = new PersonManual();
                int unloaded, inFile, loaded;
                // The relative path resolves in the test folder, because TestDatabase made it the
                // current directory.
                Assert.True(manual.UnloadPersonToFile("persons.txt", out unloaded));
                Assert.Equal(2, unloaded);
                Assert.True(manual.ClearPersons());
                Assert.Empty(new PersonDB().GetPersons());
                // A third record in windows-1251 with '=' between fields; it is counted as read
                // but must be reported as incorrect.
                File.AppendAllText("persons.txt", "3010190A001PB1=НЕВЕРНЫЙ=НОМЕР==\r\n", System.Text.Encoding.GetEncoding("windows-1251"));

                // inFile counts every record in the file (3), loaded counts only the accepted ones
                // (2), and incorrect holds the rejected persons.
                Assert.True(manual.LoadPersonFromFile("persons.txt", out inFile, out loaded, out var incorrect));
                Assert.Equal(3, inFile);
                Assert.Equal(2, loaded);
                Assert.Equal("НЕВЕРНЫЙ", Assert.Single(incorrect).LastName);
                // The missing middle name comes back empty, leaving a trailing space; sorting
                // makes the comparison independent of database order.
                Assert.Equal(new[] { "3010190A001PB9 ЁЛКИН СЕМЁН ЯКОВЛЕВИЧ", "3020290B002PB9 Д'АРТАНЬЯН ШАРЛЬ " },
                    new PersonDB().GetPersons().Select(p => string.Join(" ", p.EnsuranceNumber, p.LastName, p.FirstName, p.MiddleName)).OrderBy(s => s));
            }
        }
    }
}
