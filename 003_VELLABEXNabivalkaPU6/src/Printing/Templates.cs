/*
 * Holds the HTML fragments, with Templater20 markup, that make up a printed PU-6 pack: a title
 * page summing the pack, and, for each form, a main part, the section 2 heading and periods table,
 * and a footer. Values arrive as {{name}} placeholders, {% if %} blocks decide which box gets an
 * X, and {% for %} blocks emit one table row per element. The pipe applies the filters ToDecimal,
 * ToDate and MonthNumToMonthName to raw field text. Form-type codes are grouped the same way
 * throughout: 1 and 5 original, 2 and 7 corrective, 3 cancelling, 4 and 6 pension assignment.
 */
namespace VELLABEX.Nabivalka.PU6.Printing
{
    /// <summary>
    /// Every field is public static and writable rather than constant, so assigning one replaces
    /// that fragment for every later use in the process. Nothing in this class renders or joins the
    /// fragments.
    /// </summary>
    public class Templates
    {
        /// <summary>
        /// Pack title page: unp, payerid and payername, the pack number packnum and page count
        /// pagecount, then a totals table. The table rows are original, corrective and pension
        /// assignment. paymentsum, contributionsum and contribution pass through ToDecimal and
        /// print only in the row whose code pair contains pu6type, so one title page carries totals
        /// for a single form type. The cancelling row holds a fixed Х in all three columns.
        /// Signature lines for the manager, the submitter and the receiver follow, and the page
        /// ends with its own pagebreak div containing &amp;nbsp.
        /// </summary>
        public static string PU6PackTitle = @"            
        <div class='page'>
          <div class='first_page'>
            <p style='text-align: center;'>Описание пачки документов персонифицированного учета,<br>содержащей формы ПУ-6 ""Индивидуальные сведения<br>на профессиональное пенсионное страхование""</p>

                <table class='border'>
                    <tr>
                        <td class='padded'>Сведения о плательщике страховых взносов:</td>
                    </tr>
                    <tr>
                        <td class='padded'>Идентификационный код&nbsp&nbsp&nbsp{{unp}}</td>
                    </tr>
                    <tr>
                        <td class='padded'>Учетный номер плательщика&nbsp&nbsp&nbsp{{payerid}}</td>
                    </tr>
                    <tr>
                        <td class='padded'>Наименование&nbsp&nbsp&nbsp{{payername}}</td>
                    </tr>
                </table>

                <br>
                <span>Номер пачки {{packnum}}</span><br>
                <span>Количество листов в пачке {{pagecount}}</span>
                <br><br>

                <table class='table'>
                    <tr>
                        <td width='150px' rowspan=2 style='text-align: center;'>Итого по типам форм</td>
                        <td colspan=2>Начислено(рублей)</td>
                        <td width='250px' rowspan=2>Сумма уплаченных<br>взносов на<br>профессиональное<br> пенсионное<br>страхование</td>
                    </tr>
                    <tr>
                        <td width='250px'>выплат, на которые<br>начисляются взносы<br>на профессиональное<br>пенсионное<br> страхование</td>
                        <td width='250px'>взносов на профессиональное пенсионное страхование</td>
                    </tr>
                    <tr>
                        <td>Исходная</td>
                        <td>{%if pu6type in (1, 5) %}{{paymentsum | ToDecimal }}{% endif %}{%if pu6type != 1 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (1, 5) %}{{contributionsum | ToDecimal }}{% endif %}{%if pu6type != 1 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (1, 5) %}{{contribution | ToDecimal }}{% endif %}{%if pu6type != 1 %}&nbsp{%endif%}</td>
                    </tr>
                    <tr>
                        <td>Корректирующая</td>
                        <td>{%if pu6type in (2, 7) %}{{paymentsum | ToDecimal }}{% endif %}{%if pu6type != 2 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (2, 7) %}{{contributionsum | ToDecimal }}{% endif %}{%if pu6type != 2 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (2, 7) %}{{contribution | ToDecimal }}{% endif %}{%if pu6type != 2 %}&nbsp{%endif%}</td>
                    </tr>
                    <tr>
                        <td>Назначение пенсии</td>
                        <td>{%if pu6type in (4, 6) %}{{paymentsum | ToDecimal }}{% endif %}{%if pu6type != 4 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (4, 6) %}{{contributionsum | ToDecimal }}{% endif %}{%if pu6type != 4 %}&nbsp{%endif%}</td>
                        <td>{%if pu6type in (4, 6) %}{{contribution | ToDecimal }}{% endif %}{%if pu6type != 4 %}&nbsp{%endif%}</td>
                    </tr>
                    <tr>
                        <td>Отменяющая</td>
                        <td style='text-align: center;'>Х</td>
                        <td style='text-align: center;'>Х</td>
                        <td style='text-align: center;'>Х</td>
                    </tr>
                </table>
                
