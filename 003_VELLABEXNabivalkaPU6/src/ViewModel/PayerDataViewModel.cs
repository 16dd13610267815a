/*
 * Backs a payer details form. It holds the payer identifier, UNP, name, registration and
 * liquidation dates and a date-check flag, checks the three text fields on every change, and
 * writes the result back through PayerDB. Each text setter calls CheckData, which re-runs all
 * three checks and sets SaveEnabled from the base class's error state. The constructor loads
 * starting values from PayerDB.GetPayer(int.MinValue). SavePayer reads that same payer and, when
 * the identifier differs, raises NewPayerIdSaving so a subscriber can approve SavePayerAndClearDB
 * instead of a plain SavePayer.
 */
using System;
using System.Text.RegularExpressions;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.Base;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    internal class PayerDataViewModel : ViewModelBase
    {
        private const int PAYER_STATECODE_LIQ = 4; //статус плательщика: снят с учета в связи с ликвидацией.
        private const int PAYER_STATECODE_ACTIVE = 1; //в качестве признака активного плательщика.

        #region Properties

        private string payerId;
        public string PayerId
        {
            get { return payerId; }
            set
            {
                if (payerId != value)
                {
                    payerId = value;
                    // CheckData runs before the notification, so SaveEnabled is already updated
                    // when listeners react to this change. An unchanged value skips both steps.
                    CheckData();
                    NotifyPropertyChanged(nameof(PayerId));
                }
            }
        }

        private string unp;
        public string UNP
        {
            get { return unp; }
            set
            {
                if (unp != value)
                {
                    unp = value;
                    CheckData();
                    NotifyPropertyChanged(nameof(UNP));
                }
            }
        }

        private string payerName;
        public string PayerName
        {
            get { return payerName; }
            set
            {
                if (payerName != value)
                {
                    // The name is stored upper-cased, so CheckPayerName and the saved ShortName
                    // both see the upper-case form. Retyping the same text in lower case still
                    // differs from the stored value and counts as a change.
                    payerName = value.ToUpper();
                    CheckData();
                    NotifyPropertyChanged(nameof(PayerName));
                }
            }
        }

        private DateTime gosRegDate;
        public DateTime GosRegDate
        {
            get { return gosRegDate; }
            set
            {
                // The date and flag setters only notify and never call CheckData, so they cannot
                // change SaveEnabled.
                if (GosRegDate != value)
                {
                    gosRegDate = value;
                    NotifyPropertyChanged(nameof(GosRegDate));
                }
            }
        }

        private DateTime liqSolutionDate;
        public DateTime LiqSolutionDate
        {
            get { return liqSolutionDate; }
            set
            {
                if (LiqSolutionDate != value)
                {
                    liqSolutionDate = value;
                    NotifyPropertyChanged(nameof(LiqSolutionDate));
                }
            }
        }

        private bool isCheckRegAndLiqDates;
        public bool IsCheckRegAndLiqDates
        {
            get { return isCheckRegAndLiqDates; }
            set
            {
                if (IsCheckRegAndLiqDates != value)
                {
                    isCheckRegAndLiqDates = value;
                    NotifyPropertyChanged(nameof(IsCheckRegAndLiqDates));
                }
            }
        }
        #endregion Properties

        /// <summary>
        /// Each read creates a new PayerDB and asks again; the result is not cached.
        /// </summary>
        public bool IsConclusionAvailableForPayer => new PayerDB().IsConclusionAvailableForPayer();

        /// <summary>
        /// Passed to NewPayerIdSaving subscribers. Continue starts true, so a handler that leaves
        /// it alone lets the save go ahead, while setting it false cancels the save.
        /// </summary>
        public class NewPayerIdSavingEventArgs : EventArgs
        {
            public int OldPayerId { get; private set; }
            public int NewPayerId { get; private set; }
            public bool Continue { get; set; }
            public NewPayerIdSavingEventArgs(int oldPayerId, int newPayerId) 
            {
                OldPayerId = oldPayerId;
                NewPayerId = newPayerId;
                this.Continue = true;
            }
        }
        public delegate void NewPayerIdSavingEventHandler(object sender, NewPayerIdSavingEventArgs args);
        public event NewPayerIdSavingEventHandler NewPayerIdSaving;

        /// <summary>
        /// Starts false and is set only through CheckData, so it stays false until a text property
        /// is assigned.
        /// </summary>
        private bool saveEnabled = false;
        public bool SaveEnabled
        {
            get
            {
                return saveEnabled;
            }
            set
            {
                if(saveEnabled != value)
                {
                    saveEnabled = value;
                    NotifyPropertyChanged(nameof(SaveEnabled));
                }
            }
        }

        public PayerDataViewModel()
        {
            // If no payer comes back, nothing is assigned, CheckData never runs and SaveEnabled
            // stays false. Otherwise each text setter validates all three fields. UNP and
            // PayerName still fail until they are assigned, so only the last assignment leaves the
            // final error state.
            VELLABEXPayerDTO payer = new PayerDB().GetPayer(int.MinValue);
            if (payer != null)
            {
                PayerId = payer.PayerId.ToString(System.Globalization.CultureInfo.InvariantCulture);
                UNP = payer.UNP.ToString(System.Globalization.CultureInfo.InvariantCulture);
                PayerName = payer.ShortName;
                GosRegDate = payer.GosRegDate;
                IsCheckRegAndLiqDates = payer.IsCheckRegAndLiqDates;
                LiqSolutionDate = payer.LiqSolutionDate;
            }
        }

        /// <summary>
        /// Returns true only when a PayerDB save call reports success. It returns false without
        /// saving when the identifier changes and either no handler is attached or a handler sets
        /// Continue to false.
        /// </summary>
        public bool SavePayer()
        {
            PayerDB payerDB = new PayerDB();
            VELLABEXPayerDTO oldPayerDTO = payerDB.GetPayer(Int32.MinValue);
            // Parse depends on CheckPayerId and CheckUNP having accepted exactly nine digits, e.g.
            // "123456789", which fits in Int32. Dates not later than BaseDTO.DateTime_NullValue
            // are stored as that value. The flag is inverted, so IsCheckRegAndLiqDates true gives
            // DoNotCheckRegAndLiqDates 0.
            VELLABEXPayerDTO newPayerDTO = new VELLABEXPayerDTO
            {
                PayerId = Int32.Parse(PayerId),
                UNP = Int32.Parse(UNP),
                ShortName = PayerName.Trim(),
                GosRegDate = GosRegDate > BaseDTO.DateTime_NullValue ? GosRegDate : BaseDTO.DateTime_NullValue,
                DoNotCheckRegAndLiqDates = IsCheckRegAndLiqDates ? 0 : 1,
                LiqSolutionDate = LiqSolutionDate > BaseDTO.DateTime_NullValue ? LiqSolutionDate : BaseDTO.DateTime_NullValue,
            };
            // A liquidation date later than the null value marks the payer as liquidated (state
            // 4); any other date gives active (state 1).
            if (LiqSolutionDate > BaseDTO.DateTime_NullValue)
            {
                newPayerDTO.PayerStateCode = PAYER_STATECODE_LIQ;
            }
            else
            {
                newPayerDTO.PayerStateCode = PAYER_STATECODE_ACTIVE;
            }
            bool forceSave = false;
            bool res = false;
            // With no stored payer, or with an unchanged identifier, a plain SavePayer is used.
            // Only a changed identifier takes the clearing path.
            if(oldPayerDTO != null)
            {
                if (oldPayerDTO.PayerId != newPayerDTO.PayerId)
                {
                    if (NewPayerIdSaving != null)
                    {
                        NewPayerIdSavingEventArgs args = new NewPayerIdSavingEventArgs(oldPayerDTO.PayerId, newPayerDTO.PayerId);
                        // All handlers share one args object and Continue is read after they have
                        // all run, so with several subscribers the last value written decides.
                        NewPayerIdSaving(this, args);
                        forceSave = args.Continue;
                    }
                    if (forceSave)
                        res = payerDB.SavePayerAndClearDB(newPayerDTO);
                }
                else
                    res = payerDB.SavePayer(newPayerDTO);
            }
            else
                res = payerDB.SavePayer(newPayerDTO);
            return res;
        }

        /// <summary>
        /// All three fields are rechecked on any text change, so SaveEnabled reflects the whole
        /// form and not just the field that was edited.
        /// </summary>
        private void CheckData()
        {
            CheckPayerId();
            CheckUNP();
            CheckPayerName();
            SaveEnabled = NoErrors();
        }

        /// <summary>
        /// - идентификатор плательщика, страхователя -
        /// УНПФ (обязательное поле, непустая строка).
        /// Ограничение: значение должно состоять из 9 цифр.
        /// </summary>
        private void CheckPayerId()
        {
            // Both anchors require the whole string to be nine digits, so "12345678" or
            // "1234567890" adds the error.
            if (!String.IsNullOrEmpty(PayerId) && Regex.IsMatch(PayerId, @"^\d{9}$"))
                RemoveError(nameof(PayerId));
            else
                AddError(nameof(PayerId), "Неверный формат УНПФ страхователя");

        }

        /// <summary>
        /// УНП (обязательное поле, непустая строка).
        /// Ограничение: значение должно состоять из 9 цифр.
        /// </summary>
        private void CheckUNP()
        {
            if (!String.IsNullOrEmpty(UNP) && Regex.IsMatch(UNP, @"^\d{9}$"))
                RemoveError(nameof(UNP));
            else
                AddError(nameof(UNP), "Неверный формат УНП");
        }

        /// <summary>
        /// Наименование страхователя (обязательное поле, непустая строка).
        /// Ограничения:
        ///     1) значение не должно содержать символы: ; : = &lt; &gt;
        ///     2) лидирующие и заключительные пробелы, а так же последовательность 
        ///        из двух и более пробелов не допустимы,
        ///     
        ///     3) последовательность символов "дефис" + "пробел" (и наоборот) не допустима
        /// </summary>
        private void CheckPayerName()
        {
            if (!String.IsNullOrEmpty(PayerName))
            {
                // Any earlier name error is cleared first, then at most one new message is added.
                // The branches are tried in order, so a name with both a colon and a leading space
                // reports only the invalid characters.
                RemoveError(nameof(PayerName));
                if (Regex.IsMatch(PayerName, @"[=<>;:]"))
                {
                    AddError(nameof(PayerName), "Наименования страхователя содержит недопустимые символы.");
                }
                else if (Regex.IsMatch(PayerName, @"^ ") || Regex.IsMatch(PayerName, @" $"))
                {
                    AddError(nameof(PayerName), "Лидирующие и заключительные пробелы не допустимы.");
                }
                else if (Regex.IsMatch(PayerName, @"  "))
                {
                    AddError(nameof(PayerName), "Два подряд пробела не допустимы.");
                }
                else if (Regex.IsMatch(PayerName, @"- ") || Regex.IsMatch(PayerName, @" -"))
                {
                    AddError(nameof(PayerName), "Последовательность символов дефис+пробел (и наоборот) не допустима.");
                }
            }
            else
                AddError(nameof(PayerName), "Наименования страхователя не может быть пустым.");
        }
    }
}
