namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Форма, исключенная из повторного контроля по коду ошибки
    /// </summary>
    public class RecontrolExclusionRecord
    {
        public string PU6Key { get; set; }
    }
}