                <br>

                    <table style='width: 100%; padding-top: 20px;'>
                        <tr>
                            <td>Руководитель ____________________</td> <td>__________________________________</td>
                        </tr>
                        <tr class='small_font'>
                            <td style='padding-left: 160px; padding-bottom: 25px;'>(подпись)</td>  <td style='padding-left:75px; padding-bottom: 25px;'>(инициалы, фамилия)</td>
                        </tr>
                        
                        <tr>
                            <td>Сдал<span style='margin-left: 65px;'>____________________</span></td> <td>__________________________________</td>
                        </tr>
                        <tr class='small_font'>
                            <td style='padding-left: 160px; padding-bottom: 25px;'>(подпись)</td> <td style='padding-left:75px; padding-bottom: 25px;'>(инициалы, фамилия)</td>
                        </tr>

                        <tr>
                            <td>Принял<span style='margin-left: 45px;'>____________________</span></td>  <td>__________________________________</td>
                        </tr>
                        <tr class='small_font'>
                            <td style='padding-left: 160px; padding-bottom: 25px;'>(подпись)</td>  <td style='padding-left:75px; padding-bottom: 25px;'>(инициалы, фамилия)</td> 
                        </tr>


                        <tr><td colspan='2'>__________________________</td></tr>
                        <tr class='small_font'><td colspan='2' style='padding-left: 50px;'>(Дата приема ДПУ)</td></tr>
                    </table>

          </div>
        </div>

        <div class='pagebreak'>&nbsp</div>
            ";


        /// <summary>
        /// Main form part. It opens the page and pu6form divs and leaves both open, so
        /// PU6FormFooter has to come after it. Its fields are pu6number, the insurance number, the
        /// three names, the quarter (X in the box equal to 1 to 4, a spacer elsewhere) and one
        /// bordered cell per element of items in the year column. Form-type boxes follow the code
        /// pairs, byConclusion 1 ticks the expertise box, and tariff prints as given. Each element
        /// of sums adds a row of Month, PaymentSum and ContributionSum through filters, with an
        /// empty paid cell; only the Итого row shows ContributionTotal.
        /// </summary>
        public static string PU6FormPart1 =
            @"            
          <div class='page'>
            <div class='pu6form'>
                <div  class='pu6formheader'>Стр. {{pu6number}}</div>
                <div  class='pu6formheader'>Форма ПУ-6</div>
                <div class='header'><b> ИНДИВИДУАЛЬНЫЕ СВЕДЕНИЯ<br/>НА ПРОФЕССИОНАЛЬНОЕ ПЕНСИОННОЕ СТРАХОВАНИЕ</b></div>
                <p style='text-align: right;'>Тип формы</p>


