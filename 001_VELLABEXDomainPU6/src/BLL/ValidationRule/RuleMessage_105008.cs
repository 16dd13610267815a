namespace VELLABEX.Domain.PU6.BLL.ValidationRule
{
    using DTO;

    /// <summary>
    /// Сообщение 105008 о форме за год и квартал; код берется из имени класса
    /// </summary>
    public class RuleMessage_105008
    {
        public RuleMessage Get(SeverityLevel level, PU6DTO pu6, int rowNumber)
        {
            return new RuleMessage(RuleMessageType.Other,
                string.Format(ValidationMessages.VM_25_105008.Text, pu6.Year, pu6.Quarter),
                RuleMessageHelpers.GetMessageCodeFromClassName(GetType()), pu6.Payer, pu6);
        }
    }
}
