using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    /// <summary>
    /// Интерфейс по работе с БД детализации профессий  
    /// Сюда относятся: Справочник «Досрочные пенсии. Разряды, зоны, группы»,
    /// Справочник «Зоны радиоактивного загрязнения» 
    /// Справочник «Разряды – Информация о досрочных пенсиях»  
    /// Информация о Зонах радиоактивного загрязнения 
    /// </summary>
    public interface IProfessionDetailDB
    {
        /// <summary>
        /// Находит детализацию профессии по номеру детализации и типу детализации
        /// </summary>
        /// <param name="professionDetailCode"></param>
        /// <param name="professionDetailTypeCode"></param>
        /// <returns></returns>
        ProfessionDetailDTO GetProfessionDetail(int professionDetailCode, int professionDetailTypeCode);

        /// <summary>
        /// Находит детализацию профессии по ID
        /// </summary>
        /// <param name="professionDetailId"></param>
        /// <returns></returns>
        ProfessionDetailDTO GetProfessionDetailById(int professionDetailId);

    }
}
