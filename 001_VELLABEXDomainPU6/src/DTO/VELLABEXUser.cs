using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    public class VELLABEXUser
    {
        /// <summary>
        /// Id пользователя (ИСУП)
        /// </summary>
        public int UserId { get; set; }

        /// <summary>
        /// Id профиля
        /// </summary>
        public int ProfileId { get; set; }

        /// <summary>
        /// Id пользователя (система взаимодействия с ЕБПОиСУЭД)
        /// </summary>
        public int SysUserCode { get; set; }

        /// <summary>
        /// Признак включения в список ответственных инспекторов
        /// </summary>
        public bool IsInspector { get; set; }

        /// <summary>
        /// Признак включения в список ответственных банков
        /// </summary>
        public bool IsBanker { get; set; }

        /// <summary>
        /// Нужен в XML
        /// </summary>
        public int RoleType { get; set; }

        /// <summary>
        /// Нужен в XML
        /// </summary>
        public int DDepartmentCode { get; set; }

        /// <summary>
        /// Нужен в XML
        /// </summary>
        public string DDepartmentName { get; set; }
    }
}
