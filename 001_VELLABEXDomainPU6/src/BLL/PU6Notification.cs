/*
 * Builds the plain-text receipt for a processed PU6 pack. A header carries payer, file name,
 * department and processing date. The result line follows, then the error messages formatted by
 * ValidationLogFormatter.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.BLL.ValidationRule;
using VELLABEX.Domain.PU6.DAL;
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Domain.PU6.BLL
{
    public class PU6Notification
    {
        public static string Create(PackDTO pack, bool isValid, List<RuleMessage> errorMessages, int portalQueryType, int sysUserCode, IPPSUser user)
        {
            // Packs from the portal client show a fixed department name. Others look the name up
            // through user by sysUserCode, so user is read only in that case.
            var departmentName = portalQueryType == (int)PackSourceTypeDTO.PortalClient 
                ? "Портал" 
                : user.getDDepartmentNameBySysUserCode(sysUserCode);
            
            var header = "Квитанция о результатах обработки пачки форм ПУ-6\r\n\r\n" +
                              "\r\n" +
                              "Плательщик: " + pack.PayerName + "\r\n" +
                              "Файл: " + pack.FileName + "\r\n" +
                              "Орган Фонда: " + departmentName + "\r\n" + 
                              "Дата обработки:" + pack.CreationDate.ToShortDateString() + "\r\n";

            // On rejection the result is followed by a heading for the error list. On acceptance
            // the formatted messages are still appended.
            var result = isValid ? "принят" : "отказ\r\n Перечень ошибок: \r\n";

            return header + "Результат обработки: " + result + ValidationLogFormatter.GetSimpleTextPU6Messages(errorMessages);
        }
    }
}
