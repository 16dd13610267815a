namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Диапазон значений; из одного значения - диапазон из одной точки
    /// </summary>
    public class Range<T>
    {
        public T StartDate { get; set; }
        public T EndDate { get; set; }

        public Range(T value)
        {
            StartDate = value;
            EndDate = value;
        }
    }
}
