/*
 * The text of a pack file. The first line describes the pack, each next line one form of the pack
 * with its periods of work and monthly sums. Fields end with '=', as in the persons' file; an empty
 * value is an empty field. Amounts have two decimals and a point, dates are dd.MM.yyyy.
 */
using System;
using System.Globalization;
using System.Text;
using VELLABEX.Domain.Base;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    public static class PU6PackConverter
    {
        /// <summary>
        /// Текст файла пачки: строка пачки, затем по строке на каждую форму пачки
        /// </summary>
        public static string PU6PackToText(PackDTO pack)
        {
            var text = new StringBuilder();
            // номер плательщика, УНП, наименование, номер пачки, тип, год, квартал, количество форм,
            // суммы выплат, начисленных и уплаченных взносов, дата создания, данные о перечислениях
            Append(text, pack.PayerId, pack.UNN, pack.PayerName, pack.PackNum, PU6TypeConverter.ToStr(pack.PU6Type),
                pack.Year, pack.Quarter, pack.PU6Count, pack.PaymentSum, pack.ContributionSum, pack.Contribution,
                pack.CreationDate, pack.PayedYear, pack.ASURPaidMonth1, pack.ASURPaidMonth2, pack.ASURPaidMonth3);
            text.Append("\r\n");
            foreach (PU6DTO pu6 in pack.PU6Forms)
            {
                // тип, страховой номер, ФИО, год, квартал, код вида работ, тариф, код профессии,
                // специальная отметка, суммы выплат, начисленных и уплаченных взносов, дата заполнения
                Append(text, PU6TypeConverter.ToClientStr(pu6.PU6Type), pu6.EnsuranceNum, pu6.LName, pu6.FName, pu6.MName,
                    pu6.Year, pu6.Quarter, pu6.ActivityTypeCode, pu6.Tariff,
                    BaseDTO.IsNullValue(pu6.ProfessionCode) ? null : pu6.OkrbCodeAndSubcode, pu6.SpecialMark1,
                    pu6.PaymentSum, pu6.ContributionSum, pu6.Contribution, pu6.FillDate);
                // количество периодов работы и их даты начала и окончания
                Append(text, pu6.ActivityPeriods.Count);
                foreach (ActivityPeriodDTO period in pu6.ActivityPeriods)
                {
                    Append(text, period.DateFrom, period.DateTo);
                }
                // количество месяцев и по каждому: месяц, сумма выплат, начисленные взносы
                Append(text, pu6.Contributions.Count);
                foreach (ContributionDTO contribution in pu6.Contributions)
                {
                    Append(text, contribution.Month, contribution.PaymentSum, contribution.ContributionSum);
                }
                text.Append("\r\n");
            }
            return text.ToString();
        }

        private static void Append(StringBuilder text, params object[] fields)
        {
            foreach (object field in fields)
            {
                text.Append(ToField(field)).Append('=');
            }
        }

        private static string ToField(object value)
        {
            switch (value)
            {
                case int i:
                    return BaseDTO.IsNullValue(i) ? string.Empty : i.ToString(CultureInfo.InvariantCulture);
                case long l:
                    return BaseDTO.IsNullValue(l) ? string.Empty : l.ToString(CultureInfo.InvariantCulture);
                case decimal d:
                    return BaseDTO.IsNullValue(d) ? string.Empty : d.ToString("0.00", CultureInfo.InvariantCulture);
                case DateTime dt:
                    return BaseDTO.IsNullValue(dt) ? string.Empty : dt.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                default:
                    return value == null ? string.Empty : value.ToString();
            }
        }
    }
}
