/*
 * List item that wraps a PU6SpecialMarkModel and shows that model's own text, or empty text while
 * no model is set.
 */
using VELLABEX.Nabivalka.PU6.Model;

namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    /// <summary>
    /// Элемент списка особых показателей
    /// </summary>
    public class SpecialMarkViewModel
    {
        public PU6SpecialMarkModel SpecialMark { get; set; }

        public override string ToString()
        {
            return SpecialMark != null ? SpecialMark.ToString() : string.Empty;
        }
    }
}
