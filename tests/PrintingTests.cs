/*
 * Checks the print path end to end: forms loaded from the shared CheckTests data are rendered to
 * HTML, key field values are spot-checked, and the HTML is turned into a PDF by the wkhtmltopdf
 * wrapper. A second test checks that a failed conversion reports its exit code and leaves no
 * output file.
 */
using System;
using System.IO;
using VELLABEX.Nabivalka.PU6.BLL;
using VELLABEX.Nabivalka.PU6.DAL.Client;
using VELLABEX.Nabivalka.PU6.Printing;
using VELLABEX.Nabivalka.PU6.Utils.HTMLPDFConverter;
using Xunit;

namespace VELLABEX.Nabivalka.PU6.Tests
{
    public class PrintingTests
    {
        [Fact]
        public void PrintFormsRendersFullFormsWithTheirPayerAndMakesThePdf()
        {
            using (var db = new TestDatabase())
            {
                db.Execute(CheckTests.Data);
                // LoadFullForms fills in the unpacked forms' details so the renderer has complete
                // data to print.
                var forms = PU6FormsChecker.LoadFullForms(new PU6DB().GetUnpackedPU6Forms());

                string html = new PU6FormRenderer().Render(forms, true).RenderedText;

                // Only the first page is examined, cut at the second page marker, so each value
                // must belong to the first form and its payer.
                string first = html.Substring(0, html.IndexOf("Стр. 2"));
                // Amounts are expected with a non-breaking space between thousands and a comma
                // before kopecks, e.g. 1 000,00.
                foreach (string value in new[] { "Стр. 1", "underline'>3010190A001PB1<", "underline'>ИВАНОВИЧ<", "underline'>500123456<",
                    "underline'>ООО \"Ромашка\"<", "underline'>9<", ">Январь</td>", ">Декабрь</td>", ">1\u00a0000,00<", ">3\u00a0000,00<", ">270,00<",
                    ">01.01.2025<", ">31.03.2025<", ">7212.1<", ">СП1<", ">1/1/2/-/-/-/-<", "заполнения    10.04.2025", "underline'>80291234567<" })
                    Assert.Contains(value, first);
                // quarter I and the form type "исходная" are ticked, the year is one box per digit
                Assert.Contains("'border center'>X</td>\n", first.Replace("\r", ""));
                // The year 2025 is printed as four separate cells, 2, 0, 2, 5.
                Assert.Matches(@"height: 21px;'>2</td><td[^>]*>0</td><td[^>]*>2</td><td[^>]*>5</td>", first);
                Assert.Matches(@"X</td>\s*<td width='140px'>исходная", first);
                Assert.Matches(@" </td>\s*<td width='140px'>корректирующая", first);
                // The second form's surname is looked for in the whole document, since it lies
                // past the first page.
                Assert.Contains("underline'>ПЕТРОВ<", html);

                // Both files sit in the test folder and are deleted with it.
                string htmlPath = Path.Combine(db.Folder, "forms.html"), pdfPath = Path.Combine(db.Folder, "forms.pdf");
                File.WriteAllText(htmlPath, html);
                new WkHtmlToPdfWrapper(PageOrientation.Portrait).Start(htmlPath, pdfPath);
                // A PDF file begins with the text %PDF, which is enough to show conversion
                // produced a real document.
                Assert.StartsWith("%PDF", File.ReadAllText(pdfPath));
            }
        }

        [Fact]
        public void FailedConversionThrowsWithTheExitCode()
        {
            // A random name in the temp folder that is never created, so the converter is bound to
            // fail.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".html");

            var e = Assert.Throws<WkHtmlToPdfException>(() => new WkHtmlToPdfWrapper(PageOrientation.Landscape).Start(missing, missing + ".pdf"));

            Assert.NotEqual(0, e.ErrorCode);
            // A failed run must leave no PDF behind.
            Assert.False(File.Exists(missing + ".pdf"));
        }
    }
}
