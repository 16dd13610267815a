/*
 * Prints a directory of insured persons as one HTML document, with the rows split into tables of
 * fixed size separated by page-break divs. The first table holds fewer rows because the title sits
 * above it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VELLABEX.Domain.PU6.DTO;
using Templater20;

namespace VELLABEX.Nabivalka.PU6.Printing
{
    public class PersonsPrinter
    {
        public string Print(List<PersonDTO> persons)
        {
            // The first page holds all persons when there are 65 or fewer, and 64 otherwise. So 65
            // persons fit on one page, while 66 become 64 plus 2.
            int firstPageCount = persons.Count > 65 ? 64 : persons.Count;
            ViewBag bag = new ViewBag {
                {"persons", persons.Take(firstPageCount)}
            };
            Engine engine = new Engine();
            string renderedText = engine.Render(template, bag);
            // Later pages take 66 rows each, so 200 persons print as 64, 66, 66 and 4. An empty
            // list prints one table with only its column headings.
            for(int i = firstPageCount; i<persons.Count; i+=66)
            {
                int curPageCount = Math.Min(66, persons.Count - i);
                var part = persons.Skip(i).Take(curPageCount).ToList();
                if (part.Count == 0) break;
                ViewBag bag2 = new ViewBag {
                    {"persons", part}
                };
                renderedText += "<div class='pagebreak'>&nbsp</div>";
                // Each page repeats the template's heading row, because the whole table template
                // is rendered again.
                renderedText += engine.Render(template, bag2);
            }
            return templateHeader+renderedText+templateFooter;
        }

        /// <summary>
        /// Holds the document head, the shared styles and the directory title. It is printed once,
        /// before the first table.
        /// </summary>
        private string templateHeader = @"
            <!DOCTYPE html>
                <html>
                <style type='text/css'>
                    .border { border: 1px solid black; text-align: center top; border-collapse: collapse; font-family: 'Times New Roman', Times, serif; font-size: 12px; }
                    .text { text-align: center; }
                    .table_rows { border: 1px solid black; text-align: center; border-collapse: collapse; font-family: 'Times New Roman', Times, serif; font-size: 12px; width: 595px;}
                    body {font-family: 'Times New Roman', Times, serif; font-size: 15px}
                    .pagebreak { page-break-after: always; }
                </style>
                <head>
                     <meta charset='UTF-8'>
                    <title></title>
                </head>            
                <body >
                <div class='text'>СПРАВОЧНИК ЗАСТРАХОВАННЫХ ЛИЦ</div>  
            <br>
            ";

        /// <summary>
        /// Renders one page's table: a heading row, then one row per person from the "persons" key.
        /// </summary>
        private string template = @"
                    <table class='table_rows'>
                        <tr class='border'>
                            <td class='border'>Страховой номер</td>
                            <td class='border'>Фамилия</td>
                            <td class='border'>Имя</td>
                            <td class='border'>Отчество</td>
                        </tr>
                        {% foreach person in persons %}
                        <tr class='border'>
                            <td class='border'>{{ person.EnsuranceNumber }}</td>
                            <td class='border'>{{ person.LastName }}</td>
                            <td class='border'>{{ person.FirstName }}</td> 
                            <td class='border'>{{ person.MiddleName }}</td> 
                        </tr>
                        {% endfor %}
                    </table>
            ";

        private string templateFooter = @"
                </body>
                </html>
            ";
    }
}
