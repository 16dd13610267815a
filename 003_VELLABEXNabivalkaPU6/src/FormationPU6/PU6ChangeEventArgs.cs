using VELLABEX.Domain.PU6.BLL.ValidationRule;

namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    public class PU6ChangeEventArgs : System.EventArgs
    {
        /// <summary>
		/// ID ПУ-6
		/// </summary>
        public long PU6Id { get; set; }

        /// <summary>
		/// Тип действия над ПУ-6
		/// </summary>
        public ChangeType ChangeType { get; set; }

        /// <summary>
        /// Признак валидности формы
        /// </summary>
        public bool IsValid { get; set; }

        /// <summary>
        /// Сообщения об ошибках
        /// </summary>
        public System.Collections.Generic.List<RuleMessage> ErrorMessages { get; set; }
    }
}
