/*
 * Turns each kind of printable data (a pack, forms, validation results, a person list, import
 * report rows) into HTML through its own renderer, then hands the HTML to one shared routine. That
 * routine shows a progress splash while DocOpener converts the HTML to PDF and opens it. Only the
 * validation results are wrapped into a full HTML document here; the other renderers' output is
 * passed on as is. Report rows print in landscape, everything else in portrait.
 */
using System.Collections.Generic;
using VELLABEX.Domain.PU6.DTO;
using VELLABEX.Nabivalka.PU6.Printing;
using VELLABEX.Nabivalka.PU6.Utils.HTMLPDFConverter;

namespace VELLABEX.Nabivalka.PU6
{
  public class Printer
  {
    public static void Print(PackDTO packDTO)
    {
      var content = new PU6PackRenderer().Render(packDTO);

      InternalPrint(content);
    }

    public static void Print(List<PU6DTO> pu6DTOs)
    {
      var content = new PU6FormRenderer()
        .Render(pu6DTOs, true)
        .RenderedText;

      InternalPrint(content);
    }

    public static void Print(List<ValidationResultPrintRow> rows, int Total, int Done, int Errors)
    {
      var content = new ValidationResultsPrinter().Print(rows, Total, Done, Errors);

      var htmlDoc = PrintingHelpers.WrapToHtmlDocument(content);

      InternalPrint(htmlDoc);
    }

    public static void Print(List<PersonDTO> listPerson)
    {
      var content = new PersonsPrinter().Print(listPerson);

      InternalPrint(content);
    }

    public static void Print(List<PrintableReportRow> printableReportRows, int reportId, System.DateTime importDate, string payerFullName)
    {
      var content = new VELLABEXReportRowsRenderer().Render(printableReportRows, reportId, importDate, payerFullName);

      InternalPrint(content, PageOrientation.Landscape);
    }

    private static void InternalPrint(string html, PageOrientation pageOrientation = PageOrientation.Portrait)
    {
      var splashForm = new SplashForm();

      // The splash runs on its own thread, so it stays visible while OpenPDF blocks this thread,
      // and it is closed once the call returns or throws.
      splashForm.ShowSplashScreen("Формирование печатной формы");
      try
      {
        var opener = new DocOpener(Program.Log);
        opener.OpenPDF(html, pageOrientation);
      }
      finally
      {
        splashForm.CloseForm();
      }
    }
  }
}