                <table style='width: 550px; display: inline-block;'>
                    <tr>
                        <td colspan='3'>Страховой номер &nbsp&nbsp<span style='text-decoration: underline'>{{ensurancenum}}</span></td>
                    </tr>
                    <tr>
                        <td colspan='3'>Фамилия &nbsp&nbsp<span style='text-decoration: underline'>{{lname}}</span></td>
                    </tr>
                    <tr>
                        <td colspan='3'>Собственное имя &nbsp&nbsp<span style='text-decoration: underline'>{{fname}}</span></td>
                    </tr>
                    <tr>
                        <td colspan='3'>Отчество (если таковое имеется) &nbsp&nbsp<span style='text-decoration: underline'>{{mname}}</span></td>
                    </tr>
                    <tr>
                        <td rowspan=2 style='width:20px; text-align: left;'>Отчетный<br>период:</td>
                        <td style='text-align: center;' width='151px'>Кварталы</td>
                        <td style='text-align: center;' width='151px'>Год</td>
                    </tr>
                    <tr>
                        <td>
                            <table style='padding-left: 15px;'>
                                <tr>
                                    <td width=26px class='border center'>{%if quarter = 1 %}X{% endif %}{%if quarter != 1 %}&nbsp{%endif%}</td>
                                    <td width=26px class='border center'>{%if quarter = 2 %}X{% endif %}{%if quarter != 2 %}&nbsp{%endif%}</td>
                                    <td width=26px class='border center'>{%if quarter = 3 %}X{% endif %}{%if quarter != 3 %}&nbsp{%endif%}</td>
                                    <td width=26px class='border center'>{%if quarter = 4 %}X{% endif %}{%if quarter != 4 %}&nbsp{%endif%}</td>
                                </tr>
                                <tr>
                                    <td width=26px class='center'>I</td>
                                    <td width=26px class='center'>II</td>
                                    <td width=26px class='center'>III</td>
                                    <td width=26px class='center'>IV</td>
                                </tr>
                            </table>
                        </td>
                        <td style='vertical-align: top; padding-top: 1px;'>
                            <table style='padding-left: 12px;'>
                                <tr>
                                    {% for it in items %}<td class='border center' style='width:26px; height: 21px;'>{{it}}</td>{% endfor %}
                                </tr>
                                <tr>
                                    <td colspan='4' style='height: 10px'>&nbsp</td>
                                </tr>
                            </table>
                        </td>
                    </tr>
                </table>
                
                <table style='float: right; margin-right: 150px; margin-top: 30px;'>
                    <tr>
                        <td width=26px class='border center'>{%if pu6type in (1, 5) %}X{% endif %}{%if pu6type notin (1, 5) %} {% endif %}</td>
                        <td width='140px'>исходная</td>
                    </tr>
                    <tr>
                        <td width=26px class='border center'>{%if pu6type in (2, 7) %}X{% endif %}{%if pu6type notin (2, 7) %} {% endif %}</td>
                        <td width='140px'>корректирующая</td>
                    </tr>
                    <tr>
                        <td width=26px class='border center'>{%if pu6type = 3 %}X{% endif %}{%if pu6type != 3 %} {% endif %}</td>
                        <td width='140px'>отменяющая</td>
                    </tr>
                    <tr>
                        <td width='26px' class='border center'>{%if pu6type in (4, 6) %}X{% endif %}{%if pu6type notin (4, 6) %} {% endif %}</td>
                        <td>назначение пенсии</td>
                    </tr>                    
                </table>

                <table>
                    <tr><td>Сведения о плательщике взносов на профессиональное пенсионное страхование:</td></tr>
                    <tr><td>Учетный номер плательщика&nbsp&nbsp&nbsp&nbsp<span style='text-decoration: underline'>{{payerid}}</span></td></tr>
                    <tr><td>Наименование&nbsp&nbsp&nbsp&nbsp<span style='text-decoration: underline'>{{payername}}</span></td></tr>
                    <tr><td>Размер взносов на профессиональное пенсионное страхование (в процентах)&nbsp&nbsp&nbsp&nbsp<span style='text-decoration: underline'>{{tariff}}</span></td></tr>
                </table>

                <br>
                
                <table>
                    <tr>
                      <td width='20px' class='border center'>{%if byConclusion = 1%}X{% endif %}{%if byConclusion != 1%} {% endif %}</td>
                      <td>Наличие заключения по результатам экспертизы условий труда на рабочих местах</td>
                    </tr>
                </table>
                
                <br>
                
                <div style='padding-left: 50px;'>1.Сведения о начислениях и взносах на профессиональное пенсионное страхование</div>
                
                <br>
                
                <table class='table' width='100%'>
                    <tr class='border'>
                        <td rowspan='2' class='border padded' width='9%' style='font-weight:bold'>Месяц</td>
                        <td colspan='2' class='border padded' width='58%' style='font-weight:bold'>Начислено (рублей)</td>
                        <td rowspan='2' class='border padded' width='33%' style='font-weight:bold'>Уплачено взносов на<br>профессиональное пенсионное<br>страхование (рублей)</td>
                    </tr>
                    <tr class='border'>
                        <td class='border padded' width='29%' style='font-weight:bold'><br>выплат, на которые начисляются<br>взносы на профессиональное<br>пенсионное страхование<br>&nbsp</td>
                        <td class='border padded' width='29%' style='font-weight:bold'>взносов на профессиональное<br>пенсионное страхование</td>
                    </tr>
        
