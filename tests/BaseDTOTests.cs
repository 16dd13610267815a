/*
 * Pins down the blank markers of BaseDTO: each field type uses its minimum value as "no value",
 * and zero and the empty string are not blanks. Nvl replaces only that marker with a default. The
 * DateTime marker must still be recognised after it is written to a SQLite DATETIME column and
 * read back.
 */
using System;
using System.Data.SQLite;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.DTO;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class BaseDTOTests
    {
        [Fact]
        public void NullValuesAreTheOnesTheDALAndTheRulesTest()
        {
            var pu6 = new PU6DTO();

            // A new form is operative (no pack) and its sums are blank, below any real value.
            Assert.True(BaseDTO.IsNullValue(pu6.PU6PackId));
            Assert.Equal(long.MinValue, pu6.PU6PackId);
            Assert.Equal(decimal.MinValue, pu6.PaymentSum);
            Assert.Equal(int.MinValue, pu6.Year);
            Assert.Null(pu6.SpecialMark1);
            Assert.True(pu6.FillDate < new DateTime(1901, 1, 1) && pu6.FillDate.IsNullValue());
            Assert.False(BaseDTO.IsNullValue(0) || BaseDTO.IsNullValue(0m) || BaseDTO.IsNullValue(""));
        }

        [Fact]
        public void NvlReplacesOnlyTheNullValue()
        {
            // Nvl(Int_NullValue, 0) gives 0 and Nvl(5, 0) keeps 5, so 0 * 60 + 5 = 5. A blank
            // first part therefore does not drag the sum to a huge negative value.
            Assert.Equal(5, BaseDTO.Nvl(BaseDTO.Int_NullValue, 0) * 60 + BaseDTO.Nvl(5, 0));
            Assert.Equal(0m, BaseDTO.Decimal_NullValue.Nvl());
            Assert.Equal(12.5m, 12.5m.Nvl(0));
        }

        [Fact]
        public void NullDateSurvivesADatabaseRoundTrip()
        {
            using (var connection = new SQLiteConnection("Data Source=:memory:").OpenAndReturn())
            using (var command = new SQLiteCommand("create table t (d DATETIME); insert into t values (@d); select d from t;", connection))
            {
                // The blank DateTime goes in as a parameter and comes back through ExecuteScalar.
                // IsNullValue must still match it after that round trip.
                command.Parameters.AddWithValue("@d", BaseDTO.DateTime_NullValue);
                var read = (DateTime)command.ExecuteScalar();
                Assert.True(BaseDTO.IsNullValue(read));
            }
        }
    }
}
