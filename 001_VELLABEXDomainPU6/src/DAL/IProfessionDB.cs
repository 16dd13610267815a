using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.DAL
{
    public interface IProfessionDB
    {
        /// <summary>
        /// Получает коды профессии по: кода по ОКРБ и признака применения ОКРБ или ПЕРЕЧНЯ
        /// </summary>
        /// <param name="okrbCode"></param>
        /// <param name="subcode"></param>
        /// <param name="isOKRBProfession"></param>
        /// <returns></returns>
        ProfessionDTO GetProfession(int okrbCode, int subcode, bool isOKRBProfession);
        /// <summary>
        /// Получает коды профессии по: код профессии из базы и признака применения ОКРБ или ПЕРЕЧНЯ
        /// </summary>
        /// <param name="professionId"></param>
        /// <param name="isOKRBProfession"></param>
        /// <returns></returns>
        ProfessionDTO GetProfession(int professionId, bool isOKRBProfession);
    }
}
