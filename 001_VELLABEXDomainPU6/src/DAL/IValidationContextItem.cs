namespace VELLABEX.Domain.PU6.DAL
{
    /// <summary>
    /// Элемент, который можно передать в контекст проверки
    /// </summary>
    public interface IValidationContextItem
    {
    }
}
