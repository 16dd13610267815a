/*
 * A pack of PU-6 forms with its number, type, quarter, year, payer data and stored totals for
 * payments, charged contributions and contributions taken, plus paid month amounts. The three
 * Get…FromPU6Forms methods compute the same kinds of totals again by summing the forms in
 * PU6Forms. The parameterless constructor sets fields to base-class null markers and an empty
 * list. The list constructor runs it first, then requires at least one form. Equality and hashing
 * use twelve pack-level fields and leave out the id, creation date, forms list, signature flag,
 * query id and file name.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Пачка обложек
    /// </summary>
    public class PackDTO : BaseDTO
    {
        /// <summary>
        /// Код пачки обложек
        /// </summary>
        public long PU6PackId { get; set; }

        /// <summary>
        /// Номер
        /// </summary>
        public long PackNum { get; set; }

        /// <summary>
        /// Вид пачки обложек
        /// </summary>                 
        public PU6Type PU6Type { get; set; }

        /// <summary>
        /// Номер квартала
        /// </summary>
        public int Quarter { get; set; }

        /// <summary>
        /// Год
        /// </summary>
        public int Year { get; set; }

        /// <summary>
        /// Дата создания
        /// </summary>
        public DateTime CreationDate { get; set; }

        /// <summary>
        /// Обложки пачки
        /// </summary>
        public List<PU6DTO> PU6Forms { get; set; }

        /// <summary>
        /// Плательщик
        /// </summary>
        public VELLABEXPayerDTO Payer { get; set; }

        #region Данные плательщика

        /// <summary>
        /// Код плательщика
        /// </summary>
        public int PayerId { get; set; }

        /// <summary>
        /// УНН плательщика
        /// </summary>
        public string UNN { get; set; }

        /// <summary>
        /// Название плательщика
        /// </summary>
        public string PayerName { get; set; }

        #endregion

        /// <summary>
        /// Зарплата
        /// </summary>
        public decimal PaymentSum { get; set; }

        /// <summary>
        /// Страховые взносы
        /// </summary>
        public decimal ContributionSum { get; set; }

        /// <summary>
        /// Взносов взято в ПУ-6
        /// </summary>
        public decimal Contribution { get; set; }

        /// <summary>
        /// Заявленное количество обложек в пачке
        /// </summary>
        public int PU6Count { get; set; }

        /// <summary>
        /// Признак того, что пачка подписана ЭЦП плательщика
        /// </summary>
        public bool IsECP { get; set; }

        /// <summary>
        /// Код запроса, которым пришла данная пачка
        /// </summary>
        public int PortalQueryId { get; set; }

        public string FileName { get; set; }

        #region Свойства не из БД

        /// <summary>
        /// Сумма выплат
        /// </summary>
        public decimal GetPaymentSumFromPU6Forms()
        {
            // Starts at the null marker so that a null or empty list gives that marker, not 0, and
            // an empty pack is told apart from one whose forms add up to zero.
            decimal output = Decimal_NullValue;

            if (PU6Forms != null && PU6Forms.Count > 0)
            {
                // Reset to 0 only once there is a form to add. For two forms with payments of 100
                // and 250.50, the result is 350.50.
                output = 0m;
                foreach (PU6DTO pu6 in PU6Forms)
                {
                    output += pu6.PaymentSum;
                }
            }

            return output;
        }

        /// <summary>
        /// Сумма начисленных взносов
        /// </summary>
        public decimal GetContributionSumFromPU6Forms()
        {
            // Same rule as the payment total: the null marker for no forms, otherwise the sum of
            // each form's ContributionSum.
            decimal output = Decimal_NullValue;

            if (PU6Forms != null && PU6Forms.Count > 0)
            {
                output = 0m;
                foreach (PU6DTO pu6 in PU6Forms)
                {
                    output += pu6.ContributionSum;
                }
            }

            return output;
        }

        /// <summary>
        /// Взносов взято
        /// </summary>
        public decimal GetContributionFromPU6Forms()
        {
            // Same rule again, summing each form's Contribution; a single form's value comes back
            // unchanged.
            decimal output = Decimal_NullValue;

            if (PU6Forms != null && PU6Forms.Count > 0)
            {
                output = 0m;
                foreach (PU6DTO pu6 in PU6Forms)
                {
                    output += pu6.Contribution;
                }
            }

            return output;
        }

        #region Данные из 2-контролей

        /// <summary>
        /// Plain stored values; no method here fills them or checks them against the forms.
        /// </summary>
        public decimal ASURPaidMonth1 { get; set; }
        public decimal ASURPaidMonth2 { get; set; }
        public decimal ASURPaidMonth3 { get; set; }

        public decimal PayedYear { get; set; }

        #endregion

        #endregion

        /// <summary>
        /// The call to this() runs first, so every default is already set before the given list
        /// replaces the empty one.
        /// </summary>
        public PackDTO(List<PU6DTO> pu6Forms)
            : this()
        {
            if (pu6Forms == null || pu6Forms.Count < 1)
            {
                throw new ArgumentException("Список форм ПУ-6 пуст", "pu6Forms");
            }

            PU6Forms = pu6Forms;
            // PU6Count is taken from the list at construction; AddPU6 leaves it as it is.
            PU6Count = pu6Forms.Count;
        }

        #region Конструктор
        public PackDTO()
        {
            PU6PackId = GetNullValue(PU6PackId);
            PackNum = GetNullValue(PackNum);
            Quarter = GetNullValue(Quarter);
            Year = GetNullValue(Year);
            CreationDate = GetNullValue(CreationDate);
            PU6Forms = new List<PU6DTO>();
            Payer = null;
            PayerId = GetNullValue(PayerId);
            UNN = GetNullValue(UNN);
            PayerName = GetNullValue(PayerName);
            PaymentSum = GetNullValue(PaymentSum);
            ContributionSum = GetNullValue(ContributionSum);
            Contribution = GetNullValue(Contribution);
            PortalQueryId = GetNullValue(PortalQueryId);         
            
            PayedYear=GetNullValue(PayedYear);
            ASURPaidMonth1 = GetNullValue(ASURPaidMonth1);
            ASURPaidMonth2 = GetNullValue(ASURPaidMonth2);
            ASURPaidMonth3 = GetNullValue(ASURPaidMonth3);
        }
        #endregion

        /// <summary>
        /// Добавить форму ПУ-6 в список форм пачки
        /// </summary>
        /// <param name="pu6"></param>
        public void AddPU6(PU6DTO pu6)
        {
            // PU6Forms has a public setter and may have been set to null, so the list is created
            // again before the form is added.
            if (PU6Forms == null)
            {
                PU6Forms = new List<PU6DTO>();
            }

            PU6Forms.Add(pu6);
        }

        public bool Equals(PackDTO other)
        {
            if (other == null)
            {
                return false;
            }
            if (ReferenceEquals(this, other))
            {
                return true;
            }
            // Payer is compared through its own Equals, and UNN by string value.
            return other.PackNum == PackNum && Equals(other.PU6Type, PU6Type) && other.Quarter == Quarter && other.Year == Year && Equals(other.Payer, Payer) && other.PayerId == PayerId && other.UNN == UNN && Equals(other.PayerName, PayerName) && other.PaymentSum == PaymentSum && other.ContributionSum == ContributionSum && other.Contribution == Contribution && other.PU6Count == PU6Count;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // An exact type check, so a subclass instance never equals a PackDTO.
            if (obj.GetType() != typeof(PackDTO))
            {
                return false;
            }
            return Equals((PackDTO)obj);
        }

        /// <summary>
        /// Folds the same twelve fields that Equals compares, in the same order, multiplying by 397
        /// and XOR-ing each one in; unchecked lets the product wrap on overflow.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = PackNum.GetHashCode();
                hashCode = (hashCode * 397) ^ PU6Type.GetHashCode();
                hashCode = (hashCode * 397) ^ Quarter;
                hashCode = (hashCode * 397) ^ Year;
                hashCode = (hashCode * 397) ^ (Payer != null ? Payer.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ PayerId;
                hashCode = (hashCode * 397) ^ (UNN).GetHashCode();
                hashCode = (hashCode * 397) ^ (PayerName != null ? PayerName.GetHashCode() : 0);
                hashCode = (hashCode * 397) ^ PaymentSum.GetHashCode();
                hashCode = (hashCode * 397) ^ ContributionSum.GetHashCode();
                hashCode = (hashCode * 397) ^ Contribution.GetHashCode();
                hashCode = (hashCode * 397) ^ PU6Count;
                return hashCode;
            }
        }
    }
}
