/*
 * Wraps a rendered HTML body in a full HTML document with the shared print styles. The pagebreak,
 * pu6formheader and table classes used by the form templates are defined here.
 */
using VELLABEX.Domain.PU6.DTO;

namespace VELLABEX.Nabivalka.PU6.Printing
{
    public class PrintingHelpers
    {
        public static string WrapToHtmlDocument(string body)
        {
            // The .pagebreak rule forces a printed page break after each pagebreak div that the
            // renderers insert.
            string templateHead = @" <!DOCTYPE html>
                <html>
                <style type='text/css'>
                    body {font-family: 'Times New Roman', Times, serif; font-size: 17px}
                    .page {width: 925px; }
                    .small_font { font-size: 14px; }
            
                    .pagebreak { page-break-after: always; }
                    .border { border: 1px solid black; }
                    .center { text-align: center; } 

                    .div_forms { border-style: solid; border-width: 1px; border-color: black; width: 26px; text-align: center } 
                    .pu6formheader {text-align: right}
                    .header {text-align: center}

                    .table, .table td {border-collapse: collapse; border-style: solid; border-width: 1px; border-color: black; text-align: center;}
                    .table td { padding-left: 5px; padding-top: 2px; padding-right: 5px; padding-bottom: 2px; }
                </style>
                <head>
                    <meta charset='UTF-8'>
                    <title></title>
                </head>
                <body>
            ";
            templateHead += body;
            // This closes the body and html elements opened in templateHead.
            templateHead += "</body>\r\n            </html>";
            return templateHead;
        }
    }
}
