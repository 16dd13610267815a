/*
 * Program settings in which the default year and quarter start as the BaseDTO empty sentinel and
 * the form type as PU6Type.None until set.
 */
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Параметры программы: руководитель, телефон и значения по умолчанию для новых форм
    /// </summary>
    public class PU6ParamsDTO : BaseDTO
    {
        public string ChiefFIO { get; set; }
        public string Phone { get; set; }
        public int DefaultYear { get; set; }
        public int DefaultQuarter { get; set; }
        public PU6Type DefaultPU6Type { get; set; }

        public PU6ParamsDTO()
        {
            DefaultYear = Int_NullValue;
            DefaultQuarter = Int_NullValue;
            DefaultPU6Type = PU6Type.None;
        }

        public override string ToString()
        {
            // Formats the raw fields with no sentinel check, so an unset year or quarter prints as
            // int.MinValue.
            return string.Format("{0}; {1}; {2}; {3}; {4}", ChiefFIO, Phone, DefaultYear, DefaultQuarter, DefaultPU6Type);
        }
    }
}
