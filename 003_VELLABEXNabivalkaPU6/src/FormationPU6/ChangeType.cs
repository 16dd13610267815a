namespace VELLABEX.Nabivalka.PU6.FormationPU6
{
    /// <summary>
    /// Тип действия над ПУ-6
    /// </summary>
    public enum ChangeType
    {
        /// <summary>
        /// Добавление новой формы
        /// </summary>
        Add,
        /// <summary>
        /// Редактирование существующей формы
        /// </summary>
        Edit
    }
}
