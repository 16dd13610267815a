using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Строка предварительного разбиения форм на пачки: номер, тип, период и формы будущей пачки
    /// </summary>
    public class DgvFormationPackViewModel : ViewModelBase
    {
        private int? numberPack;

        /// <summary>
        /// Номер пачки
        /// </summary>
        public int? NumberPack
        {
            get => numberPack;
            set
            {
                if (numberPack == value) return;
                numberPack = value;
                NotifyPropertyChanged("NumberPack");
            }
        }

        /// <summary>
        /// Тип пачки (тип первой формы; формы задолженности идут в пачку основного типа)
        /// </summary>
        public PU6Type PU6Type { get; set; }

        /// <summary>
        /// Буква типа пачки, под которой пачка хранится и выгружается
        /// </summary>
        public string PU6TypeString
        {
            get { return PU6TypeConverter.ToStr(PU6Type); }
        }

        /// <summary>
        /// Год
        /// </summary>
        public int? Year { get; set; }

        /// <summary>
        /// Квартал
        /// </summary>
        public int? Quarter { get; set; }

        /// <summary>
        /// Количество форм в пачке
        /// </summary>
        public int PU6Count { get; set; }

        /// <summary>
        /// Формы пачки
        /// </summary>
        public List<PU6DTO> PU6Forms { get; } = new List<PU6DTO>();
    }
}