                    {% for sum in sums %}
                        <tr class='border'>
                        <td class='border padded' style='text-align: left; font-size: 100%'>{{ sum.Month | MonthNumToMonthName }}</td>
                        <td class='border padded'>{{sum.PaymentSum | ToDecimal }}</td>
                        <td class='border padded'>{{sum.ContributionSum | ToDecimal }}</td>
                        <td class='border padded'>&nbsp</td>
                        </tr>
                    {% endfor %}

                    <tr class='border'>
                        <td class='border padded' style='text-align: left'>Итого</td>
                        <td class='border padded'>{{paymentSumTotal | ToDecimal }}</td>
                        <td class='border padded'>{{ContributionSumTotal | ToDecimal }}</td>
                        <td class='border padded'>{{ContributionTotal | ToDecimal }}</td>
                    </tr>
                </table>
                <br>
                     
         ";


        /// <summary>
        /// Heading for section 2, on work with special working conditions. It has no placeholders,
        /// so it renders the same on every form, and it stays separate from the table fragment that
        /// lists the periods.
        /// </summary>
        public static string PU6PeriodsHeader =
            @"
               <div style='padding-left: 50px;'>2.Сведения о работе с особыми условиями труда</div>
               <br>
            ";
        public static string PU6PeriodsTable =
            @"
                <table class='table'>
                    <tr>
                        <td colspan='2' class='border padded' width='30%' style='font-weight:bold'>Период работы<br>с особыми условиями труда</td>
                        <td rowspan='2' class='border padded' width='16%' style='font-weight:bold'>Код профессии рабочего<br>(должности служащего)</td>
                        <td rowspan='2' class='border padded' width='16%' style='font-weight:bold'>Вид деятельности<br>(код)</td>
                        <td colspan='2' class='border padded' width='38%' style='font-weight:bold'>Дополнительные<br>сведения</td>
                    </tr>
                     <tr>
                        <td class='border padded' width='15%' style='font-weight:bold'>начало</td>
                        <td class='border padded' width='15%' style='font-weight:bold'>окончание</td>
                        <td class='border padded' width='19%' style='font-weight:bold'>I</td>
                        <td class='border padded' width='19%' style='font-weight:bold'>II</td>
                    </tr>
                    {% for period in periods %}
                        <tr class='border padded'>
                        <td class='border padded'>{{period.DateFrom | ToDate }}</td>
                        <td class='border padded'>{{period.DateTo | ToDate }}</td>
                        <td class='border padded'>{{period.FullProfessionCode}}</td>
                        <td class='border padded'>{{period.ActivityTypeCode}}</td>
                        <td class='border padded'>{{period.SpecialMark1}}</td>
                        <td class='border padded'>{{period.SpecialMark2}}</td>
                    </tr>
                    {% endfor %}
                </table>
                        ";

        /// <summary>
        /// Form footer with FillDate through ToDate, the manager's signature and initials line, and
        /// the phone number. Its two closing div tags end the pu6form and page divs opened by
        /// PU6FormPart1. Each footer therefore pairs with exactly one main part, with the periods
        /// fragments placed between them.
        /// </summary>
        public static string PU6FormFooter =
            @"
                <div style='padding-top: 25px; padding-bottom: 15px;'>Дата заполнения    {{FillDate | ToDate}}</div>
                
                <table style='width: 100%; padding-top: 20px;'>
                    <tr>
                        <td>Руководитель ____________________</td> <td>__________________________________</td>
                    </tr>                    
                    <tr class='small_font'>
                        <td style='padding-left: 160px; padding-bottom: 25px;'>(подпись)</td>  <td style='padding-left:75px; padding-bottom: 25px;'>(инициалы, фамилия)</td>
                    </tr>
                    <tr>
                        <td>Тел. &nbsp&nbsp<span style='text-decoration: underline'>{{phone}}</span></td>
                    </tr>
                </table>
            </div>
         </div>
            ";

        /// <summary>
        /// Page break with no content, unlike the break at the end of PU6PackTitle, which contains
        /// &amp;nbsp. It closes no open divs, so placing it between PU6FormPart1 and PU6FormFooter
        /// would put the break inside the form page.
        /// </summary>
        public static string PageBreak = "<div class='pagebreak'></div>";
    }
}
