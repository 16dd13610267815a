/*
 * Builds an HTML report of PU-6 validation results. Each ValidationResultPrintRow carries an
 * insurance number, a shortened person name and the error text. ValidationResultsPrinter renders
 * the form counts plus one table row per entry, and wraps them in a fixed HTML head and closing
 * tags.
 */
using System.Collections.Generic;
using Templater20;

namespace VELLABEX.Nabivalka.PU6.Printing
{
    /// <summary>
    /// Данные для печати одной строки в результатах контроля.
    /// </summary>
    public class ValidationResultPrintRow
    {
        public string EnsuranceNum { get; private set; }
        public string PersonName { get; private set; }
        public string ErrorText { get; private set; }

        public ValidationResultPrintRow(string ensuranceNum, string lastName, string firstName, string middleName, string errorText)
        {
            EnsuranceNum = ensuranceNum;
            PersonName = CombinePersonName(lastName, firstName, middleName);
            ErrorText = errorText;
        }

        /// <summary>
        /// Keeps the last name whole and adds initials: Ab, Cd, Ef gives Ab C.E., with no space
        /// between the two initials. An empty first or middle name adds nothing.
        /// </summary>
        private string CombinePersonName(string lastName, string firstName, string middleName)
        {
            string personName = lastName;

            // Lengths are read directly, so a null first or middle name throws.
            if (firstName.Length > 0)
                personName = personName + " " + firstName.Substring(0, 1) + ".";

            if (middleName.Length > 0)
                personName = personName + middleName.Substring(0, 1) + ".";

            return personName;
        }
    }

    public class ValidationResultsPrinter
    {
        /// <summary>
        /// Static HTML head with inline styles and the opening body tag. It is concatenated as is
        /// and never passed through the template engine.
        /// </summary>
        private string _header =
            @"
<!DOCTYPE html>
                <html>
                <style type='text/css'>
                    body {font-family: 'Times New Roman', Times, serif; font-size: 12px}                    
                    .header { font-weight: bold; } 

                    table { border-collapse: collapse; }
                    table.border, th.border, td.border { border: 1px solid black; }
                    td { padding-left: 5px; padding-right: 5px; }

                    .table_header { border: 1px solid black; text-align: center; width: 595px;}
                    .align-left { text-align: left; }
                </style>
                <head>
                    <title></title>
                </head>            
                <body>
            <br>
";

        /// <summary>
        /// Body template rendered by Templater20. Its placeholder names must match the ViewBag keys
        /// in Print, and each row's fields are read as EnsuranceNum, PersonName and ErrorText.
        /// </summary>
        private string _template =
            @"
<div>    
    <div class='header'><b>Результаты контроля форм ПУ-6</b></div>

    <table>
        <tr>
            <td>Всего форм:</td>
            <td>{{ totalCount }}</td>
        </tr>
        <tr>
            <td>Обработано:</td>
            <td>{{ processedCount }}</td>
        </tr>
        <tr>
            <td style='min-width:200px'>Некорректных форм:</td>
            <td>{{ errorsFormsCount }}</td>
        </tr>
    </table>
    <br/>

    <table class='table_header'>
        <tr class='border'>
            <td class='border'>Страховой номер</td>
            <td class='border'>ФИО</td>
            <td class='border'>Ошибки</td>
        </tr>
        {% foreach row in rows %}
        <tr class='border'>
            <td class='border'>{{ row.EnsuranceNum }}</td>
            <td class='border align-left'>{{ row.PersonName }}</td>   
            <td class='border align-left'>{{ row.ErrorText }}</td> 
        </tr>
        {% endfor %}            
    </table>
</div>
        ";

        private string _footer =
            @"
                </body>
                </html>
            ";

        /// <summary>
        /// Строит HTML-представление данных.
        /// </summary>
        public string Print(List<ValidationResultPrintRow> dataRows, int totalCount, int processedCount, int errorsFormsCount)
        {
            // The keys here are the names the template reads. rows is the list that the foreach
            // block walks, so an empty list leaves just the column titles in the table.
            ViewBag viewBag = new ViewBag
            {
                { "totalCount", totalCount },
                { "processedCount", processedCount },
                { "errorsFormsCount", errorsFormsCount },
                { "rows", dataRows }
            };

            // Only the body template is rendered; header and footer are joined around the result
            // afterwards, so any placeholder put in them would print literally.
            string res = new Engine().Render(_template, viewBag);
            return _header + res + _footer;
        }
    }
}
