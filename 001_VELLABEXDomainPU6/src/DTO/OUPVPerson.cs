using System;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// Для данных из ОУПВ
    /// </summary>
    public class OUPVPerson
    {
        /// <summary>
        /// Код субъекта ОПС (застрахованного лица)
        /// </summary>
        public long Pupid { get; set; }
        
        /// <summary>
        /// Страховой номер
        /// </summary>
        public string EnsuranceNum { get; set; }

        /// <summary>
        /// ФИО
        /// </summary>
        public string FullName { get; set; }

        /// <summary>
        /// Управление ПФР
        /// </summary>
        public int DepartmentCode { get; set; }

        /// <summary>
        /// Дата рождения
        /// </summary>
        public DateTime BirthDate { get; set; }

        /// <summary>
        /// Вид деятельности по трудовой книжке
        /// </summary>
        public string ActivityTypeCode { get; set; }

    }
}
