using System.Collections.Generic;

namespace VELLABEX.Domain.PU6.DTO
{
    public class ConclusionPeriod : Period
    {
        public decimal Tariff;  

        public ConclusionPeriod(System.DateTime dateFrom, System.DateTime dateTo, decimal tariff)
            : base(dateFrom, dateTo)
        {
            Tariff = tariff;
        }
    }

    public class Conclusion
    {
        public int Id;                               // Код
        public long pupid;                           // Код субъекта ОПС
        public int PayerId;                          // Код плательщика ПУ-6

        public PersonDTO Person;                     // физиеское лицо (лицевой счет, ФИО, пол, даты рождения и смерти)

        public string ActivityTypeCode;              // тип деятельности

        public string SpecialMark;                   // специальная отметка в заключиении

        public ProfessionDTO Profession;             // профессия

        public List<ConclusionPeriod> Periods;       // Периоды с тарифами 

        public Conclusion()
        {
            Periods = new List<ConclusionPeriod>();
        }
    }




}
