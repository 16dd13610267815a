/*
 * Runs PU6FormsChecker over forms read from a seeded database, then checks the rows it reports and
 * the HTML that ValidationResultsPrinter builds from them. Data seeds one payer, an accepted
 * report whose single row fixes the special mark, activity code and tariff, and two quarter forms
 * that differ only in one monthly contribution. The other tests reuse that script with update
 * statements appended to it.
 */
using System.Linq;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Printing;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class CheckTests
    {
        /// <summary>
        /// A payer, two persons, an accepted report whose row has no end date, and two forms: ИВАНОВ's is
        /// good, ПЕТРОВ's has 100,00 of contributions on 1000,00 of payments at 9 % in February.
        /// </summary>
        public const string Data = @"
insert into tblPayer (payerId, unp, cShortName, FSZNREGDATE, CREGDATE, DONOTCHECKREGANDLIQDATES) values (500123456, 190000001, 'ООО ""Ромашка""', '2010-01-01 00:00:00', '2010-01-01 00:00:00', 0);
insert into tblPU6Person (EnsuranceNum, LName, FName, MName) values ('3010190A001PB1', 'ИВАНОВ', 'ИВАН', 'ИВАНОВИЧ'), ('3020290B002PB2', 'ПЕТРОВ', 'ПЁТР', 'ПЕТРОВИЧ');
insert into tblAverageSalary (Year, Month, Value) values (2024, 12, 2000), (2025, 1, 2000), (2025, 2, 2000), (2025, 3, 2000);
insert into tblVELLABEXReport (vellabexReportId, payerId, vellabexReportFormDate, startDate, vellabexReportNum, isClosed) values (1, 500123456, '2020-01-10 00:00:00', '2020-01-01 00:00:00', 1, 0);
insert into tblVELLABEXReportRow (vellabexReportRowId, orderNum, okrbCode, subCode, specialMark, activityTypeCode, tariff, vellabexProfessionId, vellabexReportId, vellabexProfessionName, payerId, workPlacesAmount, beginDate, endDate, rowType, isOKRBProfession)
  values (1, 1, 7212, 1, '1/1/2/-/-/-/-', 'СП1', 9.0, 1, 1, 'Электрогазосварщик, занятый на резке и ручной сварке', 500123456, 2, '2020-01-01 00:00:00', NULL, 'ADD', 0);
insert into tblVELLABEXReply (vellabexReplyId, vellabexReportId, vellabexStatus, payerId, formDate) values (1, 1, 5, 500123456, '2020-01-20 00:00:00');
insert into tblVELLABEXReportAddition (vellabexReportId, importDate) values (1, '2020-01-21 00:00:00');
insert into tblPU6 (PU6Id, PU6Type, PayerId, EnsuranceNum, LName, FName, MName, Year, Quarter, Tariff, PaymentSum, ContributionSum, Contribution, ActivityPeriodCount, ContributionCount, FillDate, Phone, ActivityTypeCode, PPSProfessionId, SpecialMark1, ProfessionCode, ProfessionSubCode, IsOKRB, ByConclusion) values
  (1, 'И', 500123456, '3010190A001PB1', 'ИВАНОВ', 'ИВАН', 'ИВАНОВИЧ', 2025, 1, 9.0, 3000.00, 270.00, 270.00, 1, 3, '2025-04-10 00:00:00', '80291234567', 'СП1', 1, '1/1/2/-/-/-/-', 7212, 1, 0, 0),
  (2, 'И', 500123456, '3020290B002PB2', 'ПЕТРОВ', 'ПЁТР', 'ПЕТРОВИЧ', 2025, 1, 9.0, 3000.00, 280.00, 280.00, 1, 3, '2025-04-10 00:00:00', '80291234567', 'СП1', 1, '1/1/2/-/-/-/-', 7212, 1, 0, 0);
insert into tblPU6ActivityPeriod (PU6AId, PU6Id, PayerId, DeteFrom, DateTo, ActivityTypeCode, ProfessionCode, ProfessionSubCode, IsOKRB, SpecialMark1, PPSProfessionId) values
  (1, 1, 500123456, '2025-01-01 00:00:00', '2025-03-31 00:00:00', 'СП1', 7212, 1, 0, '1/1/2/-/-/-/-', 1),
  (2, 2, 500123456, '2025-01-01 00:00:00', '2025-03-31 00:00:00', 'СП1', 7212, 1, 0, '1/1/2/-/-/-/-', 1);
insert into tblPU6Contribution (PU6CId, PU6Id, PayerId, Year, Month, PaymentSum, ContributionSum, Tariff) values
  (1, 1, 500123456, 2025, 1, 1000.00, 90.00, 9.0), (2, 1, 500123456, 2025, 2, 1000.00, 90.00, 9.0), (3, 1, 500123456, 2025, 3, 1000.00, 90.00, 9.0),
  (4, 2, 500123456, 2025, 1, 1000.00, 90.00, 9.0), (5, 2, 500123456, 2025, 2, 1000.00, 100.00, 9.0), (6, 2, 500123456, 2025, 3, 1000.00, 90.00, 9.0);";

        [Fact]
        public void CheckFlagsTheBadFormAndPassesTheGoodOne()
        {
            using (var db = new TestDatabase())
            {
                db.Execute(Data);
                var checker = new PU6FormsChecker();

                // Both seeded forms leave PU6PackId unset, so GetUnpackedPU6Forms returns both.
                checker.Check(new PU6DB().GetUnpackedPU6Forms());

                // Two forms are checked and one has errors. The second form's February row has 100
                // of contribution where 9 % of 1000 is 90, while every row of the first form is
                // 90.
                Assert.Equal(new[] { 2, 1 }, new[] { checker.TotalCount, checker.ErrorFormsCount });
                var row = Assert.Single(checker.Rows);
                // The person name is the surname followed by the initials of the first name and
                // patronymic.
                Assert.Equal("ПЕТРОВ П.П.", row.PersonName);
                // ErrorText numbers its messages "1)", "2)" and so on. The absence of "2)" proves
                // that the one bad month yields exactly one message.
                Assert.StartsWith("1) В форме ПУ-6 (год формы: 2025, квартал формы: 1) значение реквизита «Начислено (рублей) взносов", row.ErrorText);
                Assert.Contains("(100) должно соответствовать", row.ErrorText);
                Assert.DoesNotContain("2)", row.ErrorText);

                // The counts passed to Print appear as plain table cells, which the next two
                // asserts look for.
                string html = new ValidationResultsPrinter().Print(checker.Rows, 2, 2, 1);
                Assert.Contains("<td>2</td>", html);
                Assert.Contains("<td>1</td>", html);
                Assert.Contains("<td class='border'>3020290B002PB2</td>", html);
                Assert.Contains("<td class='border align-left'>ПЕТРОВ П.П.</td>", html);
                Assert.Contains("(100) должно соответствовать", html);
            }
        }

        [Fact]
        public void SpecialMarkMessagesNameTheMarkFirstAndComeOnce()
        {
            using (var db = new TestDatabase())
            {
                // Form 1 gets a first special mark that is absent from the report row and a second
                // mark 'НЕТ'. The form no longer matches the report, so the message also lists the
                // allowed profession codes.
                db.Execute(Data + @"
update tblPU6 set SpecialMark1 = '2/1/-/-/2/-/-', SpecialMark2 = 'НЕТ' where PU6Id = 1;");
                var checker = new PU6FormsChecker();

                // Take(1) keeps only the first form returned. Assert.Single below relies on that
                // being the patched form, because the second form also has an error.
                checker.Check(new PU6DB().GetUnpackedPU6Forms().Take(1).ToList());

                string text = Assert.Single(checker.Rows).ErrorText;
                Assert.Contains("«Дополнительные сведения: I(1)» (2/1/-/-/2/-/-) в форме ПУ-6 (год формы: 2025, квартал формы: 1) отсутствует", text);
                Assert.Contains("«Коды профессий (должностей)» 7212.1.", text);
                // The text is split on '\n' and the second-mark message must sit on exactly one
                // line, so a repeated message fails here.
                Assert.Single(text.Split('\n'), l => l.Contains("I(2)» (НЕТ)"));
            }
        }

        [Fact]
        public void ARejectionFormDoesNotTurnOffTheMarkAndProfessionListCheckOfTheFormsAfterIt()
        {
            using (var db = new TestDatabase())
            {
                // Form 1 becomes type 'О', and form 2 is switched to the OKRB profession list with
                // profession 1.
                db.Execute(Data + @"
update tblPU6 set PU6Type = 'О' where PU6Id = 1;
update tblPU6 set IsOKRB = 1, ProfessionId = 1 where PU6Id = 2;");
                var checker = new PU6FormsChecker();

                // Ordering by PU6Id puts the 'О' form first, so the checker meets it before form
                // 2. The list check must still run for form 2 and report that only value 2 is
                // allowed in the profession-list field.
                checker.Check(new PU6DB().GetUnpackedPU6Forms().OrderBy(f => f.PU6Id).ToList());

                Assert.Contains("допускается указывать значение 2 в реквизите «Справочник профессий", checker.Rows.Single(r => r.PersonName == "ПЕТРОВ П.П.").ErrorText);
            }
        }
    }
}
