/*
 * Renders a list of workplaces with special working conditions as one HTML page. The numbered
 * header uses the report id, start date and payer name, and the table prints one row per
 * PrintableReportRow. The template and its data keys are built in one method and handed to a
 * Templater20 Engine.
 */
using System;
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using Templater20;

namespace VELLABEX.Nabivalka.PU6.Printing
{
    public class VELLABEXReportRowsRenderer
    {
        public string Render(List<PrintableReportRow> rows, int VELLABEXReportId, DateTime StartDate, string PayerName)
        {
            // Template names must match the ViewBag keys exactly. StartDate goes through the
            // ToDate filter, while the row dates are strings that print as given.
            string template = @"<!DOCTYPE html>
            <html>
            <style type='text/css'>
                .border { border: 1px solid black; text-align: center top; border-collapse: collapse; font-family: 'Times New Roman', Times, serif; font-size: 12px; }
                .text { text-align: center; }
                .table_rows { border: 1px solid black; text-align: center; border-collapse: collapse; font-family: 'Times New Roman', Times, serif; font-size: 12px; }
                body {font-family: 'Times New Roman', Times, serif; font-size: 15px}
            </style>
            <head>
                <meta charset='UTF-8'>
                <title></title>
            </head>            
            <body>
            <div class='text'>ПЕРЕЧЕНЬ № {{ VELLABEXReportId }} от {{ StartDate | ToDate }}</div>  
            <br><div class='text'>рабочих мест с особыми условиями труда организации<br>для целей профессионального пенсионного страхования</div>
            <br>
            <br><div class='text'>{{ PayerName }}</div>
            <br>
            <table class='table_rows' style='width: 100%;'>
            <tr class='border'>
                <td class='border'>№ п/п</td>
                <td class='border'>Основание для включения<br>рабочего места с<br>особыми<br>условиями труда<br>в перечень</td>
                <td class='border'>Код<br>профессии<br>(должности)</td>
                <td class='border'>Наименование<br>профессии<br>(должности)</td>
                <td class='border'>Наименование<br>структурного<br>подразделения</td>
                <td class='border'>Особые показатели</td>
                <td class='border'>Код вида<br>деятельности</td>
                <td class='border'>Тариф<br>взносов</td>
                <td class='border'>Количество<br>рабочих<br>мест</td>
                <td class='border'>Дата начала<br>периода действия<br>результатов<br>аттестации<br>(оценки) рабочих<br>мест по условиям<br>труда</td>
                <td class='border'>Дата окончания<br>периода действия<br>результатов<br>аттестации<br>(оценки) рабочих<br>мест по условиям<br>труда</td>
            </tr>
            {% foreach row in rows %}
            <tr class='border'>
                <td class='border'>{{ row.RowId }}</td>
                <td class='border'>{{ row.Reason }}</td>
                <td class='border'>{{ row.ProfessionCode }}</td>                
                <td class='border'>{{ row.ProfessionName }}</td>
                <td class='border'>{{ row.SubDivName }}</td>
                <td class='border'>{{ row.SpecialMark }}</td>
                <td class='border'>{{ row.ActivityTypeCodeName }}</td>
                <td class='border'>{{ row.Tariff }}</td>
                <td class='border'>{{ row.WorkplacesAmount }}</td>
                <td class='border'>{{ row.ActualDateFrom}}</td>
                <td class='border'>{{ row.ActualDateTo}}</td>
            </tr>
            {% endfor %}
            </table>
            </body>
            </html>";
            Engine engine = new Engine();
            // These four keys are the only data the template can reach, and each must match a name
            // in the template.
            ViewBag bag = new ViewBag {
                {"VELLABEXReportId", VELLABEXReportId},
                {"StartDate", StartDate},
                {"PayerName", PayerName},
                {"rows", rows}
            };
            var renderedText = engine.Render(template, bag);
            return renderedText;
        }
    }

    /// <summary>
    /// One row of the printed list. Dates, amounts and the tariff are kept as ready-made strings,
    /// so the template prints them without formatting. The template's row loop reads eleven of
    /// these fields by name, so renaming one also means changing the template.
    /// </summary>
    public class PrintableReportRow
    {
        public string RowType;
        public int RowId;
        public string Reason;
        public string ProfessionCode;
        public int OrderNum;
        public string ActualDateFrom;
        public string CancelDate;
        public string DeletedByReportNum;
        public string DeletedByRowNum;
        public string EndDate;        
        public string BeginDate;
        public string ActualDateTo;
        public string WorkplacesAmount;
        public string SpecialMark;
        public string Tariff;
        public string ActivityTypeCodeName;
        public string ProfessionName;
        public string SubDivName;
        public string SubDivCode;
        public string ReportStartDate;
        public int ReportID;
    }
}
