/*
 * List item for a quarter: 3 displays as "3 квартал", while zero or a negative value displays as
 * empty text.
 */
namespace VELLABEX.Nabivalka.PU6.ViewModel
{
    public class QuarterViewModel
    {
        public int Quarter { get; set; }

        public override string ToString()
        {
            if (Quarter > 0)
            {
                return string.Format("{0} квартал", Quarter);
            }
            return string.Empty;
        }
    }
}
