/*
 * Defines the special work codes as string constants. The static constructor fills lookup tables
 * for them: a rule value per code, groups of interchangeable codes keyed by the code that stands
 * for the group, and profession codes exempt from that substitution. The
 * GetActivityTypeCodesSuchAsInReportRow overloads use the groups and the exemption list to turn a
 * code into its group's key unless the profession is exempt. All tables are built once, before the
 * class is first used, and are shared static state.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.Base;

namespace VELLABEX.Domain.PU6.DTO
{
    /// <summary>
    /// коды видов работ
    /// </summary>
    public static class ActivityTypeCodes
    {
        /// <summary>
        /// Сп-1
        /// </summary>
        public const string СП1 = "СП1";

        /// <summary>
        /// Сп-2
        /// </summary>
        public const string СП2 = "СП2";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 характер работ и профессий на подземных работах по добыче полезных ископаемых, на строительстве и реконструкции шахт, в работах по обеспечению горноспасательных работ
        /// </summary>
        public const string ГОРНОСПАС = "ГОРНОСПАС";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 подземный характер работ и профессий
        /// </summary>
        public const string ПОДЗЕМРАБ = "ПОДЗЕМРАБ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 в виде профессиональной деятельности
        /// </summary>
        public const string ВЕДПРОФ = "ВЕДПРОФ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 работа в организациях текстильной и легкой промышленности
        /// </summary>
        public const string ТЕКСТИЛЬ = "ТЕКСТИЛЬ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 летные испытания
        /// </summary>
        public const string ЛЕТИСПЫТ = "ЛЕТИСПЫТ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 служба в учреждениях и органах УИС
        /// </summary>
        public const string УВД = "УВД";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 1 доставка твердых отходов за черту города населенных мест
        /// </summary>
        public const string ИТС = "ИТС";

        /// <summary>
        /// подлежащий досрочному назначению по Спику № 2 выполнение женской работы на тракторе
        /// </summary>
        public const string ТРАКТОРЖЕН = "ТРАКТОРЖЕН";

        /// <summary>
        /// подлежащий досрочному назначению по Спику № 2 выполнение мужской работы на тракторе
        /// </summary>
        public const string ТРАКТОРМУЖ = "ТРАКТОРМУЖ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 работа машиниста или помощника машиниста по управлению подъемными машинами в шахтах, на рудниках и распределительных устройствах
        /// </summary>
        public const string ОПЕРАТОР = "ОПЕРАТОР";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 выполнение творческой деятельности в театральных организациях
        /// </summary>
        public const string АРТИСТ5 = "АРТИСТ5";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 выполнение творческой деятельности в фильмотеатрах, областных и краевых филармониях
        /// </summary>
        public const string АРТИСТ10 = "АРТИСТ10";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 выполнение творческой деятельности в концертных организациях, в оперном репертуаре
        /// </summary>
        public const string АРТИСТ15 = "АРТИСТ15";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 профессиональная спортивная деятельность
        /// </summary>
        public const string ПРОФСПОРТ = "ПРОФСПОРТ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 в качестве спортсмена национальной сборной
        /// </summary>
        public const string НАЦСБОРН = "НАЦСБОРН";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 работа акушером
        /// </summary>
        public const string МЕДРАБ = "МЕДРАБ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 педагогическая работа в государственных и муниципальных учреждениях
        /// </summary>
        public const string ПЕДРАБ = "ПЕДРАБ";

        /// <summary>
        /// подлежащий досрочному назначению по Списку № 2 работа водолазов
        /// </summary>
        public const string ВОДОЛАЗ = "ВОДОЛАЗ";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Летно-летный состав 240 мес.
        /// </summary>
        public const string ЛЕТСОСТ240 = "ЛЕТСОСТ240";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Летно-летный состав 144 мес.
        /// </summary>
        public const string ЛЕТСОСТ144 = "ЛЕТСОСТ144";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица ИТС, имеющие право 120 мес.
        /// </summary>
        public const string ИТСИСП120 = "ИТСИСП120";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортпроводники, работавшие постоянно 60 мес.
        /// </summary>
        public const string ИТСВЕР60 = "ИТСВЕР60";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица ИТС, имеющие право 50 мес.
        /// </summary>
        public const string ИТСИСП50 = "ИТСИСП50";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортпроводники, работавшие постоянно 25 мес.
        /// </summary>
        public const string ИТСВЕР25 = "ИТСВЕР25";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица ИТС, имеющие право
        /// </summary>
        public const string ИТСИСП = "ИТСИСП";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортпроводники, работавшие постоянно
        /// </summary>
        public const string ИТСВЕР = "ИТСВЕР";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Не работавшие, но ранее имели право на учёт и работали в качестве кандидата (согласно описания класса InspectorRB) 
        /// </summary>
        public const string ИНСПЕКТИР = "ИНСПЕКТИР";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортоператор (20 мес.)
        /// </summary>
        public const string БОРТОПЕР20 = "БОРТОПЕР20";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортоператор (12 мес.)
        /// </summary>
        public const string БОРТОПЕР12 = "БОРТОПЕР12";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Бортпроводники, не работающие постоянно
        /// </summary>
        public const string БОРТПРОВ = "БОРТПРОВ";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица Водитель, ранее имеющий право
        /// </summary>
        public const string ВОДИТЕЛЬ = "ВОДИТЕЛЬ";

        /// <summary>
        /// учитываемый при присвоении статуса застрахованного лица
        /// </summary>
        public const string ПОЛЕФАКТ = "ПОЛЕФАКТ";

        /// <summary>
        /// для какого кода действует какое правило для перерасчета фактов (2002 без процентов, 2010 - с процентами)
        /// </summary>
        public static readonly Dictionary<string, byte> DictionaryRuleForExtra2 = new Dictionary<string, byte>();

        /// <summary>
        /// для одного кода действ. группируется список других кодов действ., для которых данный код сгодится (начиная с 2015)
        /// </summary>
        public static readonly Dictionary<string, List<string>> DictionaryRuleForChooseActivity = new Dictionary<string, List<string>>();

        /// <summary>
        /// список, в которых находятся коды действ., которые совпадают по сути
        /// </summary>
        public static readonly Dictionary<string, List<string>> DictionaryCompatibleActivities = new Dictionary<string, List<string>>();

        //профессии, для которых код вида работ не заменяется
        private static readonly List<string> AlwaysLetsost144 = new List<string>();

        /// <summary>
        /// Runs once before the first access to any static member. Dictionary.Add throws on a
        /// repeated key, so listing a code twice here would make every later use of the class fail
        /// with a TypeInitializationException.
        /// </summary>
        static ActivityTypeCodes()
        {
            // Every code defined above gets exactly one rule value. Value 0 goes to the СП1/СП2
            // codes, the other list-one and list-two codes except ВОДОЛАЗ, and ПОЛЕФАКТ.
            DictionaryRuleForExtra2.Add(СП1, 0);
            DictionaryRuleForExtra2.Add(СП2, 0);
            DictionaryRuleForExtra2.Add(ПОДЗЕМРАБ, 0);
            DictionaryRuleForExtra2.Add(ГОРНОСПАС, 0);
            DictionaryRuleForExtra2.Add(ВЕДПРОФ, 0);
            DictionaryRuleForExtra2.Add(ЛЕТИСПЫТ, 0);
            DictionaryRuleForExtra2.Add(УВД, 0);
            DictionaryRuleForExtra2.Add(ИТС, 0);
            DictionaryRuleForExtra2.Add(ТЕКСТИЛЬ, 0);
            DictionaryRuleForExtra2.Add(ТРАКТОРЖЕН, 0);
            DictionaryRuleForExtra2.Add(ТРАКТОРМУЖ, 0);
            DictionaryRuleForExtra2.Add(ОПЕРАТОР, 0);
            DictionaryRuleForExtra2.Add(АРТИСТ15, 0);
            DictionaryRuleForExtra2.Add(АРТИСТ10, 0);
            DictionaryRuleForExtra2.Add(АРТИСТ5, 0);
            DictionaryRuleForExtra2.Add(ПРОФСПОРТ, 0);
            DictionaryRuleForExtra2.Add(НАЦСБОРН, 0);
            DictionaryRuleForExtra2.Add(МЕДРАБ, 0);
            DictionaryRuleForExtra2.Add(ПЕДРАБ, 0);
            DictionaryRuleForExtra2.Add(ПОЛЕФАКТ, 0);

            // Value 1 goes to ВОДОЛАЗ and the ЛЕТСОСТ, ИТСИСП, ИТСВЕР, ИНСПЕКТИР, БОРТОПЕР and
            // БОРТПРОВ codes.
            DictionaryRuleForExtra2.Add(ВОДОЛАЗ, 1);
            DictionaryRuleForExtra2.Add(ЛЕТСОСТ240, 1);
            DictionaryRuleForExtra2.Add(ЛЕТСОСТ144, 1);
            DictionaryRuleForExtra2.Add(ИТСИСП120, 1);
            DictionaryRuleForExtra2.Add(ИТСВЕР60, 1);
            DictionaryRuleForExtra2.Add(ИТСИСП50, 1);
            DictionaryRuleForExtra2.Add(ИТСВЕР25, 1);
            DictionaryRuleForExtra2.Add(ИТСИСП, 1);
            DictionaryRuleForExtra2.Add(ИТСВЕР, 1);
            DictionaryRuleForExtra2.Add(ИНСПЕКТИР, 1);
            DictionaryRuleForExtra2.Add(БОРТОПЕР20, 1);
            DictionaryRuleForExtra2.Add(БОРТОПЕР12, 1);
            DictionaryRuleForExtra2.Add(БОРТПРОВ, 1);

            // ВОДИТЕЛЬ alone gets 2. A Dictionary indexer throws KeyNotFoundException for a
            // missing key, so a new code constant needs an entry here too.
            DictionaryRuleForExtra2.Add(ВОДИТЕЛЬ, 2);

            // These list instances are shared by reference: boortoper is the value of three
            // entries across two dictionaries, so a change made through any of them shows in all.
            // Each group also contains the code used as its key.
            var letsost = new List<string>() {ЛЕТСОСТ144, ЛЕТСОСТ240};
            var itsisp = new List<string>() {ИТСИСП120, ИТСВЕР60, ИТСИСП50, ИТСВЕР25, ИТСИСП, ИТСВЕР};
            var boortoper = new List<string>() {БОРТОПЕР20, БОРТОПЕР12};

            // Replaces the empty dictionary from the field initializer; assigning a static
            // readonly field is allowed in the static constructor. Each key is the code that every
            // member of its list is reported as: ЛЕТСОСТ144 becomes ЛЕТСОСТ240, any ИТСИСП/ИТСВЕР
            // variant becomes ИТСИСП, and БОРТОПЕР12 becomes БОРТОПЕР20. No code is in two lists,
            // so the result does not depend on enumeration order.
            DictionaryRuleForChooseActivity = new Dictionary<string, List<string>>()
            {
                {ЛЕТСОСТ240, letsost},
                {ИТСИСП, itsisp},
                {БОРТОПЕР20, boortoper}
            };

            // Both БОРТОПЕР codes point to the same two-code list, so each one's compatible set is
            // that pair, itself included.
            DictionaryCompatibleActivities.Add(БОРТОПЕР12, boortoper);
            DictionaryCompatibleActivities.Add(БОРТОПЕР20, boortoper);

            // Entries are exact strings compared with the profession text the lookup methods
            // build: the number, then a dot and the subcode when there is one. So "22196.1"
            // exempts only subcode 1 of that number, and "21094" only that number with no subcode.
            AlwaysLetsost144.Add("21094");
            AlwaysLetsost144.Add("21315.1");
            AlwaysLetsost144.Add("21315.2");
            AlwaysLetsost144.Add("22177");
            AlwaysLetsost144.Add("22196.1");
            AlwaysLetsost144.Add("22196.2");
            AlwaysLetsost144.Add("22208");
            AlwaysLetsost144.Add("22973.1");
            AlwaysLetsost144.Add("22973.2");
            AlwaysLetsost144.Add("22982.1");
            AlwaysLetsost144.Add("22982.2");
            AlwaysLetsost144.Add("23883.3");
            AlwaysLetsost144.Add("23669");
            AlwaysLetsost144.Add("23689");
            AlwaysLetsost144.Add("23792");
            AlwaysLetsost144.Add("24332.1");
            AlwaysLetsost144.Add("24332.2");
            AlwaysLetsost144.Add("24332.3");
            AlwaysLetsost144.Add("24332.4");
            AlwaysLetsost144.Add("24798");
            AlwaysLetsost144.Add("24802");
            AlwaysLetsost144.Add("25323");
            AlwaysLetsost144.Add("25336");
        }

        /// <summary>
        /// Builds the profession text, then applies the exemption check and group mapping. Example:
        /// okrbCode 22196 with subcode 1 gives "22196.1", which is exempt, so the code comes back
        /// as given. For a profession not in AlwaysLetsost144, ИТСВЕР25 becomes ИТСИСП.
        /// </summary>
        public static string GetActivityTypeCodesSuchAsInReportRow(string activityTypeCode, int okrbCode, int subcode)
        {
            // Starting from the input means an exempt profession or a code outside every group is
            // returned unchanged.
            string result = activityTypeCode;
            // The ".subcode" suffix is left off only when subcode is BaseDTO's null marker; a
            // number with no subcode then matches entries like "21094".
            string professionCodeText = okrbCode.ToString() + (BaseDTO.IsNullValue(subcode) ? string.Empty : "." + subcode.ToString());
            // The exemption skips every group, not only ЛЕТСОСТ, so ИТСВЕР25 on an exempt
            // profession also stays ИТСВЕР25.
            if (!AlwaysLetsost144.Contains(professionCodeText))
            {
                foreach (var dic in DictionaryRuleForChooseActivity)
                {
                    // Membership is an exact, case-sensitive string match. A key is in its own
                    // list, so a key code maps to itself.
                    if (dic.Value.Contains(activityTypeCode))
                    {
                        // The loop stops at the first group that holds the code; with disjoint
                        // groups this is the only match.
                        result = dic.Key;
                        break;
                    }
                }
            }
            // A code in no group, including null, comes back as passed.
            return result;
        }

        /// <summary>
        /// Same mapping for a caller that already has the profession text. The text must use the
        /// same "number.subcode" form, because the exemption is an exact string match: a
        /// differently formatted text such as "22196.01" is not exempt and gets mapped.
        /// </summary>
        public static string GetActivityTypeCodesSuchAsInReportRow(string activityTypeCode, string professionCodeText)
        {
            string result = activityTypeCode;
            // A null professionCodeText is not in the list, so the group mapping is applied.
            if (!AlwaysLetsost144.Contains(professionCodeText))
            {
                foreach (var dic in DictionaryRuleForChooseActivity)
                {
                    // Same exact match as the other overload; ЛЕТСОСТ144 on a non-exempt
                    // profession becomes ЛЕТСОСТ240.
                    if (dic.Value.Contains(activityTypeCode))
                    {
                        result = dic.Key;
                        break;
                    }
                }
            }
            // Returns activityTypeCode unchanged for exempt professions and for codes outside
            // every group, otherwise the key of its group.
            return result;
        }
    }
}
