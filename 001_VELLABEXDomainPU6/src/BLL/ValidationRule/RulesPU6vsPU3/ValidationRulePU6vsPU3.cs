using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Domain.PU6.BLL.ValidationRule_Checker;

namespace VELLABEX.Domain.PU6.BLL.ValidationRule.RulesPU6vsPU3 {

    ///<summary>
    ///Если срок подачи ПУ-3 за отчетный период ПУ-6 (последний день месяца, следующего за кварталом) уже истек
    ///и на данное ЗЛ у страхователя нет ПУ-3 с КК ЗЛ 01 или 02 за тот же или более ранний период,
    ///то выводится сообщение о необходимости ПУ-3 за период Х кв. Y года.
    ///X - Квартал указанный в отчетном периоде ПУ-6.
    ///Y – Год указанный в отчетном периоде ПУ-6.
    ///</summary>
    public class RulePU3Required : IRulePU6 {

        #region Implementation of IRule

        public List<RuleMessage> Messages { get; set; }

        public bool Important { get; set; }

        #endregion

        public List<ItemDataFromPU6vsPU3Rule> DataPU6vsPU3 { get; set; }

        #region Implementation of IRulePU6

        public bool Check(PU6ValidationContext validationContext, PU6DTO pu6) {
            DataPU6vsPU3 = new List<ItemDataFromPU6vsPU3Rule>();
            Messages = new List<RuleMessage>();

            if(!PU3Necessary(validationContext,pu6)) {
                return true;
            }
            
            Messages.Add(new RuleMessage(RuleMessageType.Other, String.Format(ValidationMessages.PU3_126004.Text, pu6.Year, pu6.Quarter), ValidationMessages.PU3_126004.Code, pu6.Payer,pu6));
            DataPU6vsPU3.Add(new ItemDataFromPU6vsPU3Rule(pu6.PUPId, ValidationMessages.PU3_126004.Code, pu6.Year, pu6.PayerId, pu6.PU6Type, 0, 0, string.Empty, 0, 0));
                        
            return Messages.Count == 0;
        }

        public bool PU3Necessary(PU6ValidationContext validationContext, PU6DTO pu6) {
            var pu3Forms = validationContext.PU3DB.GetPU3Forms(pu6.Person, pu6.PayerId);

            var pu3FormsForPU6 = FindCorrespondingPU3For(pu6, pu3Forms);

            if(validationContext.Settings.GetCurrentDate() <= PU3RepPeriodEndDate(pu6.Year, pu6.Quarter))
                return false;
            if (validationContext.Settings.GetCurrentDate() > PU3RepPeriodEndDate(pu6.Year, pu6.Quarter) && pu3FormsForPU6.Count != 0)
                return false;
            return true;

        }

        public DateTime PU3RepPeriodEndDate(int year, int quarter) {
            //начало отчетного периода
            var date = (quarter * 3).ToString().PadLeft(2, '0');
            var yearPart = year;
            var startDate = DateTime.ParseExact("01." + date + "." + yearPart, "dd.MM.yyyy", CultureInfo.InvariantCulture);
            //конец отчетного периода
            startDate = startDate.AddMonths(1);
            var repPeriodEndDate = DateTime.ParseExact( DateTime.DaysInMonth( startDate.Year, startDate.Month ) + "." + startDate.Month.ToString().PadLeft(2,'0') + "." + startDate.Year,"dd.MM.yyyy", CultureInfo.InvariantCulture);
            return repPeriodEndDate;
        }

        public List<DTO.PU3Form.PU3Form> FindCorrespondingPU3For(PU6DTO pu6, List<DTO.PU3Form.PU3Form> pu3Forms) {
            return pu3Forms.Where(pu3 => pu3.Year * 4 + pu3.Quarter <= pu6.Year * 4 + pu6.Quarter
                                                && (pu3.KKZL == DTO.PU3Form.PU3FormKKZL.KKZL_01 ||
                                                pu3.KKZL == DTO.PU3Form.PU3FormKKZL.KKZL_02)).ToList();
        }

        #endregion

    }

    public class RulePU6vsPU3Settings {
        //коды видов деятельности для которых справку-подтвеждение (ПУ-3) необходимо подавать только за те периоды, в которых
        //начислены ЕТВ или ЕТСВ не менеее 0,01 за каждое ЗЛ
        public static List<string> Pu6vsPu3ExclusiveActivityTypes = new List<string>()
                                                             {
                                                                 "ЛЕТСОСТ240",
                                                                 "ЛЕТСОСТ144",
                                                                 "ЛЕТИСПЫТ",
                                                                 "ИНСПЕКТИР",                                                                 
                                                                 "ИТСИСП120" , 
                                                                 "ИТСИСП50" , 
                                                                 "ИТСВЕР60" , 
                                                                 "ИТСВЕР25" ,
                                                                 "БОРТОПЕР12",
                                                                 "БОРТОПЕР20",
                                                                 "БОРТПРОВ"
                                                             };

        public static decimal GetMargin(int year, int month) {
            decimal margin = 0.01m;

            //Проверки на погрешности для данных до 07.2016 г.
            var period = new DateTime(year, month, 1);
            if(period < new DateTime(2016, 07, 01))
                margin = 0.5m;

            return margin;
        }
    }

}
